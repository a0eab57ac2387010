/*
 * Writes an HTTP/1.0 request by hand to a socket from SocketFactory, with TLS for https URLs. It
 * reads until the server closes the connection and decodes everything after the header block. The
 * status line and the response headers are not checked.
 */
using System;
using System.IO;
using System.Text;
using NntpApp.nntp.proxy;

namespace NntpApp.nntp {

	/// <summary>
	/// Plain HTTP/1.0 requests over SocketFactory; returns the response body as text.
	/// </summary>
	public class HttpClient {

		private Encoding encoding = Encoding.UTF8;

		public HttpClient() {
		}

		/// <summary>
		/// Encoding of the response body.
		/// </summary>
		public void SetEncoding(Encoding encoding) {
			this.encoding = encoding;
		}

		public string GetString(string url) {
			return Request("GET", url, null);
		}

		/// <summary>
		/// POST with postData as form-encoded body.
		/// </summary>
		public string GetStringByPost(string url, string postData) {
			return Request("POST", url, postData);
		}

		private string Request(string method, string url, string postData) {
			Uri uri = new Uri(url);
			StringBuilder header = new StringBuilder();
			header.Append(method + " " + uri.PathAndQuery + " HTTP/1.0\r\n");
			header.Append("Host: " + uri.Authority + "\r\n");
			header.Append("Connection: close\r\n");
			byte[] body = new byte[0];
			if (postData != null) {
				// The body is always UTF-8, because SetEncoding only changes how the response is
				// decoded. Content-Length counts bytes, not characters, so "ä" counts as 2.
				body = Encoding.UTF8.GetBytes(postData);
				header.Append("Content-Type: application/x-www-form-urlencoded\r\n");
				header.Append("Content-Length: " + body.Length + "\r\n");
			}
			header.Append("\r\n");

			Socket socket = SocketFactory.Instance.Connect(uri.Host, uri.Port, uri.Scheme == Uri.UriSchemeHttps, 10);
			try {
				socket.SetSendTimeout(30000);
				socket.SetReceiveTimeout(30000);
				Stream stream = socket.GetStream();
				byte[] bytes = Encoding.ASCII.GetBytes(header.ToString());
				stream.Write(bytes, 0, bytes.Length);
				stream.Write(body, 0, body.Length);
				stream.Flush();

				MemoryStream response = new MemoryStream();
				// CopyTo stops only when the server closes the stream, and the Connection: close
				// header makes that the end of the response.
				stream.CopyTo(response);
				byte[] data = response.ToArray();
				int start = IndexOfBody(data);
				return encoding.GetString(data, start, data.Length - start);
			} finally {
				socket.Close();
			}
		}

		/// <summary>
		/// Position after the blank line that ends the headers.
		/// </summary>
		private static int IndexOfBody(byte[] data) {
			// For "HTTP/1.0 200 OK\r\n\r\nhi", the match is at i=15 and the method returns 19, so
			// the body is "hi". Without a blank line it returns data.Length, which gives an empty
			// string.
			for (int i = 0; i + 3 < data.Length; i++) {
				if (data[i] == '\r' && data[i + 1] == '\n' && data[i + 2] == '\r' && data[i + 3] == '\n') {
					return i + 4;
				}
			}
			return data.Length;
		}
	}
}

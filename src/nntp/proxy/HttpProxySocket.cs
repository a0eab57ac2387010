/*
 * Opens the connection to the proxy, sends an HTTP/1.0 CONNECT for host:port and consumes the
 * reply headers, so afterwards the stream carries the target's data. Any failure closes the proxy
 * connection before the exception passes on.
 */
using System;
using System.IO;
using System.Text;

namespace NntpApp.nntp.proxy {

	/// <summary>
	/// Connection through an HTTP proxy with the CONNECT method.
	/// </summary>
	public class HttpProxySocket : DirectSocket {

		public HttpProxySocket(string proxyHost, int proxyPort, string host, int port, int timeout)
			: base(proxyHost, proxyPort, timeout) {
			try {
				string target = host + ":" + port;
				byte[] req = Encoding.ASCII.GetBytes("CONNECT " + target + " HTTP/1.0\r\nHost: " + target + "\r\n\r\n");
				stream.Write(req, 0, req.Length);
				stream.Flush();

				string status = ReadLine();
				string[] parts = status.Split(' ');
				// The second word of the status line must be 200, as in "HTTP/1.0 200 OK".
				if (parts.Length < 2 || parts[1] != "200") {
					throw new IOException("HTTP proxy refused the connection to " + target + ": " + status);
				}
				while (ReadLine().Length > 0) {
				}
			} catch (Exception) {
				Close();
				throw;
			}
		}

		private string ReadLine() {
			StringBuilder sb = new StringBuilder();
			char c;
			// Reads one byte at a time so that nothing after the headers is consumed; \r bytes are
			// dropped.
			while ((c = (char)Read(1)[0]) != '\n') {
				if (c != '\r') {
					sb.Append(c);
				}
			}
			return sb.ToString();
		}
	}
}

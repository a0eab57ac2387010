/*
 * Writes an HTTP/1.1 response to a stream, sending the status line and headers once, the first
 * time Writer, Stream or Close is used, so Status, Header and Encoding must be set before then.
 */
namespace obnetro.httpd
{
	using System.IO;
	using System.Net.Sockets;
	using System.Text;

	public class HttpResponse
	{
		public HttpHeader Header = new HttpHeader();
		public string Status = "200 OK";
		public Encoding Encoding = new UTF8Encoding(false);
		private bool sentHeader;
		private Stream stream;
		private StreamWriter writer;

		public HttpResponse(Stream stream)
		{
			this.stream = stream;
		}

		public void SetStatus(int code, string text)
		{
			Status = code + " " + text;
		}

		public TextWriter Writer
		{
			get
			{
				if(writer == null)
				{
					SendHeader();
					writer = new StreamWriter(stream, Encoding);
				}
				return writer;
			}
		}

		public Stream Stream
		{
			get
			{
				SendHeader();
				return stream;
			}
		}

		private void SendHeader()
		{
			if(sentHeader != true)
			{
				// Set before writing, so a write that throws is not retried on a later call.
				sentHeader = true;
				byte[] data = Encoding.GetBytes("HTTP/1.1 " + Status + "\r\n");
				stream.Write(data, 0, data.Length);
				data = Encoding.GetBytes(Header.ToString());
				stream.Write(data, 0, data.Length);
			}
		}

		public void Close()
		{
			SendHeader();

			// The writer buffers text, so flushing it first lets its text reach the stream before
			// the stream is flushed; flush errors are ignored.
			if(writer != null)
			{
				try
				{
					writer.Flush();
				}
				catch
				{
				}
				writer = null;
			}

			try
			{
				stream.Flush();
			}
			catch
			{
			}
		}
	}
}

using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;

namespace NntpApp.nntp.proxy {

	/// <summary>
	/// A plain TCP connection; the proxy sockets derive from it and talk to the proxy first.
	/// </summary>
	public class DirectSocket : Socket {

		private TcpClient client;
		protected Stream stream;

		public DirectSocket(string host, int port, int timeout) {
			client = new TcpClient();
			IAsyncResult result = client.BeginConnect(host, port, null, null);
			if (!result.AsyncWaitHandle.WaitOne(timeout * 1000)) {
				client.Close();
				throw new TimeoutException("Connection to " + host + ":" + port + " timed out");
			}
			client.EndConnect(result);
			stream = client.GetStream();
		}

		/// <summary>
		/// Runs TLS over the connection; later reads and writes go through it.
		/// </summary>
		public void StartSsl(string host) {
			SslStream ssl = new SslStream(stream);
			ssl.AuthenticateAsClient(host);
			stream = ssl;
		}

		public override void Close() {
			stream.Close();
			client.Close();
		}

		public override Stream GetStream() {
			return stream;
		}

		public override void SetSendTimeout(int timeout) {
			client.SendTimeout = timeout;
		}

		public override void SetReceiveTimeout(int timeout) {
			client.ReceiveTimeout = timeout;
		}

		protected byte[] Read(int count) {
			byte[] buf = new byte[count];
			int pos = 0;
			while (pos < count) {
				int n = stream.Read(buf, pos, count - pos);
				if (n <= 0) {
					throw new IOException("Proxy closed the connection");
				}
				pos += n;
			}
			return buf;
		}
	}
}

using System;
using System.IO;
using System.Text;

namespace NntpApp.nntp.proxy {

	/// <summary>
	/// Connection through a SOCKS5 proxy without authentication; the proxy resolves the host name.
	/// </summary>
	public class Socks5Socket : DirectSocket {

		public Socks5Socket(string proxyHost, int proxyPort, string host, int port, int timeout)
			: base(proxyHost, proxyPort, timeout) {
			try {
				stream.Write(new byte[] { 5, 1, 0 }, 0, 3);
				stream.Flush();
				byte[] reply = Read(2);
				if (reply[0] != 5 || reply[1] != 0) {
					throw new IOException("SOCKS5 proxy requires an unsupported authentication");
				}

				byte[] name = Encoding.ASCII.GetBytes(host);
				MemoryStream req = new MemoryStream();
				req.Write(new byte[] { 5, 1, 0, 3, (byte)name.Length }, 0, 5);
				req.Write(name, 0, name.Length);
				req.WriteByte((byte)(port >> 8));
				req.WriteByte((byte)port);
				stream.Write(req.ToArray(), 0, (int)req.Length);
				stream.Flush();

				reply = Read(4);
				if (reply[1] != 0) {
					throw new IOException("SOCKS5 proxy refused the connection to " + host + ":" + port + " (code " + reply[1] + ")");
				}
				// bound address and port follow; their length depends on the address type
				switch (reply[3]) {
					case 1: Read(4 + 2); break;
					case 4: Read(16 + 2); break;
					default: Read(Read(1)[0] + 2); break;
				}
			} catch (Exception) {
				Close();
				throw;
			}
		}
	}
}

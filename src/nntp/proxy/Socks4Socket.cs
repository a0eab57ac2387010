/*
 * Connects to the proxy, sends one SOCKS4 connect request for the target and reads the fixed
 * 8-byte reply. Any failure closes the proxy connection and rethrows.
 */
using System;
using System.IO;
using System.Net;

namespace NntpApp.nntp.proxy {

	/// <summary>
	/// Connection through a SOCKS4 proxy. SOCKS4 carries an IPv4 address, so the host name is
	/// resolved here.
	/// </summary>
	public class Socks4Socket : DirectSocket {

		public Socks4Socket(string proxyHost, int proxyPort, string host, int port, int timeout)
			: base(proxyHost, proxyPort, timeout) {
			try {
				IPAddress ip;
				if (!IPAddress.TryParse(host, out ip)) {
					// The request can only carry an IPv4 address, so the first IPv4 address the
					// lookup returns is taken.
					ip = Array.Find(Dns.GetHostAddresses(host), a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
				}
				MemoryStream req = new MemoryStream();
				req.WriteByte(4);
				req.WriteByte(1);
				// The port goes high byte first, so port 119 becomes 00 77.
				req.WriteByte((byte)(port >> 8));
				req.WriteByte((byte)port);
				byte[] addr = ip.GetAddressBytes();
				req.Write(addr, 0, addr.Length);
				// This zero byte ends an empty user ID.
				req.WriteByte(0);
				stream.Write(req.ToArray(), 0, (int)req.Length);
				stream.Flush();

				byte[] reply = Read(8);
				// In SOCKS4, 90 is the grant code; any other value is reported as the refusal
				// code.
				if (reply[1] != 90) {
					throw new IOException("SOCKS4 proxy refused the connection to " + host + ":" + port + " (code " + reply[1] + ")");
				}
			} catch (Exception) {
				Close();
				throw;
			}
		}
	}
}

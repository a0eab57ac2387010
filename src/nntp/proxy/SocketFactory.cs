using NntpApp.util;

namespace NntpApp.nntp.proxy {

	/// <summary>
	/// Opens connections directly or through the proxy of AppConfig.ProxyConfig. When the setting
	/// "Servers.Address" is set, every host is reached at that address instead, on the same port.
	/// </summary>
	public class SocketFactory {

		public static readonly SocketFactory Instance = new SocketFactory();

		private SocketFactory() {
		}

		/// <param name="ssl">run TLS over the connection</param>
		/// <param name="timeout">connect timeout in seconds</param>
		public Socket Connect(string host, int port, bool ssl, int timeout) {
			string address = AppConfig.Instance.GetString("Servers.Address", null);
			string connectHost = StringUtil.IsNotEmpty(address) ? address : host;

			ProxyConfig proxy = AppConfig.Instance.ProxyConfig;
			DirectSocket socket;
			if (proxy.ProxyType == ProxyType.NoProxy) {
				socket = new DirectSocket(connectHost, port, timeout);
			} else {
				// ProxyServer is "host:port"
				string server = proxy.ProxyServer;
				int p = server.LastIndexOf(':');
				string proxyHost = server.Substring(0, p);
				int proxyPort = int.Parse(server.Substring(p + 1));
				switch (proxy.ProxyType) {
					case ProxyType.Socks4:
						socket = new Socks4Socket(proxyHost, proxyPort, connectHost, port, timeout);
						break;
					case ProxyType.Socks5:
						socket = new Socks5Socket(proxyHost, proxyPort, connectHost, port, timeout);
						break;
					default:
						socket = new HttpProxySocket(proxyHost, proxyPort, connectHost, port, timeout);
						break;
				}
			}
			if (ssl) {
				try {
					socket.StartSsl(host);
				} catch {
					socket.Close();
					throw;
				}
			}
			return socket;
		}
	}
}

namespace NntpApp.nntp.proxy
{
	/// <summary>
	/// The proxy that connections go through; ProxyType.NoProxy for direct connections.
	/// </summary>
	public class ProxyConfig
	{
		public ProxyType ProxyType;
		public string ProxyServer;
	}
}

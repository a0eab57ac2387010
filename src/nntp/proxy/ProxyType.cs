namespace NntpApp.nntp.proxy
{
	/// <summary>
	/// Stored as numbers in config files; changing them misreads saved proxy settings.
	/// </summary>
	public enum ProxyType
	{ // intern numbers, please do not change these, since the old ordering has been used in config files
        NoProxy = 0,
		Socks4= 1,
		Socks5= 2,
		Http = 3
	}
}

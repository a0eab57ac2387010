namespace NntpApp.nntp.config
{
	/// <summary>
	/// The settings page that ConfigForm opens.
	/// </summary>
	public enum ConfigTarget
	{
		Nickname,
		Account
	}
}

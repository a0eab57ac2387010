namespace NntpApp.nntp.zalrador
{
	/// <summary>
	/// Numbers are shared with the web interface, so they must not change.
	/// </summary>
	public enum AccountStatusEnum
	{ // values are also used in web interface: do not change!
		InvalidName = 0,
		NotExists = 1,
		PasswordIncorrect = 2,
		Disabled = 3,
		DownloadLimit = 4,
		OK = 5,
		OtherError = 6,
		TrialExpired = 7
	}
}

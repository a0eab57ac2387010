namespace NntpApp.nntp.watch {
	/// <summary>
	/// The user's e-mail notification settings for watches.
	/// </summary>
	public class WatchConfig {
		public string Language;
		public string MailAddress;
		public bool MailDaily;
		public int MailTime;
		public bool NotifyMail;
	}
}

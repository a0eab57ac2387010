using NntpApp.nntp;

namespace NntpApp
{
	/// <summary>
	/// Addresses of the account web service.
	/// </summary>
	public static class Partner
	{
		/// <summary>
		/// The page where an account is bought.
		/// </summary>
		public static string GetCreateAccountExternalURL() {
			return "http://www.zalrador.com/";
		}

		/// <summary>
		/// The name the disclaimer gives in place of "ZalraDor"; null for the program's own.
		/// </summary>
		public static string GetRewriteDisclaimer() {
			return AppConfig.Instance.GetPartnerWindowTitle();
		}

		/// <summary>
		/// The trial account request; "#" stands for the partner ID.
		/// </summary>
		public static string GetTestAccountURL() {
			return "http://www.zalrador.com/trial.php?partner=#";
		}
	}
}

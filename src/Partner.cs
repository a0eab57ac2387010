namespace NntpApp
{
	/// <summary>
	/// Addresses of the account web service.
	/// </summary>
	public static class Partner
	{
		/// <summary>
		/// The trial account request; "#" stands for the partner ID.
		/// </summary>
		public static string GetTestAccountURL() {
			return "http://www.zalrador.com/trial.php?partner=#";
		}
	}
}

namespace NntpApp.nntp
{
	/// <summary>
	/// Program-wide settings of this run.
	/// </summary>
	public static class Settings
	{
		/// <summary>
		/// Reseller the program is branded for; null for none.
		/// </summary>
		public static string PartnerID = null;
		public static string PartnerType = "";
		public static long ChatRoomID = 0;

		/// <summary>
		/// Language code of the user interface, e.g. "en" or "de" (config key Language).
		/// </summary>
		public static string Language {
			get { return AppConfig.Instance.GetString("Language", "en"); }
		}

		/// <summary>
		/// Send several article requests to a news server without waiting for each answer (the
		/// provider window's check box; NntpProtocol does not pipeline).
		/// </summary>
		public static bool EnablePipelining = false;

		public static bool IsLanguageGerman {
			get { return Language.StartsWith("de"); }
		}
	}
}

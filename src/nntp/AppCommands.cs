namespace NntpApp.nntp
{
	/// <summary>
	/// Commands the user can give from more than one place (desktop and web interface).
	/// </summary>
	public static class AppCommands
	{
		/// <summary>
		/// Switches flatrate downloading on or off (Flatrate.Activated, saved) and raises
		/// AppEvents.FlatrateChanged. interactive is true when the desktop window asks; the web
		/// interface passes false.
		/// </summary>
		public static void SetFlatrateActivated(bool activated, bool interactive) {
			AppConfig.Instance.SetBool("Flatrate.Activated", activated);
			AppConfig.Instance.Save();
			AppEvents.FireFlatrateChanged();
		}
	}
}

using System;

namespace NntpApp.nntp
{
	/// <summary>
	/// Program-wide events.
	/// </summary>
	public static class AppEvents
	{
		public static event FlatrateChangedHandler FlatrateChanged;
		public static event PartnerInfoChangedHandler PartnerInfoChanged;

		public static void FireFlatrateChanged() {
			FlatrateChangedHandler handler = FlatrateChanged;
			if (handler != null)
				handler();
		}

		public static void FirePartnerInfoChanged() {
			PartnerInfoChangedHandler handler = PartnerInfoChanged;
			if (handler != null)
				handler();
		}

		/// <summary>
		/// Reports an error of background work, which goes on; it is logged.
		/// </summary>
		public static void Error(Exception e) {
			AppLog.Log(e);
		}
	}
}

/*
 * Holds the program-wide events and the download pause flag. Each Fire method copies the event
 * into a local before the null check, so a handler removed on another thread between the check and
 * the call cannot leave a null delegate to invoke. Handlers run at once on the caller's thread,
 * and Error only writes to the log.
 */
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
		public static event FileDownloadedHandler FileDownloaded;
		public static event FailedDownloadHandler FailedDownload;
		public static event DownloadFolderChangedHandler DownloadFolderChanged;
		public static event PauseChangedHandler PauseChanged;
		public static event WebserverSettingsChangedHandler WebserverSettingsChanged;

		/// <summary>
		/// Volatile, so a worker thread reading IsPaused sees a value set on another thread without
		/// taking a lock.
		/// </summary>
		private static volatile bool paused;

		/// <summary>
		/// Downloads are paused: the transfer queue starts no task and running downloads wait.
		/// </summary>
		public static bool IsPaused {
			get { return paused; }
		}

		public static void SetPauseDownloads(bool pause) {
			// The flag is stored before PauseChanged is raised, so handlers that read IsPaused
			// already see the new value.
			paused = pause;
			PauseChangedHandler handler = PauseChanged;
			if (handler != null)
				handler(pause);
		}

		public static void FireFileDownloaded(string path) {
			FileDownloadedHandler handler = FileDownloaded;
			if (handler != null)
				handler(path);
		}

		public static void FireFailedDownload(task.TaskDownload failed) {
			FailedDownloadHandler handler = FailedDownload;
			if (handler != null)
				handler(failed);
		}

		public static void FireDownloadFolderChanged() {
			DownloadFolderChangedHandler handler = DownloadFolderChanged;
			if (handler != null)
				handler();
		}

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

		public static void FireWebserverSettingsChanged() {
			WebserverSettingsChangedHandler handler = WebserverSettingsChanged;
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

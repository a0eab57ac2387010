using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.zalrador;

namespace NntpApp
{
	public static class Program
	{
		/// <summary>
		/// Folder of config.txt and log.txt: the environment variable ZALRADOR_HOME, else
		/// ZalraDor in the user's application data folder.
		/// </summary>
		public static string CfgPath = GetCfgPath();

		public static bool IsAdmin;
		public static bool IsChatAdmin;

		/// <summary>
		/// The account may rename threads.
		/// </summary>
		public static bool RenameAllowed;

		/// <summary>
		/// Loads the settings, starts the account check, which runs while an account is set up, runs
		/// the main window and saves the settings when it closes.
		/// </summary>
		[STAThread]
		public static void Main() {
			Application.EnableVisualStyles();
			SetLanguage();
			DownloadHistory.Instance.Init();
			ZalraDorStatus.Instance.Init();
			AccountStatusUpdater updater = AccountStatusUpdater.Instance;
			web.WebServer.Start();
			Application.Run(new ZalraDor());
			AppConfig.Instance.Save();
		}

		private static string GetCfgPath() {
			string path = Environment.GetEnvironmentVariable("ZALRADOR_HOME");
			if (string.IsNullOrEmpty(path))
				path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZalraDor");
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>
		/// Sets the admin flags from the account mode the server sends: "admin" is an admin and
		/// chat admin, "freezone_admin" a chat admin, anything else ("user") neither.
		/// </summary>
		public static void SetAdminPermissions(string mode) {
			IsAdmin = mode == "admin";
			IsChatAdmin = IsAdmin || mode == "freezone_admin";
		}

		/// <summary>
		/// Gives the current thread the culture of Settings.Language.
		/// </summary>
		public static void SetLanguage() {
			Thread.CurrentThread.CurrentUICulture = new CultureInfo(Settings.Language);
		}
	}
}

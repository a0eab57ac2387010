/*
 * Every overload ends in Log(string), which holds lockObj so lines from several threads are not
 * interleaved in the file.
 */
using System;
using System.IO;

namespace NntpApp.nntp
{
	/// <summary>
	/// Appends dated lines to log.txt in the config folder.
	/// </summary>
	public static class AppLog
	{
		private static object lockObj = new object();

		public static void Log(string message) {
			lock (lockObj) {
				File.AppendAllText(Path.Combine(Program.CfgPath, "log.txt"),
					DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
			}
		}

		/// <summary>
		/// ToString gives the type, message and stack trace.
		/// </summary>
		public static void Log(Exception e) {
			Log(e.ToString());
		}

		public static void Log(string context, Exception e) {
			Log(context + ": " + e);
		}
	}
}

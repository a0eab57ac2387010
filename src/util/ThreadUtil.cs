using System.Threading;

namespace NntpApp.util
{
	public static class ThreadUtil
	{
		/// <summary>
		/// Runs run on a new background thread, so it does not keep the program alive.
		/// </summary>
		public static void StartThread(string name, ThreadStart run) {
			Thread thread = new Thread(run);
			thread.Name = name;
			thread.IsBackground = true;
			thread.Start();
		}
	}
}

using System.Threading;
using System.Windows.Forms;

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

		/// <summary>
		/// Runs action on the thread of the control's window and returns when it is done.
		/// </summary>
		public static void RunInMainThreadWait(Control c, ThreadStart action) {
			if (c.InvokeRequired)
				c.Invoke(action);
			else
				action();
		}
	}
}

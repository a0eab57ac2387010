using System;
using System.Threading;

namespace NntpApp.task
{
	/// <summary>
	/// An entry of the transfer queue. TaskQueue runs the entries one after another on its worker
	/// thread.
	/// </summary>
	public abstract class Task
	{
		private static long lastID;

		public readonly long ID = Interlocked.Increment(ref lastID);
		public volatile bool Canceled;
		public volatile bool Paused;
		public string QueueText;
		/// <summary>Percent done, -1 while not known.</summary>
		public int Progress = -1;
		/// <summary>MinValue until the task has started.</summary>
		public DateTime DateStarted = DateTime.MinValue;
		public long Size;
		public DateTime Date = DateTime.MinValue;
		public string Newsgroup;

		/// <summary>Bytes of Size done so far.</summary>
		internal long Received;

		/// <summary>Called when the task has left the queue: done, failed or canceled.</summary>
		internal Action<Task> Ended;

		/// <summary>Icon file name for the web interface.</summary>
		public abstract string GetWebIcon();

		/// <summary>Does the work, on the queue's worker thread.</summary>
		internal abstract void Execute();
	}
}

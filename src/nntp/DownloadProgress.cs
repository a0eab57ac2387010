using NntpApp.task;

namespace NntpApp.nntp {

	public static class DownloadProgress {

		/// <summary>
		/// Bytes still to download for the tasks in the transfer queue.
		/// </summary>
		public static long GetSizeLeft() {
			long left = 0;
			foreach (Task task in TaskQueue.Instance.GetTasks()) {
				if (!task.Canceled)
					left += task.Size - task.Received;
			}
			return left;
		}
	}
}

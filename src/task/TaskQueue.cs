using System;
using System.Collections.Generic;
using System.Threading;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.task
{
	/// <summary>
	/// The transfer queue. One worker thread runs the tasks in the order they were added; while
	/// downloads are paused (AppEvents.IsPaused) it starts none, and it skips tasks that are
	/// paused themselves.
	/// </summary>
	public class TaskQueue
	{
		public static readonly TaskQueue Instance = new TaskQueue();

		private List<Task> tasks = new List<Task>();
		private bool started;

		private TaskQueue() {
			AppEvents.PauseChanged += delegate(bool paused) {
				lock (tasks)
					Monitor.PulseAll(tasks);
			};
		}

		/// <summary>The tasks waiting or running, in queue order.</summary>
		public List<Task> GetTasks() {
			lock (tasks)
				return new List<Task>(tasks);
		}

		internal void Add(Task task) {
			lock (tasks) {
				tasks.Add(task);
				if (!started) {
					started = true;
					ThreadUtil.StartThread("Task Queue", Work);
				}
				Monitor.PulseAll(tasks);
			}
		}

		private void Work() {
			while (true) {
				Task task = Next();
				try {
					task.Execute();
				} catch (Exception e) {
					AppLog.Log(e);
				}
				lock (tasks)
					tasks.Remove(task);
				if (task.Ended != null)
					task.Ended(task);
			}
		}

		/// <summary>
		/// Waits for the first task that may run. A canceled task is taken even while paused, so it
		/// leaves the queue.
		/// </summary>
		private Task Next() {
			lock (tasks) {
				while (true) {
					foreach (Task task in tasks) {
						if (task.Canceled || (!AppEvents.IsPaused && !task.Paused))
							return task;
					}
					// Task.Paused is a plain field, so the wait also ends after a second to look again.
					Monitor.Wait(tasks, 1000);
				}
			}
		}
	}
}

/*
 * Renames a thread locally at once and sends the new name to the servers on a background thread. A
 * static map from thread ID to new name lets CheckThread and CheckThreadList overwrite titles in
 * later search results until the server reflects the change. If the edit call fails on every
 * retry, the entry is removed again. Every access to the map is made under a lock on the map
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using NntpApp.forms;
using NntpApp.util;

namespace NntpApp.nntp.zalrador {
	/// <summary>
	/// Description of ZalraDorThreadRename.
	/// </summary>
	public class ZalraDorThreadRename {
		private ZalraDorThreadRename() {
		}

		/// <summary>
		/// Shared across threads and guarded by lock(NameFilter).
		/// </summary>
		private static Map<long, string> NameFilter = new Map<long, string>();

		/// <summary>
		/// Requires at least 5 characters after trimming, so "  abc  " becomes "abc" (3) and is
		/// rejected.
		/// </summary>
		public static bool IsValidName(string name) {
			if(name.IsEmpty())
				return false;
			if(name.Trim().Length < 5)
				return false;
			return true;
		}

		/// <summary>
		/// The title is compared both before and after trimming, because "Name " differs from
		/// "Name" only until it is trimmed. Threads with an ID of 0 or below are never renamed. The
		/// local title, NiceTitle and upload title change before the server call. The filter is
		/// registered first, so search results that arrive during the call already show the new
		/// name.
		/// </summary>
		public static void Rename(Filegroup thread, string oldName, string newName) {
			if(newName == thread.Title)
				return;

			newName = newName.Trim();
			if(!IsValidName(newName))
				return;

			if(newName == thread.Title)
				return;

			long threadID = thread.FilegroupID;
			if(threadID <= 0)
				return;

			thread.Title = newName;
			thread.NiceTitle = newName;
			if(thread.Upload != null)
				thread.Upload.Title = newName;
			try {
				ZalraDor.Instance.Invalidate();
			} catch {
			}

			AddSearchResultFilter(threadID, newName);
			new RenameThread(threadID, oldName, newName);
		}

		public static void AddSearchResultFilter(long threadID, string newName) {
			lock(NameFilter) {
				// Above 5000 entries the whole map is cleared, not just one entry, so older
				// renames stop being reapplied.
				if(NameFilter.Count > 5000)
					NameFilter.Clear();
				NameFilter[threadID] = newName;
			}
		}

		private static void RemoveSearchResultFilter(long threadID) {
			lock(NameFilter) {
				NameFilter.Remove(threadID);
			}
		}

		public static void CheckThread(Filegroup thread) {
			if(thread == null)
				return;

			lock(NameFilter) {
				if(NameFilter.ContainsKey(thread.FilegroupID)) {
					string newName = NameFilter[thread.FilegroupID];
					thread.Title = newName;
					thread.NiceTitle = newName;
				}
			}
		}

		public static void CheckThreadList(List<Filegroup> threadList) {
			if(threadList.IsEmpty())
				return;

			// CheckThread takes the same lock again; Monitor locks are reentrant, so this nesting
			// does not block.
			lock(NameFilter) {
				if(NameFilter.Count == 0)
					return;
				foreach(Filegroup thread in threadList)
					CheckThread(thread);
			}
		}

		/// <summary>
		/// Each instance starts its own background thread from the constructor.
		/// </summary>
		private class RenameThread {
			const int NumRetries = 3;

			long threadID;
			string oldName;
			string newName;

			public RenameThread(long threadID, string oldName, string newName) {
				this.threadID = threadID;
				this.oldName = oldName;
				this.newName = newName;
				ThreadUtil.StartThread("RenameFilegroup", new ThreadStart(Run));
			}

			void Run() {
				Program.SetLanguage();
				bool ok = false;
				try {
					// Up to 3 edit-server attempts, 15 ms apart. The chat notice is sent once
					// whatever the outcome, and its failures are ignored. If no attempt succeeds,
					// the finally block drops the filter, so later results show the server's name
					// again.
					for(int i = 0; i < NumRetries; i++) {
						try {
							using(RpcClient client = new RpcClient(RpcClient.ServerType.Edit)) {
								client.RenameThread(threadID, newName);
							}
							ok = true;
							break;
						} catch {
							Thread.Sleep(15);
						}
					}

					try {
						using(RpcClient client = new RpcClient(RpcClient.ServerType.Chat)) {
							client.ChatRenameFilegroup(threadID, oldName, newName);
						}
					} catch {
					}
				} finally {
					if(!ok)
						RemoveSearchResultFilter(threadID);
				}
			}
		}
	}
}

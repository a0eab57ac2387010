/*
 * Opens, renames, joins, deletes and splits threads through the RPC servers, and turns errors into
 * message boxes. Opening either shows a thumbnail view or fetches the file list on a background
 * thread and fills a new tab. Join and split ask for a name in an InputTextForm. They then make
 * the edit call on a background thread with retries. Deletes run on the calling thread after a
 * Yes/No confirmation. Error chooses its text by exception type, and the ErrTrial code gets its
 * own dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using NntpApp.util;
using NntpApp.forms;
using NntpApp.nntp.autodl;
using NntpApp.nntp.chat;

namespace NntpApp.nntp.zalrador {
	/// <summary>
	/// Description of ZalraDorUtil.
	/// </summary>
	public class ZalraDorUtil {
		private static XResource resources = new XResource("Util");

		public ZalraDorUtil() {
		}

		/// <summary>
		/// Carries the open arguments into the background thread; Run is the thread body.
		/// </summary>
		private class CmdOpenThread {
			Control panel;
			Filegroup thread;
			bool startDownload;

			public CmdOpenThread(Control panel, Filegroup thread, bool startDownload) {
				this.panel = panel;
				this.thread = thread;
				this.startDownload = startDownload;
			}

			public void Run() {
				Program.SetLanguage();

				// A thread whose MessageID does not give a nonzero number through
				// StringUtil.ToLong is not opened.
				long messageID = StringUtil.ToLong(thread.MessageID, 0);
				if(messageID == 0)
					return;

				ThreadContentPanel contentPanel = null;

				try {
					// The tab is shown first and marked busy while the file list is fetched. If no
					// panel comes back, nothing is fetched.
					contentPanel = AppCommands.ShowThreadFiles(thread.Newsgroup, thread, thread.Title);
					if(contentPanel == null)
						return;
					WinUtil.SetBusy(contentPanel, true);
					using(RpcClient client = new RpcClient(RpcClient.ServerType.SearchAnonymous)) {
						Filegroup retThread;
						List<Article> articles = client.GetThreadFiles(messageID, out retThread);
						thread.Articles = articles;

						// Copies the server's fields but keeps a non-empty local title. If the
						// title is still empty, it falls back to the first article's subject.
						if(retThread != null) {
							if(thread.Title.IsEmpty())
								thread.Title = retThread.Title;
							thread.ThreadType = retThread.ThreadType;
							thread.Newsgroup = retThread.Newsgroup;
							thread.NumComments = retThread.NumComments;
							thread.AvgRating = retThread.AvgRating;
							thread.Flags = retThread.Flags;
							thread.Size = retThread.Size;
							thread.FirstDate = retThread.FirstDate;
							thread.LastDate = retThread.LastDate;
							thread.MessageID = retThread.MessageID;
							thread.Upload = retThread.Upload;
							thread.User = retThread.User;
						}

						if(thread.Title.IsEmpty() && articles.Count > 0) {
							thread.Title = articles[0].Subject;
						}						
					}
					// The tab may have been closed during the call; then the results are dropped.
					if(contentPanel.IsDisposed)
						return;
					contentPanel.SetFiles(thread.Newsgroup, thread);
					ZalraDor.Instance.SetTabTitle(contentPanel, thread.Title);
					ZalraDor.Instance.SetTabIcon(contentPanel, NntpUtil.GetThreadIcon(thread, false));
					if(startDownload)
						AutoDownloadManager.Instance.AddThread(thread, FailedStartAction.LoadAllFiles);
				} catch(Exception e) {
					// Any failure is reported against the caller's panel. The finally block clears
					// the busy state either way.
					ZalraDorUtil.Error(panel, e);
				} finally {
					if(contentPanel != null)
						WinUtil.SetBusy(contentPanel, false);
				}
			}
		}

		public static void OpenFilegroup(Control panel, Filegroup thread, bool startDownload, bool allowThumbnails) {
			if(thread == null)
				return;

			// The thumbnail route marks the thread as seen and returns, so startDownload has no
			// effect there.
			if(allowThumbnails && ContainsThumbnails(thread)) {
				NntpUtil.MarkFilegroupAsSeen(thread);
				AppCommands.OpenThumbnailThread(thread.Newsgroup, thread.FilegroupID, thread.Title);
				return;
			}

			ThreadUtil.StartThread("OpenFilegroup", 
					new ThreadStart(new CmdOpenThread(panel, thread, startDownload).Run));
		}

		/// <summary>
		/// Needs the thumbnail flag and a ThreadType of 0 or 1.
		/// </summary>
		private static bool ContainsThumbnails(Filegroup thread) {
			if(thread == null)
				return false;
			return thread.FlagContainsThumbnails && 
					(thread.ThreadType == 1 || thread.ThreadType == 0);
		}

		public static void OpenThread(Control panel, Filegroup thread, bool allowThumbails) {
			OpenFilegroup(panel, thread, false, allowThumbails);
		}

		/// <summary>
		/// Looks in the list of all groups first, then in the subscribed groups; an empty name or
		/// an unknown group gives false.
		/// </summary>
		private static bool HasNewsgroupThumbnails(string newsgroup) {
			if(newsgroup.IsEmpty())
				return false;
			Newsgroup group = NewsgroupList.AllGroups.Find(newsgroup);
			if(group != null)
				return group.Thumbnails;
			group = NewsgroupList.Subscribed.Find(newsgroup);
			if(group != null)
				return group.Thumbnails;
			return false;
		}

		/// <summary>
		/// A null panel falls back to the main window. The outer catch swallows any failure while
		/// building or showing the message.
		/// </summary>
		public static void Error(Control panel, Exception e) {
			if(panel == null)
				panel = ZalraDor.Instance;
			try {
				if(e is RpcException) {
					// ErrTrial gets its own dialog, shown even when the panel is already
					// disposed.
					if(((RpcException)e).ErrorCode == RpcException.ErrTrial) {
						using(InfoMultipleTestAccountForm f = new InfoMultipleTestAccountForm())
							f.ShowDialog();
						return;
					}
				}

				if(panel.IsDisposed)
					return;
				string msg;
				// Tested before RpcException so a connect failure gets the connect text even if it
				// is also an RpcException. A plain Exception carries the program's own text, such as
				// the missing account; any other unlisted exception type gets the timeout text.
				if(e is RpcConnectException)
					msg = GetErrorConnect();
				else if(e is RpcException)
					msg = resources.GetString("error") + " " + e.Message;
				else if(e is ChatException || e.GetType() == typeof(Exception))
					msg = e.Message;
				else
					msg = GetErrorTimeout();
				MessageBox.Show(panel, msg, resources.GetString("error_title"));
			} catch(Exception) {
			}
		}

		/// <summary>
		/// Each "$" in the resource text becomes a line break before the app name is filled in.
		/// </summary>
		public static string GetErrorConnect() {
			return resources.TranslateAppName(resources.GetString("connect_err").Replace("$", "\n"), false);
		}

		public static string GetErrorTimeout() {
			return resources.TranslateAppName(resources.GetString("timeout_err").Replace("$", "\n"), false);
		}

		#region Rename/Join/Delete/Split

		/// <summary>
		/// Only runs with rename permission. The form is non-modal, and failures are only logged.
		/// </summary>
		public static void RenameThread(Filegroup thread) {
			if(thread == null)
				return;
			if(!ZalraDorPermission.FilegroupRenameAllowed)
				return;
			try {
				RenameThreadForm f = new RenameThreadForm(thread);
				f.Show();
			} catch(Exception e) {
				AppLog.Log(e);
			}
		}

		/// <summary>
		/// Base class for the join and split actions. Run serves as the InputTextForm delegate: it
		/// stores the name, starts a thread and returns true at once, so the form never sees the
		/// server's result.
		/// </summary>
		private abstract class ZalraDorAction {
			const int NumRetries = 3;

			string name;

			protected abstract bool _Run(RpcClient client, string name);

			public bool Run(string name) {
				this.name = name;
				ThreadUtil.StartThread("ZalraDorAction", new ThreadStart(RunWithRetries));
				return true;
			}

			/// <summary>
			/// Up to 3 attempts on the edit server. Any return from _Run, true or false, ends the
			/// loop. An exception is logged and followed by a 30 s pause. After the third failure
			/// the action ends without notice.
			/// </summary>
			private void RunWithRetries() {
				for(int i = 0; i < NumRetries; i++) {
					try {
						using(RpcClient client = new RpcClient(RpcClient.ServerType.Edit)) {
							_Run(client, name);
							break;
						}
					} catch(Exception e) {
						AppLog.Log(e);
						Thread.Sleep(new TimeSpan(0, 0, 30));
					}
				}
			}
		}

		private class JoinThreadAction : ZalraDorAction {
			private long[] threadIDs;
			private string newsgroup;

			/// <summary>
			/// Works on a copy so the caller's list keeps its order. The copy is sorted by
			/// Filegroup.SortCount and reversed, so threadIDs lists the threads in the reverse of
			/// that comparer's order.
			/// </summary>
			public JoinThreadAction(List<Filegroup> threads) {
				threads = new List<Filegroup>(threads);
				threads.Sort(new Filegroup.SortCount());
				threads.Reverse();
				
				threadIDs = new long[threads.Count];
				for(int i = 0; i < threads.Count; i++)
					threadIDs[i] = threads[i].FilegroupID;
				if(threads.Count > 0)
					newsgroup = threads[0].Newsgroup;
			}

			protected override bool _Run(RpcClient client, string name) {
				if(name.IsEmpty())
					return false;
				client.JoinThreads(threadIDs, name);
				return true;
			}
		}

		/// <summary>
		/// Needs at least two threads. The suggested name is the title of the thread with the
		/// largest Size.
		/// </summary>
		public static void JoinThreads(List<Filegroup> threads) {
			if(threads.Count <= 1)
				return;

			Filegroup thread = GetBiggestThread(threads);
			InputTextForm f = new InputTextForm(resources.GetString("jointhread"), resources.GetString("jointhread_name"), thread.Title, new InputTextForm.DoActionDelegate(new JoinThreadAction(threads).Run));
			f.Show();	
		}

		/// <summary>
		/// Uses a strict &gt;, so among equal sizes the first one found wins.
		/// </summary>
		private static Filegroup GetBiggestThread(List<Filegroup> threads) {
			Filegroup biggestThread = null;
			foreach(Filegroup thread in threads) {
				if(biggestThread == null || thread.Size > biggestThread.Size)
					biggestThread = thread;
			}
			return biggestThread;
		}

		/// <summary>
		/// The delete call runs on the calling thread; a failure shows its message in a box.
		/// </summary>
		public static void DeleteThread(Filegroup thread) {
			if(thread == null)
				return;
			if(MessageBox.Show(ZalraDor.Instance, resources["delthread", thread.Title], resources["delthread_title"], MessageBoxButtons.YesNo) == DialogResult.Yes) {
				try {
					using(RpcClient client = new RpcClient(RpcClient.ServerType.Edit)) {
						client.DeleteThread(thread.FilegroupID);
					}
				} catch(Exception e) {
					MessageBox.Show(ZalraDor.Instance, resources.GetString("error") + " " + e.Message, resources.GetString("error_title"));
				}
			}	
		}

		/// <summary>
		/// A single thread goes through DeleteThread and its own prompt. Larger sets are sent in
		/// batches of 25 over one client, so 60 threads make calls of 25, 25 and 10. An exception
		/// stops the remaining batches, while the earlier ones are already sent.
		/// </summary>
		public static void DeleteThreads(List<Filegroup> threads) {
			if(threads == null || threads.Count == 0)
				return;
			if(threads.Count == 1) {
				DeleteThread(threads[0]);
				return;
			}

			if(MessageBox.Show(ZalraDor.Instance, resources["delthreads", threads.Count], resources["delthreads_title"], MessageBoxButtons.YesNo) == DialogResult.Yes) {
				try {
					using(RpcClient client = new RpcClient(RpcClient.ServerType.Edit)) {
						List<List<Filegroup>> batchList = ListUtil.Split(threads, 25);
						foreach(List<Filegroup> batch in batchList) {
							long[] ids = new long[batch.Count];
							for(int i = 0; i < batch.Count; i++)
								ids[i] = batch[i].FilegroupID;
							client.BatchDeleteThread(ids);
						}
					}
				} catch(Exception e) {
					MessageBox.Show(ZalraDor.Instance, resources.GetString("error") + " " + e.Message, resources.GetString("error_title"));
				}
			}
		}

		private class SplitThreadAction : ZalraDorAction {
			long threadID;
			long[] fileIDs;
			string newsgroup;

			List<Article> articles;


			public SplitThreadAction(long threadID, long[] fileIDs, string newsgroup, List<Article> articles) {
				this.threadID = threadID;
				this.fileIDs = fileIDs;
				this.newsgroup = newsgroup;
				this.articles = articles;
			}

			protected override bool _Run(RpcClient client, string name) {
				if(name.IsEmpty())
					return false;
				client.SplitThread(threadID, fileIDs, name);

				// Clears the moved files locally, only after the split call returned without an
				// exception. Articles that were not sent keep theirs.
				foreach(Article article in articles) {
					if(!(article is ZalraDorArticle))
						continue;
					article.Subject = "";
					article.Size = 0;
					article.Author = "";
				}
				return true;
			}
		}

		/// <summary>
		/// Returns without a form when the list is empty, or when no ZalraDorArticle carries a
		/// nonzero thread ID.
		/// </summary>
		public static void SplitThread(List<Article> articles) {
			if(articles.Count == 0)
				return;

			List<long> ids = new List<long>();
			long threadID = 0;
			// Only ZalraDorArticle entries are sent. The thread ID is taken from the last of them.
			foreach(Article article in articles) {
				if(article is ZalraDorArticle) {
					ZalraDorArticle zalraDorArticle = (ZalraDorArticle)article;
					threadID = zalraDorArticle.ThreadID;
					ids.Add(zalraDorArticle.FileID);
				}
			}
			if(ids.Count == 0 || threadID == 0)
				return;

			long[] fileIDs = ids.ToArray();
			// The suggested title comes from the first article, even when it is not a
			// ZalraDorArticle.
			string title = SubjectToTitle.Convert(articles[0].Subject);
			string newsgroup = articles[0].Newsgroup;
			InputTextForm f = new InputTextForm(resources.GetString("splitthread"), resources.GetString("splitthread_name"), title, new InputTextForm.DoActionDelegate(new SplitThreadAction(threadID, fileIDs, newsgroup, articles).Run));
			f.Show();
		}

		#endregion
	}
}

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.forms;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.zalrador;
using NntpApp.util;

namespace NntpApp.nntp {
	/// <summary>
	/// Commands the windows start in the main window.
	/// </summary>
	public static class AppCommands {
		private const int MaxThreads = 200;

		/// <summary>
		/// The thread list of a newsgroup tab, which bookmarks the newsgroup.
		/// </summary>
		private class NewsgroupTable : Table<Filegroup>, BookmarkTab {
			public string Newsgroup;

			public Bookmark GetBookmark() {
				return new Bookmark() {
					Name = Newsgroup,
					Link = ZalradorLink.NewNewsgroupLink(Newsgroup).ToString(),
					TargetType = BookmarkType.Newsgroup
				};
			}
		}

		/// <summary>
		/// Opens a tab listing the newest threads of the newsgroup, loaded from the service.
		/// </summary>
		public static void OpenNewsgroup(string name) {
			Table<Filegroup> table = new NewsgroupTable() { Newsgroup = name };
			table.Font = ZalraDor.Instance.Font;
			Table<Filegroup>.Column col = table.AddColumn("title", "Title", 520);
			col.AddText(thread => thread.Title);
			col.CanSort = false;
			col = table.AddColumn("size", "Size", 90);
			col.AddTextStyle(thread => NntpUtil.FormatSizeStyle<Filegroup>(thread.Size));
			col.CanSort = false;
			col = table.AddColumn("date", "Date", 130);
			col.AddText(thread => thread.LastDate.ToString("yyyy-MM-dd HH:mm"));
			col.CanSort = false;
			ThreadCommands.AttachThreadMenu(table);
			ZalraDor.Instance.AddTab(table, name);
			ZalraDor.Instance.SetTabIcon(table, NntpUtil.GetNewsgroupIcon(new Newsgroup(name)));

			WinUtil.SetBusy(table, true);
			ThreadUtil.StartThread("OpenNewsgroup", delegate {
				try {
					List<Filegroup> threads;
					using (RpcClient rpc = new RpcClient(RpcClient.ServerType.SearchAnonymous)) {
						threads = rpc.GetGroupThreads(name, "", 0, MaxThreads, true).Threads;
					}
					if (!table.IsDisposed)
						ThreadUtil.RunInMainThreadWait(table, delegate { table.Items = threads; });
				} catch (Exception e) {
					AppLog.Log(e);
					if (!table.IsDisposed)
						ThreadUtil.RunInMainThreadWait(table, delegate { MessageBox.Show(table, e.Message, name); });
				} finally {
					WinUtil.SetBusy(table, false);
				}
			});
		}

		/// <summary>
		/// Opens a tab for the thread's files and returns it; SetFiles fills it. May be called from
		/// any thread.
		/// </summary>
		public static ThreadContentPanel ShowThreadFiles(string newsgroup, Filegroup thread, string title) {
			ThreadContentPanel panel = null;
			ThreadUtil.RunInMainThreadWait(ZalraDor.Instance, delegate {
				panel = new ThreadContentPanel();
				ZalraDor.Instance.AddTab(panel, title);
			});
			return panel;
		}

		/// <summary>
		/// Opens a tab with the thread's thumbnails. May be called from any thread.
		/// </summary>
		public static void OpenThumbnailThread(string newsgroup, long threadID, string title) {
			ThreadUtil.RunInMainThreadWait(ZalraDor.Instance, delegate {
				ThumbnailThreadPanel panel = new ThumbnailThreadPanel(newsgroup, threadID, title);
				ZalraDor.Instance.AddTab(panel, title);
				ZalraDor.Instance.SetTabIcon(panel, Images.Image);
			});
		}

		/// <summary>
		/// Switches flatrate downloading on or off (Flatrate.Activated, saved) and raises
		/// AppEvents.FlatrateChanged. interactive is true when the desktop window asks; the web
		/// interface passes false.
		/// </summary>
		public static void SetFlatrateActivated(bool activated, bool interactive) {
			AppConfig.Instance.SetBool("Flatrate.Activated", activated);
			AppConfig.Instance.Save();
			AppEvents.FireFlatrateChanged();
		}
	}
}

using System.Collections.Generic;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.util;

namespace NntpApp.forms {
	/// <summary>
	/// The tab listing one thread's files.
	/// </summary>
	public class ThreadContentPanel : UserControl, BookmarkTab {
		private static XResource resources = new XResource("Thread Files");

		private Table<Article> table = new Table<Article>();
		private Filegroup thread;

		public ThreadContentPanel() {
			table.Name = "table";
			table.Dock = DockStyle.Fill;
			Table<Article>.Column col = table.AddColumn("subject", "Subject", 520);
			col.AddText(article => article.Subject);
			col.CanSort = false;
			col = table.AddColumn("size", "Size", 90);
			col.AddTextStyle(article => NntpUtil.FormatSizeStyle<Article>(article.Size));
			col.CanSort = false;
			col = table.AddColumn("date", "Date", 130);
			col.AddText(article => article.Date.ToString("yyyy-MM-dd HH:mm"));
			col.CanSort = false;
			table.Localize(resources);
			ThreadCommands.AttachFileMenu(table, delegate { return thread; });
			Controls.Add(table);
			WinUtil.InitColors(this);
		}

		/// <summary>
		/// Lists the thread's Articles. May be called from any thread.
		/// </summary>
		public void SetFiles(string newsgroup, Filegroup thread) {
			ThreadUtil.RunInMainThreadWait(this, delegate {
				this.thread = thread;
				table.Items = new List<Article>(thread.Articles);
			});
		}

		/// <summary>
		/// The thread once its files are listed; null before, and for files listed without their
		/// thread (a file link).
		/// </summary>
		public Bookmark GetBookmark() {
			if (thread == null || thread.FilegroupID == 0)
				return null;
			return new Bookmark() {
				Name = thread.Title,
				Link = ZalradorLink.NewThreadLink(thread.FilegroupID, false).ToString(),
				TargetType = BookmarkType.Filegroup,
				Filegroup = thread
			};
		}
	}
}

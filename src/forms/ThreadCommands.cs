using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.zalrador;
using NntpApp.task;
using NntpApp.util;

namespace NntpApp.forms {
	/// <summary>
	/// The double click and the context menus of tables that list threads or files.
	/// </summary>
	public static class ThreadCommands {
		private static XResource resources = new XResource("Thread Menu");

		public delegate Filegroup GetThreadDlg();

		/// <summary>
		/// A double click opens the thread; the menu offers open, download, NFO, comments, rename,
		/// join and delete for the selected threads.
		/// </summary>
		public static void AttachThreadMenu(Table<Filegroup> table) {
			table.SelectionMode = SelectionMode.MultiExtended;
			table.DoubleClickItem += delegate(Filegroup thread, int index, string column) {
				ZalraDorUtil.OpenFilegroup(table, thread, false, false);
			};

			ContextMenuStrip menu = new ContextMenuStrip();
			ToolStripItem open = menu.Items.Add(resources.GetString("open"), null, delegate {
				ZalraDorUtil.OpenFilegroup(table, table.SelectedItems[0], false, false);
			});
			ToolStripItem download = menu.Items.Add(resources.GetString("download"), null, delegate {
				foreach (Filegroup thread in table.SelectedItems)
					ZalraDorUtil.OpenFilegroup(table, thread, true, false);
			});
			menu.Items.Add(new ToolStripSeparator());
			ToolStripItem nfo = menu.Items.Add(resources.GetString("nfo"), null, delegate {
				ZalraDorNfo.ShowThreadNfo(table, table.SelectedItems[0]);
			});
			ToolStripItem comments = menu.Items.Add(resources.GetString("comments"), null, delegate {
				ShowComments(table, table.SelectedItems[0]);
			});
			menu.Items.Add(new ToolStripSeparator());
			ToolStripItem rename = menu.Items.Add(resources.GetString("rename"), null, delegate {
				ZalraDorUtil.RenameThread(table.SelectedItems[0]);
			});
			ToolStripItem join = menu.Items.Add(resources.GetString("join"), null, delegate {
				ZalraDorUtil.JoinThreads(table.SelectedItems);
			});
			ToolStripItem delete = menu.Items.Add(resources.GetString("delete"), null, delegate {
				ZalraDorUtil.DeleteThreads(table.SelectedItems);
			});
			menu.Opening += delegate(object sender, System.ComponentModel.CancelEventArgs e) {
				List<Filegroup> selected = table.SelectedItems;
				e.Cancel = selected.Count == 0;
				bool one = selected.Count == 1;
				open.Enabled = one;
				download.Enabled = ZalraDorPermission.DownloadAllowed;
				nfo.Enabled = one && selected[0].IsNfo;
				comments.Enabled = one;
				rename.Enabled = one && ZalraDorPermission.FilegroupRenameAllowed;
				join.Enabled = selected.Count > 1;
			};
			table.ContextMenuStrip = menu;
		}

		/// <summary>
		/// The menu of a file list: download the selected files into a folder named after the
		/// thread getThread gives (null for none), and split them off into a thread of their own.
		/// </summary>
		public static void AttachFileMenu(Table<Article> table, GetThreadDlg getThread) {
			table.SelectionMode = SelectionMode.MultiExtended;
			ContextMenuStrip menu = new ContextMenuStrip();
			ToolStripItem download = menu.Items.Add(resources.GetString("download_files"), null, delegate {
				Filegroup thread = getThread();
				string title = thread == null ? null : thread.Title;
				new TaskDownload(title, title, thread == null ? null : thread.Newsgroup, table.SelectedItems, false).Run();
			});
			menu.Items.Add(resources.GetString("split"), null, delegate {
				ZalraDorUtil.SplitThread(table.SelectedItems);
			});
			menu.Opening += delegate(object sender, System.ComponentModel.CancelEventArgs e) {
				e.Cancel = table.SelectedItems.Count == 0;
				download.Enabled = ZalraDorPermission.DownloadAllowed;
			};
			table.ContextMenuStrip = menu;
		}

		/// <summary>
		/// Loads the thread's comments from the service on a worker thread, then shows them in a
		/// ThreadCommentForm.
		/// </summary>
		public static void ShowComments(Control panel, Filegroup thread) {
			WinUtil.SetBusy(panel, true);
			ThreadUtil.StartThread("Comments", delegate {
				try {
					List<Comment> comments;
					using (RpcClient rpc = new RpcClient(RpcClient.ServerType.EditAnonymous))
						comments = rpc.GetComments(thread.FilegroupID);
					ThreadUtil.RunInMainThreadWait(ZalraDor.Instance, delegate {
						ThreadCommentForm form = new ThreadCommentForm();
						form.Init(thread, comments, 0);
						form.Show();
					});
				} catch (Exception e) {
					ThreadUtil.RunInMainThreadWait(ZalraDor.Instance, delegate { ZalraDorUtil.Error(panel, e); });
				} finally {
					WinUtil.SetBusy(panel, false);
				}
			});
		}
	}
}

using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.thumbnail;
using NntpApp.nntp.zalrador;
using NntpApp.task;
using NntpApp.util;

namespace NntpApp.controls
{
	/// <summary>
	/// The commands for the thumbnails selected in a thumbnail view: open their thread's thumbnails or
	/// files, download or delete their files.
	/// </summary>
	public class ArticleCommands
	{
		public delegate List<Thumbnail> GetSelectedDlg();

		private Control owner;
		private GetSelectedDlg getSelected;

		public event EventHandler SelectionChanged;

		public ArticleCommands(Control owner, GetSelectedDlg getSelected) {
			this.owner = owner;
			this.getSelected = getSelected;
		}

		public List<Thumbnail> Selected {
			get { return getSelected(); }
		}

		public void FireSelectionChanged() {
			if (SelectionChanged != null)
				SelectionChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Opens the thumbnails of the first selected thumbnail's thread.
		/// </summary>
		public void OpenThread() {
			List<Thumbnail> selected = Selected;
			if (selected.Count > 0)
				AppCommands.OpenThumbnailThread(selected[0].Newsgroup, selected[0].ThreadID, selected[0].Title);
		}

		/// <summary>
		/// Opens the file list of the first selected thumbnail's thread.
		/// </summary>
		public void ShowFiles() {
			List<Thumbnail> selected = Selected;
			if (selected.Count == 0)
				return;
			Filegroup thread = new Filegroup();
			thread.FilegroupID = selected[0].ThreadID;
			thread.MessageID = selected[0].ThreadID.ToString();
			thread.Newsgroup = selected[0].Newsgroup;
			thread.Title = selected[0].Title;
			ZalraDorUtil.OpenFilegroup(owner, thread, false, false);
		}

		/// <summary>
		/// Loads the selected files from the service and queues their download into a folder named
		/// after the first one's thread.
		/// </summary>
		public void Download() {
			List<Thumbnail> selected = Selected;
			if (selected.Count == 0)
				return;
			long[] ids = selected.ConvertAll(th => th.FileID).ToArray();
			RunBusy("DownloadThumbnails", delegate {
				List<Article> articles;
				using (RpcClient rpc = new RpcClient(RpcClient.ServerType.SearchAnonymous))
					articles = rpc.GetArticles(ids);
				if (articles.Count > 0)
					new TaskDownload(selected[0].Title, selected[0].Title, selected[0].Newsgroup, articles, false).Run();
			});
		}

		/// <summary>
		/// After the user confirms, deletes the selected thumbnails' files on the servers, signed
		/// in.
		/// </summary>
		public void Delete() {
			List<Thumbnail> selected = Selected;
			if (selected.Count == 0 || !ConfirmDeleteThumbnailForm.Confirm(owner))
				return;
			RunBusy("DeleteThumbnails", delegate {
				using (RpcClient rpc = new RpcClient(RpcClient.ServerType.Edit))
					rpc.DeleteFiles(selected.ConvertAll(th => th.FileID));
			});
		}

		/// <summary>
		/// Runs job on a worker thread while the owner shows busy; its error is shown to the user.
		/// </summary>
		private void RunBusy(string name, ThreadStart job) {
			WinUtil.SetBusy(owner, true);
			ThreadUtil.StartThread(name, delegate {
				try {
					job();
				} catch (Exception e) {
					ThreadUtil.RunInMainThreadWait(ZalraDor.Instance, delegate { ZalraDorUtil.Error(owner, e); });
				} finally {
					WinUtil.SetBusy(owner, false);
				}
			});
		}
	}
}

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NntpApp.nntp.zalrador;
using NntpApp.util;

namespace NntpApp.nntp.thumbnail {
	/// <summary>
	/// Loads one page of thumbnails on a worker thread over an anonymous thumbnail connection and
	/// hands the page layout and the thumbnails to an IThumbnailPanel.
	/// </summary>
	public abstract class ThumbnailLoader {
		public const int PageSize = 20;

		public delegate void FinishedDlg(ThumbnailLoader loader, bool isCanceled);

		/// <summary>
		/// Fires on the worker thread when the loading has ended.
		/// </summary>
		public event FinishedDlg Finished;

		/// <summary>
		/// Set to stop the loading; the panel then gets nothing more.
		/// </summary>
		public volatile bool Canceled;

		private IThumbnailPanel panel;
		private int page;
		private List<Thumbnail> thumbnails = new List<Thumbnail>();

		/// <summary>
		/// Number of all thumbnails the query has, not only those of this page.
		/// </summary>
		protected int total;

		/// <summary>
		/// page counts from 1; a smaller number loads page 1.
		/// </summary>
		protected ThumbnailLoader(IThumbnailPanel panel, int page) {
			this.panel = panel;
			this.page = Math.Max(1, page);
		}

		/// <summary>
		/// Called at the end of the derived constructor, once its fields are set.
		/// </summary>
		protected void Start() {
			ThreadUtil.StartThread("Thumbnails", Run);
		}

		/// <summary>
		/// Asks the server for count thumbnails from index on, each passed to receive; sets total.
		/// </summary>
		protected abstract void Load(RpcClient rpc, int index, int count, ReceiveThumbnailDlg receive);

		private void Run() {
			Control control = panel.GetControl();
			try {
				using (RpcClient rpc = new RpcClient(RpcClient.ServerType.ThumbnailAnonymous))
					Load(rpc, (page - 1) * PageSize, PageSize, Receive);
				if (!Canceled) {
					ThreadUtil.RunInMainThreadWait(control, delegate {
						if (Canceled)
							return;
						panel.SetupPages(page, (total + PageSize - 1) / PageSize, total);
						panel.AddThumbnails(thumbnails);
					});
				}
			} catch (Exception e) {
				AppLog.Log(e);
				if (!Canceled && !control.IsDisposed)
					ThreadUtil.RunInMainThreadWait(control, delegate { ZalraDorUtil.Error(control, e); });
			}
			if (Finished != null)
				Finished(this, Canceled);
		}

		/// <summary>
		/// The server sends each thumbnail's data first and its image later into the same object.
		/// </summary>
		private bool Receive(object param, Thumbnail thumbnail, int totalCount) {
			total = totalCount;
			if (thumbnail.Content == null)
				thumbnails.Add(thumbnail);
			return !Canceled;
		}
	}
}

using NntpApp.nntp.zalrador;

namespace NntpApp.nntp.thumbnail {
	/// <summary>
	/// One page of the thumbnails of a thread.
	/// </summary>
	public class ThumbnailThreadLoader : ThumbnailLoader {
		private long threadID;

		public ThumbnailThreadLoader(IThumbnailPanel panel, int page, long threadID) : base(panel, page) {
			this.threadID = threadID;
			Start();
		}

		protected override void Load(RpcClient rpc, int index, int count, ReceiveThumbnailDlg receive) {
			rpc.GetThumbnailsForThread(threadID, index, count, receive, null);
		}
	}
}

using NntpApp.nntp.zalrador;

namespace NntpApp.nntp.thumbnail {
	/// <summary>
	/// One page of the image search for a text.
	/// </summary>
	public class ThumbnailSearchLoader : ThumbnailLoader {
		private string searchText;

		public ThumbnailSearchLoader(IThumbnailPanel panel, int page, string searchText) : base(panel, page) {
			this.searchText = searchText;
			Start();
		}

		protected override void Load(RpcClient rpc, int index, int count, ReceiveThumbnailDlg receive) {
			rpc.SearchThumbnails(searchText, index, index + count, out total, receive, null);
		}
	}
}

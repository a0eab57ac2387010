namespace NntpApp.nntp.thumbnail {
	/// <summary>
	/// Thumbnail count of a group for one day.
	/// </summary>
	public class ThumbnailOverview {
		public long GroupID;
		public int Date;
		public long FileIDFirst;
		public long FileIDLast;
		public int NumFiles;
	}
}

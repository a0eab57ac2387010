namespace NntpApp.nntp.bookmark
{
	/// <summary>
	/// Stored as numbers; reordering or renumbering breaks saved bookmarks.
	/// </summary>
	public enum BookmarkType
	{ // intern numbers, so do NOT change the order here!
		Filegroup = 0,
		SearchFile = 1,
		SearchThread = 2,
		SearchImage= 3,
		Newsgroup = 4,
		FilegroupThumbnails= 5,
	}
}

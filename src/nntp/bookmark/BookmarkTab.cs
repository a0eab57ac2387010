namespace NntpApp.nntp.bookmark
{
	/// <summary>
	/// Implemented by tabs whose current view can be saved as a bookmark.
	/// </summary>
	public interface BookmarkTab
	{
		// get the bookmark for the current state of this page
		Bookmark GetBookmark();
	}
}

/*
 * Declares a panel interface that sets up paging from page numbers and a total count, adds a
 * thumbnail list, and exposes its Windows Forms control.
 */
using System.Collections.Generic;

namespace NntpApp.nntp.thumbnail
{
	public interface IThumbnailPanel
	{
		void SetupPages(int curPage, int numPages, int totalCount);
		void AddThumbnails(List<Thumbnail> thumbnails);
        System.Windows.Forms.Control GetControl();
	}
}

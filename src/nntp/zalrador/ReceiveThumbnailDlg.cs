/*
 * Declares a callback returning a bool, given an opaque parameter, a Thumbnail and the total
 * thumbnail count.
 */
using NntpApp.nntp.thumbnail;

namespace NntpApp.nntp.zalrador
{
	public delegate bool ReceiveThumbnailDlg(object param, Thumbnail thumbnail, int totalCountThumbnails);
}

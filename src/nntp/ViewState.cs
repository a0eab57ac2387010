/*
 * Declares nine view states numbered implicitly from 0, so New is the default.
 */
namespace NntpApp.nntp
{
	public enum ViewState
	{
		New,
		Seen,
		Requested,
		Download,
		Error,
		Updated,
		Watched,
		Ignored,
		Previewed
	}
}

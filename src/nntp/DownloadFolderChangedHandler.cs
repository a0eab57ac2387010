/*
 * Declares a parameterless, void callback type for download folder changes.
 */
namespace NntpApp.nntp
{
	public delegate void DownloadFolderChangedHandler();
}

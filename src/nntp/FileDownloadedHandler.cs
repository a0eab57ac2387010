/*
 * Declares a void callback receiving the path of a downloaded file.
 */
namespace NntpApp.nntp
{
	public delegate void FileDownloadedHandler(string path);
}

/*
 * Declares a void callback receiving the path of a deleted file.
 */
namespace NntpApp.nntp
{
	public delegate void FileDeletedHandler(string path);
}

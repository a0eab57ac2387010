/*
 * Declares a void callback receiving the identifier string of an updated thread.
 */
namespace NntpApp.nntp
{
	public delegate void ThreadUpdatedHandler(string threadID);
}

/*
 * Declares a void callback receiving a group name and the selected Filegroup.
 */
namespace NntpApp.nntp
{
	public delegate void ThreadSelectedHandler(string groupName, Filegroup thread);
}

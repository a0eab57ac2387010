/*
 * Declares a void callback receiving a group name, the selected Filegroup and its ThreadAnalyser.
 */
namespace NntpApp.nntp
{
	public delegate void ThreadSelectedInfoHandler(string groupName, Filegroup thread, ThreadAnalyser info);
}

/*
 * Declares a parameterless, void callback type for when a group is unselected.
 */
namespace NntpApp.nntp
{
	public delegate void GroupUnselectedHandler();
}

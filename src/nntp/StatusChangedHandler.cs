/*
 * Declares a parameterless, void callback type for status changes.
 */
namespace NntpApp.nntp
{
	public delegate void StatusChangedHandler();
}

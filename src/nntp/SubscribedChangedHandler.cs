/*
 * Declares a parameterless, void callback type for subscription changes.
 */
namespace NntpApp.nntp
{
	public delegate void SubscribedChangedHandler();
}

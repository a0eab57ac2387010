/*
 * Declares a parameterless, void callback type for account changes.
 */
namespace NntpApp.nntp
{
	public delegate void AccountChangedHandler();
}

/*
 * Declares a parameterless, void callback type for server list changes.
 */
namespace NntpApp.nntp
{
	public delegate void ServerListChangedHandler();
}

/*
 * Declares a parameterless, void callback type for webserver settings changes.
 */
namespace NntpApp.nntp
{
	public delegate void WebserverSettingsChangedHandler();
}

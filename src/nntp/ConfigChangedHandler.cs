/*
 * Declares a parameterless, void callback type for configuration changes.
 */
namespace NntpApp.nntp
{
	public delegate void ConfigChangedHandler();
}

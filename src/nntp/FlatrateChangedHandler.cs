/*
 * Declares a parameterless, void callback type for flatrate changes.
 */
namespace NntpApp.nntp
{
	public delegate void FlatrateChangedHandler();
}

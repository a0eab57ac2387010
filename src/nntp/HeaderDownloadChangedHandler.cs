/*
 * Declares a parameterless, void callback type for header download changes.
 */
namespace NntpApp.nntp
{
	public delegate void HeaderDownloadChangedHandler();
}

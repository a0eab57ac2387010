/*
 * Declares a parameterless, void callback type for queue updates.
 */
namespace NntpApp.nntp
{
	public delegate void QueueUpdatedHandler();
}

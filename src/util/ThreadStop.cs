/*
 * Declares a parameterless, void callback type for stopping a thread.
 */
namespace NntpApp.util
{
	public delegate void ThreadStop();
}

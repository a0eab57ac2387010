/*
 * Declares a void callback receiving the new paused flag.
 */
namespace NntpApp.nntp
{
	public delegate void PauseChangedHandler(bool paused);
}

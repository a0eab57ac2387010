/*
 * Declares a void callback receiving a progress title and an integer percent.
 */
namespace NntpApp.par
{
	public delegate void ProgressStatusChanged(string title, int percent);
}

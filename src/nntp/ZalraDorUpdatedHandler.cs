/*
 * Declares a void callback receiving the name of a newsgroup.
 */
namespace NntpApp.nntp
{
	public delegate void ZalraDorUpdatedHandler(string newsgroup);
}

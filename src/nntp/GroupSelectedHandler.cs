/*
 * Declares a void callback receiving the Newsgroup that was selected.
 */
namespace NntpApp.nntp
{
	public delegate void GroupSelectedHandler(Newsgroup group);
}

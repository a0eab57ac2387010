/*
 * A table whose rows are NewsServer items, with Table's behaviour unchanged.
 */
using NntpApp.nntp;

namespace NntpApp.controls
{
	public class TableNewsServer : Table<NewsServer>
	{
	}
}

/*
 * A table whose rows are Newsgroup items; it adds nothing to Table.
 */
using NntpApp.nntp;

namespace NntpApp.controls
{
	public class TableNewsgroup : Table<Newsgroup>
	{
	}
}

/*
 * Declares four header update commands; the default value 0 is NewHeaders, not None.
 */
namespace NntpApp.nntp
{
	public enum HeaderUpdateCommand
	{
		NewHeaders,
		MoreHeaders,
		AllHeaders,
		None
	}
}

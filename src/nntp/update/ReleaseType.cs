/*
 * Declares three release types; Official is the implicit default value 0.
 */
namespace NntpApp.nntp.update
{
	public enum ReleaseType
	{
			Official, Beta, Internal
	}

}

/*
 * Declares five verification states, with Unchecked as the implicit default value 0.
 */
namespace NntpApp.nntp.verify
{
	public enum VerifyStatus
	{
        Unchecked, NotFound, Damaged, Correct, Found
	}
}

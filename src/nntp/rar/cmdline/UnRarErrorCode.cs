/*
 * Declares four unrar error codes with implicit values, so Encrypted is 0.
 */
namespace NntpApp.nntp.rar.cmdline
{
	public enum UnRarErrorCode
	{
		Encrypted,
		CrcFailed,
		IOError,
		PartMissing
	};
}

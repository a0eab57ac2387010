/*
 * Declares four kinds of files whose saving can be deferred, numbered implicitly.
 */
namespace NntpApp.util
{
	public enum DelayedSaveFile
	{
        TransferList, 
		NewsgroupList, 
		ConfigFile,
		ArticleStatus
	}
}

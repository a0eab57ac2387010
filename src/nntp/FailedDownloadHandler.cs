/*
 * Declares a void callback receiving the TaskDownload from the task namespace that failed.
 */
namespace NntpApp.nntp
{
	public delegate void FailedDownloadHandler(task.TaskDownload task);
}

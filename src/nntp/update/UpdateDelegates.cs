/*
 * Declares four update callbacks: finished, error with an Exception, not found, and progress
 * reported as an integer percent.
 */
using System;

namespace NntpApp.nntp.update
{
	public delegate void UpdateFinishedDlg(UpdateVersionInfo info);
	public delegate void UpdateErrorDlg(UpdateVersionInfo info, Exception error);
	public delegate void UpdateNotFoundDlg();
	public delegate void UpdateProgressDlg(UpdateVersionInfo info, int percent);

}

/*
 * Declares a generic void delegate that takes one item of type T, and an enum of nine tabs whose
 * zero default is None.
 */
using NntpApp.nntp;
using NntpApp.nntp.autodl;
using NntpApp.nntp.config;
using NntpApp.util;
using NntpApp.nntp.zalrador;
using NntpApp.nntp.update;
using NntpApp.nntp.thumbnail;
using NntpApp.nntp.rar;
using NntpApp.par;
using NntpApp.nntp.verify;
using NntpApp.nntp.bookmark;

namespace NntpApp.web
{
	public delegate void SetVarDlg<T>(T item);

    public enum SelectedTabEnum
    {
		None, Newsgroups, Search, Transferlist, Wizard, Pause, Files, Chat, Settings
    }
}

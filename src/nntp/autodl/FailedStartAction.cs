using NntpApp.nntp.config;
using NntpApp.nntp.zalrador;
using NntpApp.util;
using NntpApp.controls;
using NntpApp.nntp.thumbnail;

namespace NntpApp.nntp.autodl
{
	/// <summary>
	/// Values are stored as numbers, so existing numbers must stay fixed; add new ones at the end.
	/// </summary>
	public enum FailedStartAction
	{ // intern number, do not change these!
		None = 0,
		Info = 1,
		OpenFilegroup = 2,
		LoadAllFiles = 3
	}
}

using System;

namespace NntpApp.nntp.rar {
	/// <summary>
	/// The next volume of the archive was not found.
	/// </summary>
	public class MissingVolumeEventArgs : EventArgs {
	}
}

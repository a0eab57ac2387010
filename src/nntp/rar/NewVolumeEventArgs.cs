using System;

namespace NntpApp.nntp.rar {
	/// <summary>
	/// Extraction switched to the next volume.
	/// </summary>
	public class NewVolumeEventArgs : EventArgs {
	}
}

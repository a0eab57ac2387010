using System;

namespace NntpApp.nntp.rar {
	/// <summary>
	/// Extracted bytes are available.
	/// </summary>
	public class DataAvailableEventArgs : EventArgs {
	}
}

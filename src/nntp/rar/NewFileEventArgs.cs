using System;

namespace NntpApp.nntp.rar {
	/// <summary>
	/// A new file in the archive starts.
	/// </summary>
	public class NewFileEventArgs : EventArgs {
	}
}

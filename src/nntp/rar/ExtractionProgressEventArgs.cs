using System;

namespace NntpApp.nntp.rar {
	/// <summary>
	/// The extraction made progress.
	/// </summary>
	public class ExtractionProgressEventArgs : EventArgs {
	}
}

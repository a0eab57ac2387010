namespace NntpApp.nntp {
	/// <summary>
	/// Analysis result for a thread, delivered with ThreadSelectedInfo.
	/// </summary>
	public class ThreadAnalyser {
	}
}

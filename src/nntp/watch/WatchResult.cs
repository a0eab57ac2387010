namespace NntpApp.nntp.watch
{
	/// <summary>
	/// Watch result.
	/// </summary>
	public class WatchResult
	{
		/// <summary>
		/// Pairs the watch with the thread it matched.
		/// </summary>
		public Watch Watch;
		public Filegroup Thread;
	}
}

namespace NntpApp.nntp {
	/// <summary>
	/// Base of the filters offered for newsgroup lists, shown under Name.
	/// </summary>
	public abstract class NewsgroupFilter {
		public string Name;
	}
}

namespace NntpApp.nntp.bookmark {
	/// <summary>
	/// A saved zalrador link with the name the user sees.
	/// </summary>
	public class Bookmark {
		public string Name;
		public string Link;
		public BookmarkType TargetType;
		/// <summary>
		/// The thread of a Filegroup bookmark when it is at hand, else null.
		/// </summary>
		public Filegroup Filegroup;
		/// <summary>
		/// The group of a Newsgroup bookmark when it is at hand, else null.
		/// </summary>
		public Newsgroup Newsgroup;

		public override string ToString() {
			return Name;
		}
	}
}

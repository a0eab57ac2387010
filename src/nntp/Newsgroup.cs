namespace NntpApp.nntp {
	/// <summary>
	/// A newsgroup as known locally. Two objects with the same Name are the same group.
	/// </summary>
	public class Newsgroup {
		public string Name;
		public int Activity;
		public string NewsgroupType;
		public int NumFileGroups;
		public int NumFiles;
		public bool Thumbnails;
		public int[] CategoryIDs;

		public Newsgroup() {
		}

		public Newsgroup(string name) {
			Name = name;
		}

		public override bool Equals(object obj) {
			Newsgroup other = obj as Newsgroup;
			return other != null && other.Name == Name;
		}

		public override int GetHashCode() {
			return Name == null ? 0 : Name.GetHashCode();
		}
	}
}

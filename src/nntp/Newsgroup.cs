using System;
using NntpApp.util;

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

		/// <summary>
		/// By name, A to Z.
		/// </summary>
		public class SortName : DelegateComparer<Newsgroup> {
			public override IComparable Get(Newsgroup group) {
				return group.Name;
			}
		}

		/// <summary>
		/// Most active first.
		/// </summary>
		public class SortSize : DelegateComparer<Newsgroup> {
			public override IComparable Get(Newsgroup group) {
				return -group.Activity;
			}
		}

		/// <summary>
		/// The groups in the given set first, each part by name.
		/// </summary>
		public class SortSubscribedObject : DelegateComparer<Newsgroup> {
			private Set<Newsgroup> subscribed;

			public SortSubscribedObject(Set<Newsgroup> subscribed) {
				this.subscribed = subscribed;
			}

			public override IComparable Get(Newsgroup group) {
				return subscribed.Contains(group) ? 0 : 1;
			}

			public override IComparable GetSecondary(Newsgroup group) {
				return group.Name;
			}
		}
	}
}

/*
 * Holds one group's counts and flags as public fields, supplies comparers that each pick one field
 * as the sort key, and copies a group, or a whole list of them, into Newsgroup objects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using NntpApp.forms;
using NntpApp.util;

namespace NntpApp.nntp.zalrador {
	public class ZalraDorGroup {
		public String Name;
		public long ID;
		public int NumFiles;
		public int NumThreads;
		public int NumArticles;
		public bool Thumbnails;
		public bool Search;
		public DateTime LastUpdated;
		public String NewsgroupType;
		public int[] PresetCategoryIDs;

		/// <summary>
		/// Each comparer only supplies the key through Get; the DelegateComparer base does the
		/// comparing.
		/// </summary>
		public class SortName : DelegateComparer<ZalraDorGroup> {
			public override IComparable Get(ZalraDorGroup group) {
				return group.Name;
			}
		}

		public class SortFiles : DelegateComparer<ZalraDorGroup> {
			public override IComparable Get(ZalraDorGroup group) {
				return group.NumFiles;
			}
		}

		public class SortThreads : DelegateComparer<ZalraDorGroup> {
			public override IComparable Get(ZalraDorGroup group) {
				return group.NumThreads;
			}
		}

		public class SortArticles : DelegateComparer<ZalraDorGroup> {
			public override IComparable Get(ZalraDorGroup group) {
				return group.NumArticles;
			}
		}

		public class SortThumbnails : DelegateComparer<ZalraDorGroup> {
			public override IComparable Get(ZalraDorGroup group) {
				// Groups with thumbnails get 1 and the rest get 0. Only this order also overrides
				// GetSecondary, returning the article count.
				return group.Thumbnails ? 1 : 0;
			}

			public override IComparable GetSecondary(ZalraDorGroup group) {
				return group.NumArticles;
			}
		}

		/// <summary>
		/// NumArticles becomes Activity and NumThreads becomes NumFileGroups, while ID, Search and
		/// LastUpdated are not carried over. CategoryIDs gets the same array reference as
		/// PresetCategoryIDs, so later changes to the array show through both objects.
		/// </summary>
		public Newsgroup ToNewsgroup() {
			return new Newsgroup {
				Name = Name,
				Activity = NumArticles,
				NewsgroupType = NewsgroupType,
				NumFileGroups = NumThreads,
				NumFiles = NumFiles,
				Thumbnails = Thumbnails,

				CategoryIDs = PresetCategoryIDs
			};
		}

		/// <summary>
		/// Keeps the input order, one Newsgroup per item; an empty input list gives an empty
		/// result.
		/// </summary>
		public static List<Newsgroup> ToNewsgroup(List<ZalraDorGroup> list) {
			List<Newsgroup> result = new List<Newsgroup>();
			foreach (ZalraDorGroup item in list) {
				result.Add(item.ToNewsgroup());
			}

			return result;
		}
	}
}

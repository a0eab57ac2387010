using System;
using System.Collections.Generic;
using System.IO;

namespace NntpApp.nntp.bookmark {
	/// <summary>
	/// The user's bookmarks, kept in bookmarks.txt in the config folder as lines of type number,
	/// name and link, separated by tabs.
	/// </summary>
	public class BookmarkList {
		public static readonly BookmarkList Instance = new BookmarkList();

		public delegate void BookmarksChangedHandler();
		public event BookmarksChangedHandler BookmarksChanged;

		private List<Bookmark> bookmarks = new List<Bookmark>();

		internal BookmarkList() {
			if (!File.Exists(FileName))
				return;
			foreach (string line in File.ReadAllLines(FileName)) {
				string[] f = line.Split('\t');
				if (f.Length == 3)
					bookmarks.Add(new Bookmark() { TargetType = (BookmarkType)int.Parse(f[0]), Name = f[1], Link = f[2] });
			}
		}

		private static string FileName {
			get { return Path.Combine(Program.CfgPath, "bookmarks.txt"); }
		}

		public List<Bookmark> GetList() {
			lock (bookmarks)
				return new List<Bookmark>(bookmarks);
		}

		public List<Bookmark> GetList(BookmarkType type) {
			lock (bookmarks)
				return bookmarks.FindAll(b => b.TargetType == type);
		}

		/// <summary>
		/// Adds the bookmark and saves the list; a bookmark with the same link takes its place.
		/// </summary>
		public void Add(Bookmark bookmark) {
			List<string> lines = new List<string>();
			lock (bookmarks) {
				bookmarks.RemoveAll(b => b.Link == bookmark.Link);
				bookmarks.Add(bookmark);
				foreach (Bookmark b in bookmarks)
					lines.Add((int)b.TargetType + "\t" + b.Name.Replace('\t', ' ').Replace('\n', ' ').Replace('\r', ' ') + "\t" + b.Link);
			}
			File.WriteAllLines(FileName, lines.ToArray());
			if (BookmarksChanged != null)
				BookmarksChanged();
		}
	}
}

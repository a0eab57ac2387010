using System;
using System.Collections.Generic;
using NntpApp.util;

namespace NntpApp.nntp {
	/// <summary>
	/// A thread: the server's group of related files (a release), identified by FilegroupID.
	/// </summary>
	public class Filegroup {
		public long FilegroupID;
		public string MessageID;
		public string Title;
		public string NiceTitle;
		public long Size;
		public int CountFiles;
		public DateTime FirstDate;
		public DateTime LastDate;
		public string Newsgroup;
		public bool IsIndex;
		public bool IsNfo;
		public int ThreadType;
		public int NumComments;
		public int AvgRating;
		public int Flags;
		public ViewState ViewState;

		/// <summary>
		/// Set for a thread uploaded with this program; its title follows renames.
		/// </summary>
		public UploadInfo Upload;
		public string User;
		/// <summary>
		/// The thread's files, once loaded from the service.
		/// </summary>
		public List<Article> Articles;

		/// <summary>
		/// Bit 0 of Flags: the service has thumbnails of the thread's images.
		/// </summary>
		public bool FlagContainsThumbnails {
			get { return (Flags & 1) != 0; }
		}

		public class UploadInfo {
			public string Title;
		}

		/// <summary>
		/// Ascending by the number of files.
		/// </summary>
		public class SortCount : DelegateComparer<Filegroup> {
			public override IComparable Get(Filegroup item) {
				return item.CountFiles;
			}
		}
	}
}

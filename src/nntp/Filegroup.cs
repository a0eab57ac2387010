using System;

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

		public class UploadInfo {
			public string Title;
		}
	}
}

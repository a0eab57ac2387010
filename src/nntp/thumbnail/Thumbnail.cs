using System;

namespace NntpApp.nntp.thumbnail {
	/// <summary>
	/// Metadata of one image or video preview on the server; Content holds the JPEG bytes once
	/// they have arrived, else null.
	/// </summary>
	public class Thumbnail {
		public long FileID;
		public string Newsgroup;
		public long ThreadID;
		public string FileName;
		public string Author;
		public int OrigWidth;
		public int OrigHeight;
		public int ThumbWidth;
		public int ThumbHeight;
		public DateTime FileDate;
		public bool IsMovie;
		public int TotalParts;
		public string MessageID;
		public string Title;
		public int FileSize;
		public byte[] Content;

		public class SortFileName : util.DelegateComparer<Thumbnail> {
			public override IComparable Get(Thumbnail th) {
				return th.FileName;
			}
		}
	}
}

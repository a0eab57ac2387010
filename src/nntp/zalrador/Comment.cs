/*
 * A plain data holder for one comment on a thread. Filegroups and SpamLinks start empty for each
 * instance.
 */
using System;
using System.Xml.Serialization;
using NntpApp.nntp.zalrador;
using NntpApp.nntp.chat;
using NntpApp.util;

namespace NntpApp.nntp.zalrador {
	public class Comment {
		public long CommentID;
		public long ThreadID;
		/// <summary>
		/// IsCommentEmpty treats -1 here as no rating.
		/// </summary>
		public int Rating;
		public string Author;
		public string Text;
		public DateTime Created;
		public string Language;
		public int UserColor;
		public int RatingImage;
		public int RatingAudio;

		public Map<string, Filegroup> Filegroups = new Map<string, Filegroup>();
		public Set<string> SpamLinks = new Set<string>();
	}
}

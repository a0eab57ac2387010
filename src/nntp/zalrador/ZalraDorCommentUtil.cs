using System.Collections.Generic;
using System.Xml.Serialization;
using NntpApp.nntp.zalrador;
using NntpApp.nntp.chat;
using NntpApp.util;

namespace NntpApp.nntp.zalrador {
	public class ZalraDorCommentUtil {
		public const int MaxCommentsByUser = 5;
			
		public static int GetCountCommentsByUser(List<Comment> comments) {
			int count = 0;
			string name = ChatUtil.GetNickname();
			// Uses plain string equality, so the match is exact and case-sensitive. If the
			// nickname and an author are both null, that comment also counts.
			foreach(Comment comment in comments)
				if(comment.Author == name)
					count++;
			return count;
		}
		
		public static bool IsCommentEmpty(Comment comment) {
			// A null comment counts as empty. So does one with no text, Rating -1 and both media
			// ratings 0. A comment with Rating 0 and no text is not empty.
			return comment == null || 
				(StringUtil.IsEmpty(comment.Text) && comment.Rating == -1 && comment.RatingAudio == 0 && comment.RatingImage == 0);
		}
		
	}
}

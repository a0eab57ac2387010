using System;
using NntpApp.util;

namespace NntpApp.nntp.chat {
	/// <summary>
	/// One chat line. The fields after RoomID are filled only for the message type they name.
	/// </summary>
	public class ChatMessage {
		/// <summary>
		/// Travels as an Int on the wire.
		/// </summary>
		public enum MessageTypeEnum {
			Message, UserList, BanVote, Comment, RenameFilegroup, PingPong
		}

		public MessageTypeEnum MessageType;
		public string Message;
		public string User;
		public bool UserIsAdmin;
		public long RoomID;
		public bool IsColor;
		public XColor Color;
		public Set<string> SpamLinks;

		/// <summary>
		/// Shown before the user's name, e.g. a comment's rating; null for none.
		/// </summary>
		public System.Drawing.Image Image;
		public long CommentID;
		public bool ShowDate;
		public DateTime Date;

		public ChatUser[] UserList;

		public long VoteID;
		public string VoteBanUser;
		public int VoteTime;
		public ChatMessage[] VoteMessageHistory;

		public long CommentThreadID;
		public string CommentThreadTitle;
		public string CommentUser;
		public int CommentRating;
		public string CommentText;
		public Filegroup CommentThread;

		public Map<string, Filegroup> LinkToThread;

		public Filegroup RenameFilegroup;
	}
}

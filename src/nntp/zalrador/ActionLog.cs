/*
 * Holds one logged action: a kind string (one of the constants below), its creation time, three
 * free-form string parameters and the thread, file, group and user IDs it refers to. The nested
 * comparers each pick one field for DelegateComparer to sort on. SortAction and SortThreadID also
 * return Created from GetSecondary.
 */
using System;
using System.Xml.Serialization;
using NntpApp.nntp.zalrador;
using NntpApp.nntp.chat;
using NntpApp.util;

namespace NntpApp.nntp.zalrador {
	public class ActionLog {
		/// <summary>
		/// Action holds one of these strings. SortAction compares them as text, so entries sort by
		/// these values alphabetically, not in the order they are declared.
		/// </summary>
		public const string ActionRenameThread     = "rename_thread";
		public const string ActionDeleteThumbnail  = "delete_thumbnail";
		public const string ActionBanChatUser      = "ban_chat_user";
		public const string ActionChatLink         = "chat_link";
		public const string ActionComment          = "comment";
		public const string ActionRequestBan       = "request_ban";
		public const string ActionVoteResult       = "vote_result";
		public const string ActionNewUpload        = "new_upload";
		
		public long ID;
		public string Action;
		public DateTime Created;
		public string Param1;
		public string Param2;
		public string Param3;
		public long ThreadID;
		public long FileID;
		public long GroupID;
		public long UserID;
		public string SearchableText;
		
		/// <summary>
		/// Sorts by Action and returns Created as the second value, so entries of one kind can be
		/// ordered by time.
		/// </summary>
		public class SortAction : DelegateComparer<ActionLog> {
			public override IComparable Get(ActionLog log) {
				return log.Action;
			}
			public override IComparable GetSecondary(ActionLog log) {
				return log.Created;
			}
		}
		
		public class SortCreated : DelegateComparer<ActionLog> {
			public override IComparable Get(ActionLog log) {
				return log.Created;
			}
		}
		
		public class SortParam1 : DelegateComparer<ActionLog> {
			public override IComparable Get(ActionLog log) {
				return log.Param1;
			}
		}
		
		public class SortParam2 : DelegateComparer<ActionLog> {
			public override IComparable Get(ActionLog log) {
				return log.Param2;
			}
		}
		
		public class SortParam3 : DelegateComparer<ActionLog> {
			public override IComparable Get(ActionLog log) {
				return log.Param3;
			}
		}
		
		/// <summary>
		/// ThreadID is returned boxed as a long, so thread IDs compare numerically, with Created as
		/// the second value.
		/// </summary>
		public class SortThreadID : DelegateComparer<ActionLog> {
			public override IComparable Get(ActionLog log) {
				return log.ThreadID;
			}
			public override IComparable GetSecondary(ActionLog log) {
				return log.Created;
			}
		}
	}
}

namespace NntpApp.nntp.chat {
	/// <summary>
	/// Entry of the chat's user list.
	/// </summary>
	public class ChatUser {
		public string Nickname;
		public bool IsAdmin;

		public ChatUser(string nickname, bool isAdmin) {
			Nickname = nickname;
			IsAdmin = isAdmin;
		}
	}
}

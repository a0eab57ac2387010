namespace NntpApp.nntp.chat {
	public static class ChatUtil {
		private static string nickname;

		/// <summary>
		/// Null until the chat server has assigned one.
		/// </summary>
		public static string GetNickname() {
			return nickname;
		}

		public static void SetNickname(string name) {
			nickname = name;
		}

		public static long GetRoomID() {
			return Settings.ChatRoomID;
		}
	}
}

using System.Windows.Forms;

namespace NntpApp.nntp.chat {
	public static class ChatUtil {
		private const string NicknameKey = "Chat.Nickname";

		/// <summary>
		/// The nickname from the settings (Chat.Nickname), or null when none is set.
		/// </summary>
		public static string GetNickname() {
			string name = AppConfig.Instance.GetString(NicknameKey, null);
			return string.IsNullOrEmpty(name) ? null : name;
		}

		/// <summary>
		/// Keeps the nickname in the settings, e.g. the one the chat server has given.
		/// </summary>
		public static void SetNickname(string name) {
			AppConfig.Instance.SetString(NicknameKey, name);
			AppConfig.Instance.Save();
		}

		/// <summary>
		/// A nickname is set: 3 to 20 characters without spaces.
		/// </summary>
		public static bool IsValidNickname() {
			string name = GetNickname();
			return name != null && name.Length >= 3 && name.Length <= 20 && name.IndexOf(' ') == -1;
		}

		public static long GetRoomID() {
			return Settings.ChatRoomID;
		}

		/// <summary>
		/// Starts the box's text with "@user: ", in place of the "@lastReplyUser: " put there
		/// before, and leaves the caret at the end.
		/// </summary>
		public static void SetReplyToUser(TextBox box, string user, ref string lastReplyUser) {
			string text = box.Text;
			if (lastReplyUser != null && text.StartsWith("@" + lastReplyUser + ": "))
				text = text.Substring(lastReplyUser.Length + 3);
			box.Text = "@" + user + ": " + text;
			lastReplyUser = user;
			box.Focus();
			box.Select(box.Text.Length, 0);
		}

		/// <summary>
		/// Appends the smiley's code to text, set apart by spaces.
		/// </summary>
		public static string AddSmiley(string text, string code) {
			if (text.Length > 0 && !text.EndsWith(" "))
				text += " ";
			return text + code + " ";
		}
	}
}

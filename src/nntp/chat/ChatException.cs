using System;

namespace NntpApp.nntp.chat {
	/// <summary>
	/// A chat error whose Message is shown to the user as it is.
	/// </summary>
	public class ChatException : Exception {
		public ChatException(string message) : base(message) {
		}
	}
}

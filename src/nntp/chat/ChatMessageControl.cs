using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp.zalrador;
using NntpApp.util;
using NntpApp.util.layout;

namespace NntpApp.nntp.chat {
	/// <summary>
	/// A list of chat messages or comments: each with its image, the user's name (a click raises
	/// UserClicked), the date, and the text with smileys and links. Highlighted messages are
	/// written in red.
	/// </summary>
	public class ChatMessageControl : LayoutControl {
		public delegate void UserClickedDlg(string user);

		public event UserClickedDlg UserClicked;

		private static XResource resources = new XResource("Chat Messages");

		private static readonly Color HighlightColor = Color.DarkRed;
		private static readonly Color DateColor = Color.Gray;

		private List<ChatMessage> messages = new List<ChatMessage>();
		private Dictionary<Element, ChatMessage> messageOf = new Dictionary<Element, ChatMessage>();
		private bool chatFunctions = true;
		private bool commentAdminFunctions;
		private string highlightUser;

		public bool HighlightMessagesForMe;
		public bool HighlightMyMessages;
		public bool EnableScrollDown;
		/// <summary>
		/// The oldest messages are dropped beyond this number.
		/// </summary>
		public int MaxMessages = 500;

		private ContextMenuStrip adminMenu = new ContextMenuStrip();
		private ChatMessage menuMessage;

		public ChatMessageControl() {
			adminMenu.Items.Add(resources.GetString("delete_comment"), null, delegate {
				CommentUtil.DeleteComment(menuMessage.CommentID);
			});
			adminMenu.Items.Add(resources.GetString("ban_comments"), null, delegate {
				CommentUtil.BanWritingComments(menuMessage.CommentID);
			});
		}

		/// <summary>
		/// With the chat room's functions a click on a user's name also highlights their messages.
		/// </summary>
		public void SetChatFunctionsEnabled(bool enabled) {
			chatFunctions = enabled;
		}

		/// <summary>
		/// Offers the admin menu (delete a comment, ban its writer from commenting) on comments.
		/// </summary>
		public void SetCommentAdminFunctionsEnabled(bool enabled) {
			commentAdminFunctions = enabled;
		}

		public void AddMessage(ChatMessage msg) {
			messages.Add(msg);
			if (MaxMessages > 0 && messages.Count > MaxMessages) {
				messages.RemoveRange(0, messages.Count - MaxMessages);
				Rebuild();
			} else
				AddElements(ToElements(msg));
			if (EnableScrollDown)
				AutoScrollPosition = new Point(0, AutoScrollMinSize.Height);
		}

		/// <summary>
		/// Highlights the messages of user; null for none.
		/// </summary>
		public void DoHighlight(string user) {
			highlightUser = user;
			Rebuild();
		}

		private void Rebuild() {
			elements.Clear();
			messageOf.Clear();
			List<Element> list = new List<Element>();
			foreach (ChatMessage msg in messages)
				list.AddRange(ToElements(msg));
			AddElements(list);
		}

		private bool IsHighlighted(ChatMessage msg) {
			string me = ChatUtil.GetNickname();
			if (highlightUser != null && msg.User == highlightUser)
				return true;
			if (me == null)
				return false;
			if (HighlightMyMessages && msg.User == me)
				return true;
			return HighlightMessagesForMe && msg.User != me && msg.Message != null
				&& msg.Message.IndexOf(me, StringComparison.OrdinalIgnoreCase) != -1;
		}

		private List<Element> ToElements(ChatMessage msg) {
			List<Element> list = new List<Element>();
			Color textColor = IsHighlighted(msg) ? HighlightColor : Color.Empty;
			if (msg.Image != null)
				list.Add(new ElImage(msg.Image, false, 4));
			UserLink user = new UserLink(new Font(Font, FontStyle.Bold), msg.User);
			user.Color = msg.IsColor ? Color.FromArgb(msg.Color.R, msg.Color.G, msg.Color.B) : Color.Empty;
			user.Param = msg.User;
			user.Clicked += delegate(string text, object param) { OnUserClicked((string)param); };
			list.Add(user);
			if (msg.ShowDate)
				list.Add(new ColorText(Font, "  " + msg.Date.ToString("yyyy-MM-dd HH:mm"), DateColor));
			list.Add(new ElNewLine());
			AddText(list, msg, msg.Message ?? "", textColor);
			list.Add(new ElNewLine());
			list.Add(new ElVSpace(6));
			foreach (Element el in list)
				messageOf[el] = msg;
			return list;
		}

		/// <summary>
		/// The text split into plain parts, smileys and links. A link the service marked as spam
		/// stays plain text; a link to a thread opens the thread, any other the web page.
		/// </summary>
		private void AddText(List<Element> list, ChatMessage msg, string text, Color color) {
			while (text.Length > 0) {
				int smileyOff, smileyLen, linkOff, linkLen;
				Image smiley = Smiley.Instance.FindSmiley(text, out smileyOff, out smileyLen);
				string href = FindLinkUtil.FindLink(text, out linkOff, out linkLen);
				if (href != null && (smiley == null || linkOff <= smileyOff)) {
					if (linkOff > 0)
						list.Add(new ColorText(Font, text.Substring(0, linkOff), color));
					string linkText = text.Substring(linkOff, linkLen);
					if (msg.SpamLinks != null && msg.SpamLinks.Contains(linkText))
						list.Add(new ColorText(Font, linkText, color));
					else
						list.Add(NewLink(msg, linkText, href));
					text = text.Substring(linkOff + linkLen);
				} else if (smiley != null) {
					if (smileyOff > 0)
						list.Add(new ColorText(Font, text.Substring(0, smileyOff), color));
					ElImage image = new ElImage(smiley, false, 0);
					image.ToTextStr = text.Substring(smileyOff, smileyLen);
					list.Add(image);
					text = text.Substring(smileyOff + smileyLen);
				} else {
					list.Add(new ColorText(Font, text, color));
					text = "";
				}
			}
		}

		private ElLink NewLink(ChatMessage msg, string linkText, string href) {
			Filegroup thread = msg.LinkToThread == null ? null : msg.LinkToThread[linkText];
			ElLink link = new ElLink(Font, thread != null && !thread.Title.IsEmpty() ? thread.Title : linkText);
			link.Param = href;
			link.Clicked += delegate {
				if (thread != null)
					ZalraDorUtil.OpenFilegroup(this, thread, false, false);
				else
					WinUtil.OpenURL(href);
			};
			return link;
		}

		private void OnUserClicked(string user) {
			if (chatFunctions)
				DoHighlight(user);
			if (UserClicked != null)
				UserClicked(user);
		}

		private ChatMessage MessageAt(Point location) {
			location.Offset(-AutoScrollPosition.X, -AutoScrollPosition.Y);
			foreach (Piece p in pieces) {
				if (p.Bounds.Contains(location))
					return messageOf[p.Element];
			}
			return null;
		}

		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp(e);
			if (e.Button != MouseButtons.Right || !commentAdminFunctions)
				return;
			menuMessage = MessageAt(e.Location);
			if (menuMessage != null && menuMessage.CommentID > 0)
				adminMenu.Show(this, e.Location);
		}

		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			ChatContentControl_KeyDown(this, e);
		}

		/// <summary>
		/// Scrolls the list with the arrow, page and Home/End keys; other controls forward their
		/// keys here.
		/// </summary>
		public void ChatContentControl_KeyDown(object sender, KeyEventArgs e) {
			int y = -AutoScrollPosition.Y;
			int page = Math.Max(10, ClientSize.Height - 20);
			switch (e.KeyCode) {
				case Keys.Up: y -= Font.Height; break;
				case Keys.Down: y += Font.Height; break;
				case Keys.PageUp: y -= page; break;
				case Keys.PageDown: y += page; break;
				case Keys.Home: y = 0; break;
				case Keys.End: y = AutoScrollMinSize.Height; break;
				default: return;
			}
			AutoScrollPosition = new Point(-AutoScrollPosition.X, Math.Max(0, y));
			Invalidate();
		}

		/// <summary>
		/// Text in a colour of its own; Color.Empty for the control's.
		/// </summary>
		private class ColorText : ElText {
			public Color Color;

			public ColorText(Font font, string text, Color color) : base(font, text) {
				Color = color;
			}

			internal override Color GetColor(Color foreColor) {
				return Color.IsEmpty ? foreColor : Color;
			}
		}

		private class UserLink : ElLink {
			public Color Color;

			public UserLink(Font font, string text) : base(font, text) {
			}

			internal override Color GetColor(Color foreColor) {
				return Color.IsEmpty ? foreColor : Color;
			}
		}
	}
}

/*
 * Serves the chat page. When the request carries a message, it is sent first. The room's earlier
 * messages are then read over an anonymous connection and rendered through the chat template's
 * Main and Message blocks. A successful send ends in a redirect instead of a page. A failed send
 * shows the error and keeps the typed text. Smiley codes become img tags served by the resource
 * servlet.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using NntpApp.nntp.chat;
using NntpApp.nntp.zalrador;
using NntpApp.util;

namespace NntpApp.web
{
	/// <summary>
	/// /chat: the chat room's messages and a form to write one; writing needs the account.
	/// </summary>
	public class ViewChat : WebPage
	{
		public ViewChat() {
			SelectedTab = SelectedTabEnum.Chat;
		}

		public override void Print(WebContext ctx) {
			Template tpl = ctx.GetTemplate("chat");
			Title = ctx.GetResource("Web Chat", "title");
			InitContentBox(ctx);

			string error = null;
			string message = ctx.GetParam("message");
			if (StringUtil.IsNotEmpty(message)) {
				RpcClient.ChatBannedStatus banned = null;
				try {
					using (RpcClient rpc = new RpcClient(RpcClient.ServerType.Chat))
						banned = rpc.ChatSendMessage(message);
				} catch (Exception e) {
					error = e.Message;
				}
				// A ban comes back as a return value, not an exception, so it is turned into error
				// text here, with the end date and the server's comment.
				if (banned != null)
					error = ctx.GetResource("Web Chat", "banned") + " " + WebNntpUtil.FormatDate(banned.BannedUntil) + " " + banned.Comment;
				// Only a clean send redirects; otherwise the page is built below and the message
				// stays in the form through "text".
				if (error == null)
					throw new WebRedirect("/chat");
			}

			// The room first sends what was said before; the user list ends that part.
			List<ChatMessage> messages = new List<ChatMessage>();
			using (RpcClient rpc = new RpcClient(RpcClient.ServerType.ChatAnonymous)) {
				rpc.ChatReceive(delegate(ChatMessage msg) {
					if (msg.MessageType == ChatMessage.MessageTypeEnum.Message)
						messages.Add(msg);
					// Returning false stops the receive loop, either at the user list or once 100
					// messages are kept.
					return msg.MessageType != ChatMessage.MessageTypeEnum.UserList && messages.Count < 100;
				});
			}

			Add(tpl.Get("Main"));
			ctx.Set("error", error);
			ctx.Set("text", message);
			ctx.Set("messages", new MessageList(messages));
			base.Print(ctx);
		}

		private class MessageList : WebElement
		{
			private List<ChatMessage> messages;

			public MessageList(List<ChatMessage> messages) {
				this.messages = messages;
			}

			public override void Print(WebContext ctx) {
				Template tpl = ctx.GetTemplate("chat");
				foreach (ChatMessage msg in messages) {
					ctx.Set("user", msg.User);
					// The text is escaped piece by piece in SmileysToImages, so it is passed as
					// WebHtml.
					ctx.Set("message", new WebHtml(SmileysToImages(msg.Message)));
					tpl.Include(ctx, "Message");
				}
			}

			/// <summary>
			/// The escaped text with each smiley code shown as its image, served at /res/images/.
			/// </summary>
			private static string SmileysToImages(string text) {
				StringBuilder html = new StringBuilder();
				int off, len;
				Image image;
				while ((image = Smiley.Instance.FindSmiley(text, out off, out len)) != null) {
					html.Append(HttpUtil.Escape(text.Substring(0, off)));
					// For off 3, len 2 and the first image in GetImages, the three characters
					// before are escaped and an img for smiley_1.gif follows, with the two code
					// characters as alt. The search then continues on the rest.
					html.Append("<img src=\"/res/images/smiley_" + (Smiley.Instance.GetImages().IndexOf(image) + 1) + ".gif\" alt=\"" + HttpUtil.Escape(text.Substring(off, len)) + "\">");
					text = text.Substring(off + len);
				}
				html.Append(HttpUtil.Escape(text));
				return html.ToString();
			}
		}
	}
}

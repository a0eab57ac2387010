/*
 * Handles /newsgroup_manager in one pass. A subscribe or unsubscribe parameter changes
 * NewsgroupList.Subscribed and redirects back with the same search. Otherwise the page searches
 * the service for q and prints two GroupList elements, one of found names and one of subscribed
 * names. GroupList decides per name at print time which action to offer.
 */
using System;
using System.Collections.Generic;
using NntpApp.nntp;
using NntpApp.nntp.zalrador;
using NntpApp.util;

namespace NntpApp.web
{
	/// <summary>
	/// /newsgroup_manager: searches the service's newsgroups by name (q) and subscribes or
	/// unsubscribes them; lists the subscribed ones.
	/// </summary>
	public class ViewNewsgroupManager : WebPage
	{
		public ViewNewsgroupManager() {
			SelectedTab = SelectedTabEnum.Newsgroups;
		}

		public override void Print(WebContext ctx) {
			Template tpl = ctx.GetTemplate("newsgroup_manager");
			Title = ctx.GetResource("Web Newsgroup Manager", "title");
			InitContentBox(ctx);

			string q = ctx.GetParam("q") ?? "";
			NewsgroupList subscribed = NewsgroupList.Subscribed;
			if (ctx.IsParam("subscribe")) {
				Newsgroup group = new Newsgroup(ctx.GetParam("subscribe"));
				// Subscribing to a group that is already in the list changes nothing.
				if (!subscribed.Contains(group))
					subscribed.Add(group);
				// Redirecting keeps q, so the search results reappear, and the new URL carries no
				// action, so reloading does not repeat it.
				throw new WebRedirect("/newsgroup_manager?q=" + Uri.EscapeDataString(q));
			}
			if (ctx.IsParam("unsubscribe")) {
				Newsgroup group = subscribed.Find(ctx.GetParam("unsubscribe"));
				if (group != null)
					subscribed.Remove(group);
				throw new WebRedirect("/newsgroup_manager?q=" + Uri.EscapeDataString(q));
			}

			List<string> found = new List<string>();
			if (StringUtil.IsNotEmpty(q)) {
				using (RpcClient rpc = new RpcClient(RpcClient.ServerType.SearchAnonymous)) {
					foreach (ZalraDorGroup group in rpc.SearchNewsgroups(q))
						found.Add(group.Name);
				}
			}
			List<string> names = new List<string>();
			// The names are copied under the list's lock, so the rendering below works on a copy.
			lock (subscribed) {
				foreach (Newsgroup group in subscribed.Groups)
					names.Add(group.Name);
			}

			Toolbar.Add("toolbar-newsgroups", ctx.GetResource("Toolbar", "bNewsgroups"), "/newsgroups");
			Add(tpl.Get("Main"));
			ctx.Set("q", q);
			ctx.Set("found", new GroupList(found, q));
			ctx.Set("subscribed", new GroupList(names, q));
			base.Print(ctx);
		}

		private class GroupList : WebElement
		{
			private List<string> names;
			private string q;

			public GroupList(List<string> names, string q) {
				this.names = names;
				this.q = q;
			}

			public override void Print(WebContext ctx) {
				Template tpl = ctx.GetTemplate("newsgroup_manager");
				foreach (string name in names) {
					// Checked per row against the current list, so a found group that is already
					// subscribed gets an unsubscribe link.
					bool isSubscribed = NewsgroupList.Subscribed.Find(name) != null;
					ctx.Set("q", q);
					ctx.Set("name", name);
					ctx.Set("action", isSubscribed ? "unsubscribe" : "subscribe");
					ctx.Set("actionLabel", ctx.GetResource("Web Newsgroup Manager", isSubscribed ? "unsubscribe" : "subscribe"));
					tpl.Include(ctx, "Item");
				}
			}
		}
	}
}

/*
 * Renders /newsgroups as a page with two toolbar links and one GroupList element. At print time
 * GroupList reads NewsgroupList.Subscribed and writes a Category section followed by its Group
 * sections for each category, then one section for the groups in no category.
 */
using System;
using System.Collections.Generic;
using NntpApp.nntp;

namespace NntpApp.web
{
	/// <summary>
	/// /newsgroups: the subscribed newsgroups under their categories, then those in none.
	/// </summary>
	public class ViewNewsgroups : WebPage
	{
		public ViewNewsgroups() {
			SelectedTab = SelectedTabEnum.Newsgroups;
		}

		public override void Print(WebContext ctx) {
			Template tpl = ctx.GetTemplate("newsgroups");
			Title = ctx.GetResource("Web Newsgroups", "title");
			InitContentBox(ctx);
			Toolbar.Add("toolbar-wizard", ctx.GetResource("Toolbar", "bNewsgroupWizard"), "/newsgroup_wizard");
			Toolbar.Add("toolbar-manager", ctx.GetResource("Toolbar", "bNewsgroupManager"), "/newsgroup_manager");
			Add(tpl.Get("Main"));
			ctx.Set("list", new GroupList());
			base.Print(ctx);
		}

		private class GroupList : WebElement
		{
			public override void Print(WebContext ctx) {
				Template tpl = ctx.GetTemplate("newsgroups");
				NewsgroupList list = NewsgroupList.Subscribed;
				List<string> others = new List<string>();
				List<KeyValuePair<string, List<string>>> categories = new List<KeyValuePair<string, List<string>>>();
				// Both the names and each category's GroupNames are copied under the lock, so
				// printing does not touch the shared list.
				lock (list) {
					foreach (Newsgroup group in list.Groups)
						others.Add(group.Name);
					foreach (NewsgroupList.Category cat in list.Categories) {
						categories.Add(new KeyValuePair<string, List<string>>(cat.Name, new List<string>(cat.GroupNames)));
						// Names found in any category drop out of others; for example, groups a, b
						// and c with a category holding b leave a and c.
						others.RemoveAll(cat.GroupNames.Contains);
					}
				}
				if (others.Count == 0 && categories.Count == 0) {
					tpl.Include(ctx, "Empty");
					return;
				}
				// The rest come last, under the localized other heading, and only when there are
				// any.
				if (others.Count > 0)
					categories.Add(new KeyValuePair<string, List<string>>(ctx.GetResource("Web Newsgroups", "other"), others));
				foreach (KeyValuePair<string, List<string>> cat in categories) {
					ctx.Set("category", cat.Key);
					tpl.Include(ctx, "Category");
					foreach (string name in cat.Value) {
						ctx.Set("name", name);
						ctx.Set("link", "/newsgroup/" + Uri.EscapeDataString(name));
						tpl.Include(ctx, "Group");
					}
				}
			}
		}
	}
}

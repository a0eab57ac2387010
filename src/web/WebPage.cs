using System;
using System.Collections.Generic;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.web
{
	/// <summary>
	/// A whole page (template "page"): the title, the tab bar with SelectedTab marked, and the
	/// added elements; with InitContentBox they sit in a box under the title and the toolbar.
	/// </summary>
	public class WebPage : WebElement
	{
		public string Title;
		public SelectedTabEnum SelectedTab = SelectedTabEnum.None;
		public WebToolbar Toolbar = new WebToolbar();

		private bool contentBox;
		private List<WebElement> elements = new List<WebElement>();

		public void InitContentBox(WebContext ctx) {
			contentBox = true;
		}

		public void Add(WebElement e) {
			elements.Add(e);
		}

		public override void Print(WebContext ctx) {
			Template tpl = ctx.GetTemplate("page");
			ctx.Set("title", Title);
			ctx.Set("tabs", new TabBar(SelectedTab));
			tpl.Include(ctx, "Begin");
			if (contentBox) {
				ctx.Set("toolbar", Toolbar);
				tpl.Include(ctx, "BoxBegin");
			}
			foreach (WebElement e in elements)
				e.Print(ctx);
			if (contentBox)
				tpl.Include(ctx, "BoxEnd");
			tpl.Include(ctx, "End");
		}

		/// <summary>
		/// A link per tab; Pause switches the download pause and comes back to this page.
		/// </summary>
		private class TabBar : WebElement
		{
			private SelectedTabEnum selected;

			public TabBar(SelectedTabEnum selected) {
				this.selected = selected;
			}

			public override void Print(WebContext ctx) {
				foreach (SelectedTabEnum tab in Enum.GetValues(typeof(SelectedTabEnum))) {
					if (tab == SelectedTabEnum.None)
						continue;
					string label = ctx.GetResource("Web Tabs", tab.ToString());
					string href = "/" + tab.ToString().ToLower();
					if (tab == SelectedTabEnum.Pause) {
						label = ctx.GetResource("Web Tabs", AppEvents.IsPaused ? "Resume" : "Pause");
						href = "/cmd/" + (AppEvents.IsPaused ? "pause_off" : "pause_on") + "?r=" + Uri.EscapeDataString(ctx.Request.Path);
					}
					ctx.Write("<a href=\"" + HttpUtil.Escape(href) + "\"" + (tab == selected ? " class=\"selected\"" : "") + ">" + HttpUtil.Escape(label) + "</a>\n");
				}
			}
		}
	}
}

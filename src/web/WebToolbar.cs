using System.Collections.Generic;
using NntpApp.util;

namespace NntpApp.web
{
	/// <summary>
	/// A row of links above a page's content.
	/// </summary>
	public class WebToolbar : WebElement
	{
		private List<string> links = new List<string>();

		/// <param name="cssId">the link's HTML id, e.g. "toolbar-download"</param>
		public void Add(string cssId, string label, string href) {
			links.Add("<a id=\"" + HttpUtil.Escape(cssId) + "\" href=\"" + HttpUtil.Escape(href) + "\">" + HttpUtil.Escape(label) + "</a>");
		}

		/// <summary>
		/// A link that sends the page's form f with cmd set to cmd.
		/// </summary>
		public void AddCmd(string cssId, string label, string cmd) {
			Add(cssId, label, "javascript:runCmd('" + cmd + "')");
		}

		public override void Print(WebContext ctx) {
			foreach (string link in links)
				ctx.Write(link + "\n");
		}
	}
}

/*
 * Runs /search. A non-empty q goes to the anonymous search service, and ResultList prints one Item
 * per returned filegroup with its link, title, newsgroup link, size and date. An empty q shows the
 * page with no results.
 */
using System.Collections.Generic;
using NntpApp.nntp;
using NntpApp.nntp.zalrador;
using NntpApp.util;

namespace NntpApp.web
{
	/// <summary>
	/// /search: searches the service's threads for q; each result links to its filegroup page.
	/// </summary>
	public class ViewSearch : WebPage
	{
		public ViewSearch() {
			SelectedTab = SelectedTabEnum.Search;
		}

		public override void Print(WebContext ctx) {
			Template tpl = ctx.GetTemplate("search");
			Title = ctx.GetResource("Web Search", "title");
			InitContentBox(ctx);

			string q = ctx.GetParam("q") ?? "";
			List<Filegroup> results = new List<Filegroup>();
			if (StringUtil.IsNotEmpty(q)) {
				bool more;
				using (RpcClient rpc = new RpcClient(RpcClient.ServerType.SearchAnonymous))
					results = rpc.SearchFilegroups(q, "", false, out more);
			}

			Add(tpl.Get("Main"));
			ctx.Set("q", q);
			ctx.Set("results", new ResultList(results));
			base.Print(ctx);
		}

		private class ResultList : WebElement
		{
			private List<Filegroup> results;

			public ResultList(List<Filegroup> results) {
				this.results = results;
			}

			public override void Print(WebContext ctx) {
				Template tpl = ctx.GetTemplate("search");
				foreach (Filegroup thread in results) {
					ctx.Set("link", "/filegroup/" + thread.FilegroupID);
					ctx.Set("threadTitle", thread.Title);
					// FormatNewsgroup already returns escaped HTML, so it is wrapped in WebHtml to
					// be written as it is instead of being escaped a second time.
					ctx.Set("newsgroup", new WebHtml(WebNntpUtil.FormatNewsgroup(thread.Newsgroup)));
					ctx.Set("size", WebNntpUtil.FormatSize(thread.Size));
					ctx.Set("date", WebNntpUtil.FormatDate(thread.LastDate));
					tpl.Include(ctx, "Item");
				}
			}
		}
	}
}

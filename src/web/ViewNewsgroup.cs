/*
 * Renders one newsgroup's thread list. The constructor turns the URL segment into the group name,
 * and Print asks the anonymous search service for the group's threads. It then writes the
 * template's Begin section, one Item per thread and End.
 */
using System;
using NntpApp.nntp;
using NntpApp.nntp.zalrador;

namespace NntpApp.web
{
	/// <summary>
	/// The content of /newsgroup/&lt;name&gt;: the group's newest threads from the service, each
	/// linking to its filegroup page.
	/// </summary>
	public class ViewNewsgroup : WebElement
	{
		private string name;

		public ViewNewsgroup(string name) {
			// Links to this page escape the name with Uri.EscapeDataString (see ViewNewsgroups),
			// so it is unescaped once here for the service call and the display.
			this.name = Uri.UnescapeDataString(name);
		}

		public override void Print(WebContext ctx) {
			Template tpl = ctx.GetTemplate("newsgroup");
			RpcClient.GroupThreadsResult result;
			using (RpcClient rpc = new RpcClient(RpcClient.ServerType.SearchAnonymous))
				result = rpc.GetGroupThreads(name, "", 0, 100, true);

			ctx.Set("name", name);
			ctx.Set("count", (long)result.NumThreads);
			// Each section reads the variables set so far, so the per-thread values are
			// overwritten before every Item.
			tpl.Include(ctx, "Begin");
			foreach (Filegroup thread in result.Threads) {
				ctx.Set("link", "/filegroup/" + thread.FilegroupID);
				ctx.Set("threadTitle", thread.Title);
				ctx.Set("files", (long)thread.CountFiles);
				ctx.Set("size", WebNntpUtil.FormatSize(thread.Size));
				ctx.Set("date", WebNntpUtil.FormatDate(thread.LastDate));
				tpl.Include(ctx, "Item");
			}
			tpl.Include(ctx, "End");
		}
	}
}

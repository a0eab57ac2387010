using NntpApp.nntp;
using NntpApp.nntp.autodl;
using NntpApp.nntp.zalrador;
using NntpApp.util;

namespace NntpApp.web
{
	/// <summary>
	/// /wizard: downloads a whole thread, given as a zalrador link or a thread ID, through
	/// AutoDownloadManager, and lists the threads started with their state.
	/// </summary>
	public class ViewWizard : WebPage
	{
		public ViewWizard() {
			SelectedTab = SelectedTabEnum.Wizard;
		}

		public override void Print(WebContext ctx) {
			Template tpl = ctx.GetTemplate("wizard");
			Title = ctx.GetResource("Web Wizard", "title");
			InitContentBox(ctx);

			string error = null;
			string link = ctx.GetParam("link");
			if (StringUtil.IsNotEmpty(link)) {
				long id = GetThreadID(link.Trim());
				Filegroup thread = null;
				if (id > 0) {
					using (RpcClient rpc = new RpcClient(RpcClient.ServerType.SearchAnonymous))
						rpc.GetThreadFiles(id, out thread);
				}
				if (thread == null) {
					error = ctx.GetResource("Web Wizard", "not_found");
				} else {
					AutoDownloadManager.Instance.AddThread(thread, FailedStartAction.Info);
					throw new WebRedirect("/wizard");
				}
			}

			Add(tpl.Get("Main"));
			ctx.Set("error", error);
			ctx.Set("entries", new EntryList());
			base.Print(ctx);
		}

		/// <summary>
		/// The thread ID of a zalrador thread link or a number; 0 for anything else.
		/// </summary>
		private static long GetThreadID(string text) {
			long id;
			if (long.TryParse(text, out id))
				return id;
			ZalradorLink link = ZalradorLink.ParseLink(text);
			if (link != null && link.IsThreadLink && link.IDs.Length == 1)
				return link.ID;
			return 0;
		}

		private class EntryList : WebElement
		{
			public override void Print(WebContext ctx) {
				Template tpl = ctx.GetTemplate("wizard");
				foreach (AutoDownloadManager.Entry entry in AutoDownloadManager.Instance.GetEntries()) {
					ctx.Set("link", "/filegroup/" + entry.Thread.FilegroupID);
					ctx.Set("threadTitle", entry.Thread.Title);
					ctx.Set("state", ctx.GetResource("Web Wizard", "state_" + entry.State));
					tpl.Include(ctx, "Item");
				}
			}
		}
	}
}

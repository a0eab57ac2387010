/*
 * Renders /transferlist. The toolbar shows only the actions that apply now: resume or pause,
 * depending on AppEvents.IsPaused, and flatrate on or off, depending on the config. The table
 * lists the tasks TaskQueue returns.
 */
using NntpApp.nntp;
using NntpApp.task;

namespace NntpApp.web
{
	/// <summary>
	/// /transferlist: the transfer queue, with links to pause or resume the downloads and to
	/// switch flatrate on or off.
	/// </summary>
	public class ViewTransferList : WebPage
	{
		public ViewTransferList() {
			SelectedTab = SelectedTabEnum.Transferlist;
		}

		public override void Print(WebContext ctx) {
			Template tpl = ctx.GetTemplate("transferlist");
			Title = ctx.GetResource("Transferlist Tab", "title");
			InitContentBox(ctx);
			// Each toolbar link goes to a /cmd/ path with r=/transferlist, naming this page as the
			// one to return to.
			if (AppEvents.IsPaused)
				Toolbar.Add("toolbar-resume", ctx.GetResource("Web Tabs", "Resume"), "/cmd/pause_off?r=/transferlist");
			else
				Toolbar.Add("toolbar-pause", ctx.GetResource("Web Tabs", "Pause"), "/cmd/pause_on?r=/transferlist");
			if (AppConfig.Instance.GetFlatrateActivated())
				Toolbar.Add("toolbar-flatrate", ctx.GetResource("Transferlist Tab", "flatrate_off"), "/cmd/flatrate_off?r=/transferlist");
			else
				Toolbar.Add("toolbar-flatrate", ctx.GetResource("Transferlist Tab", "flatrate_on"), "/cmd/flatrate_on?r=/transferlist");
			Add(tpl.Get("Main"));
			ctx.Set("tasks", new WebTableTasks(TaskQueue.Instance.GetTasks()));
			base.Print(ctx);
		}
	}
}

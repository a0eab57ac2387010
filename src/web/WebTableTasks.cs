/*
 * Renders tasks as an HTML table: Print registers columns, each with a delegate turning one task
 * into cell content, then the base class prints them. Headers and status texts come from the
 * "Transferlist Tab" resources.
 */
using System;
using System.Collections.Generic;
using NntpApp.task;

namespace NntpApp.web
{
	class WebTableTasks : WebTable<Task>
	{
		public WebTableTasks(List<Task> tasks) : base(tasks)
		{
		}

		public override void Print(WebContext ctx)
		{
			// The queue column's label uses the same task ID in its for attribute.
			AddColumnCheckbox("",
				delegate(Task task) {
					return task.ID.ToString();
				});

			AddColumnImage("", "20px",
				delegate(Task task) {
					// Canceled is checked first, so a task both canceled and paused shows the
					// delete icon.
					if (task.Canceled)
						return "delete2.gif";
					if (task.Paused)
						return "pause_small.gif";
					return task.GetWebIcon();
				});

			AddColumn(GetRes(ctx, "col_queue"),
				delegate(Task task) {
					return "<label for=\"" + task.ID + "\">" + util.HttpUtil.Escape(task.QueueText) + "</label>";
				});
	
			AddColumn(GetRes(ctx, "col_status"),
				delegate(Task task) {
					// A global pause shows every task as paused, whatever its own state.
					if (task.Paused || nntp.AppEvents.IsPaused)
						return GetRes(ctx, "status_paused");

					// Negative progress shows no percentage: an unset start date means waiting,
					// otherwise active.
					if (task.Progress < 0)
						return (task.DateStarted == DateTime.MinValue) ?
							GetRes(ctx, "status_wait") :
							GetRes(ctx, "status_active");
					
					return task.Progress + "%";
				});
	
			AddColumn(GetRes(ctx, "col_size"),
				delegate(Task task) {
					var size = task.Size;
					// Zero or negative sizes leave the cell empty.
					if (size <= 0)
						return "";
					return WebNntpUtil.FormatSize(size);
				});
	
			AddColumn(GetRes(ctx, "col_date"),
				delegate(Task task) {
					var date = task.Date;
					if (date == DateTime.MinValue)
						return "";
					return WebNntpUtil.FormatDate(date);
				});

			AddColumn(GetRes(ctx, "col_newsgroup"),
				delegate(Task task) {
					return WebNntpUtil.FormatNewsgroup(task.Newsgroup);
				});

			base.Print(ctx);
		}

		static string GetRes(WebContext ctx, string name)
		{
			return ctx.GetResource("Transferlist Tab", name);
		}
	}
}

/*
 * Routes each HTTP request to a page view by its path, after checking the login and running any
 * action named in the "cmd" parameter. Run builds a WebContext and asks WebSession.CheckLogin for
 * the login state. ProcessCommand runs only for logged-on users. Run then picks a view by exact or
 * prefix match on the path. A redirect is signalled by throwing WebRedirect, which Run turns into
 * a 302 response after discarding buffered output; any other exception renders an error page
 * instead. Paths under /cmd/ toggle download pausing or flatrate mode, then redirect to a checked
 * "r" parameter.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using obnetro.httpd;

using NntpApp.util;
using NntpApp.nntp;
using NntpApp.task;

namespace NntpApp.web
{
public class ZalraDorServlet : HttpServlet
{
	public override void Run(HttpRequest req, HttpResponse res)
	{
		WebContext ctx = ZalraDorServlet.GetContext(req, res);

		try
		{
			bool logged_on = WebSession.CheckLogin(req, res);
			if(logged_on)
			{
				ProcessCommand(ctx);
			}

			res.Header["Content-Type"] = "text/html; charset=UTF-8";

			// The login page is served whether or not the user is logged on; every later path
			// without a login redirects there with the original path escaped into "r".
			if(req.Path == "/login")
			{
				(new ViewLogin()).Print(ctx);
			}
			else if (!logged_on)
			{
				throw new WebRedirect("/login?r=" + HttpUtil.Escape(req.Path));
			}
			else if(req.Path == "/search")
			{
				(new ViewSearch()).Print(ctx);
			}
			else if(req.Path == "/wizard")
			{
				(new ViewWizard()).Print(ctx);
			}
			else if(req.Path.StartsWith("/filegroup/"))
			{
				(new ViewFilegroup()).Print(ctx);
			}
			else if(req.Path.StartsWith("/newsgroup/"))
			{
				// For example, "/newsgroup/alt.test" yields the group name "alt.test", which is
				// also used as the page title.
				string group_name = req.Path.Substring("/newsgroup/".Length);
				WebPage page = new WebPage();
				page.Title = group_name;
				page.Add(new ViewNewsgroup(group_name));
				page.Print(ctx);
			}
			else if(req.Path.StartsWith("/newsgroup_manager"))
			{
				(new ViewNewsgroupManager()).Print(ctx);
			}
			else if(req.Path == "/newsgroup_wizard")
			{
				(new ViewNewsgroupWizard()).Print(ctx);
			}
			else if(req.Path == "/settings")
			{
				(new ViewSettings()).Print(ctx);
			}
			else if(req.Path == "/files")
			{
				(new ViewFiles()).Print(ctx);
			}
			else if(req.Path == "/transferlist")
			{
				(new ViewTransferList()).Print(ctx);
			}
			else if(req.Path.StartsWith("/newsgroups"))
			{
				(new ViewNewsgroups()).Print(ctx);
			}
			else if(req.Path == "/chat")
			{
				(new ViewChat()).Print(ctx);
			}
			else if(req.Path.StartsWith("/cmd/"))
			{
				RunCommand(ctx);
			}
			else if(req.Path == "/")
			{
				throw new WebRedirect("/newsgroups");
			}
		}
		catch(WebRedirect ex)
		{
			// Discards anything a view already wrote before throwing, so the 302 carries no
			// partial page.
			ctx.ClearOutput();
			ctx.Response.SetStatus(302, "Found");
			ctx.Response.Header["Location"] = ex.TargetPath;
		}
		catch(Exception ex)
		{
			ShowError(ctx, ex);
		}

		// Reached after normal rendering and after either caught exception.
		ctx.Flush();
	}

	private void ShowError(WebContext ctx, Exception error)
	{
		ctx.ClearOutput();

		WebPage page = new WebPage();
		page.InitContentBox(ctx);

		page.Title = ctx.GetResource("", "error");
		page.Add(ctx.GetTemplate("error").Get("Main"));
		ctx.Set("error", error.Message);
		ctx.Set("full", error.ToString());
		page.Print(ctx);
	}

	//------------------------------------------------------------------------

	public static WebContext GetContext(HttpRequest req, HttpResponse res)
	{
		// Keeps a Content-Type that is already set, but always overwrites Cache-Control.
		if(res.Header.Get("Content-Type") == null)
		{
			res.Header["Content-Type"] = "text/html; charset=UTF-8";
		}
		res.Header["Cache-Control"] = "private";

		WebContext ctx = new WebContext();
		ctx.Request = req;
		ctx.Response = res;
		return ctx;
	}

	//------------------------------------------------------------------------

	private void RunCommand(WebContext ctx)
	{
		string cmd = ctx.Request.Path.Substring("/cmd/".Length);

		string redirect = ctx.Request.Params.Get("r");
		// Only a path starting with a single slash is kept; null, "//host", "/\host" or a full URL
		// fall back to "/".
		if(redirect == null || !redirect.StartsWith("/")
			|| redirect.StartsWith("//") || redirect.StartsWith("/\\"))
		{
			redirect = "/";
		}

		if(cmd == "pause_on")
		{
			AppEvents.SetPauseDownloads(true);
		}
		else if(cmd == "pause_off")
		{
			AppEvents.SetPauseDownloads(false);
		}
		else if(cmd == "flatrate_on")
		{
			AppCommands.SetFlatrateActivated(true, false);
		}
		else if(cmd == "flatrate_off")
		{
			AppCommands.SetFlatrateActivated(false, false);
		}

		// Unknown command names change nothing but still redirect.
		ctx.Response.SetStatus(302, "Found");
		ctx.Response.Header["Location"] = redirect;
	}

	//------------------------------------------------------------------------

	private static void ProcessCommand(WebContext ctx)
	{
		string cmd = ctx.GetParam("cmd");
		// A missing or empty cmd leaves the request untouched.
		if(StringUtil.IsEmpty(cmd)) return;

		if(cmd == "article.download")
		{
			List<string> idlist = new List<string>(ctx.GetParamList("ID"));

			List<Article> list = WebNntpUtil.FindArticlesByID(idlist);
			if(list.Count > 0)
			{
				// Runs the download task on the request thread for all articles matched from the
				// ID parameters, then waits 300 ms before the view renders.
				TaskDownload t = new TaskDownload(null, null, null, list, false);
				t.Run();
				Thread.Sleep(300);
			}

			return;
		}

	}

}

}

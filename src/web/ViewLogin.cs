namespace NntpApp.web
{
	/// <summary>
	/// /login: the password form; the right password starts a session and goes on to the page
	/// given by r.
	/// </summary>
	public class ViewLogin : WebPage
	{
		public override void Print(WebContext ctx) {
			Template tpl = ctx.GetTemplate("login");
			Title = ctx.GetResource("Web Login", "title");
			InitContentBox(ctx);

			// Only a path on this server, as for the /cmd/ redirects.
			string r = ctx.GetParam("r");
			if (r == null || !r.StartsWith("/") || r.StartsWith("//") || r.StartsWith("/\\"))
				r = "/";

			string error = null;
			if (ctx.IsParam("password")) {
				if (WebSession.Login(ctx.Response, ctx.GetParam("password")))
					throw new WebRedirect(r);
				error = ctx.GetResource("Web Login", "wrong_password");
			}

			Add(tpl.Get("Main"));
			ctx.Set("r", r);
			ctx.Set("error", error);
			base.Print(ctx);
		}
	}
}

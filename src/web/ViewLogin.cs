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
			string redirect = ctx.GetParam("r");
			if (redirect == null || !redirect.StartsWith("/") || redirect.StartsWith("//") || redirect.StartsWith("/\\"))
				redirect = "/";

			string error = null;
			if (ctx.IsParam("password")) {
				if (WebSession.Login(ctx.Response, ctx.GetParam("password")))
					throw new WebRedirect(redirect);
				error = ctx.GetResource("Web Login", "wrong_password");
			}

			Add(tpl.Get("Main"));
			ctx.Set("r", redirect);
			ctx.Set("error", error);
			base.Print(ctx);
		}
	}
}

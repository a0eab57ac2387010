using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.web
{
	/// <summary>
	/// /settings: the download folder, the erotic filter, the news server connections, the speed
	/// limit and the web interface's password and port, saved to config.txt.
	/// </summary>
	public class ViewSettings : WebPage
	{
		public ViewSettings() {
			SelectedTab = SelectedTabEnum.Settings;
		}

		public override void Print(WebContext ctx) {
			Template tpl = ctx.GetTemplate("settings");
			Title = ctx.GetResource("Web Settings", "title");
			InitContentBox(ctx);

			AppConfig cfg = AppConfig.Instance;
			if (ctx.IsParam("save")) {
				string folder = cfg.GetDownloadFolder();
				string port = cfg.GetString("Webserver.Port", "");
				cfg.SetString("Download.Folder", NullIfEmpty(ctx.GetParam("folder")));
				cfg.SetBool("Filter.Erotic", ctx.IsParam("erotic"));
				cfg.SetString("Nntp.Connections", StringUtil.ToInt(ctx.GetParam("connections"), cfg.GetNntpConnections()).ToString());
				cfg.SetBool("SpeedLimit.Enabled", ctx.IsParam("speedlimit"));
				if (StringUtil.IsNotEmpty(ctx.GetParam("password")))
					cfg.SetString("Webserver.Password", ctx.GetParam("password"));
				cfg.SetString("Webserver.Port", NullIfEmpty(ctx.GetParam("port")));
				cfg.Save();
				if (folder != cfg.GetDownloadFolder()) {
					DownloadHistory.Instance.ClearAllFiles();
					AppEvents.FireDownloadFolderChanged();
				}
				if (port != cfg.GetString("Webserver.Port", "")) {
					AppEvents.FireWebserverSettingsChanged();
					// The page moves with the server: same host name, new port.
					string host = (ctx.Request.Header["Host"] ?? "127.0.0.1").Split(':')[0];
					throw new WebRedirect("http://" + host + ":" + WebServer.GetPort() + "/settings");
				}
				throw new WebRedirect("/settings");
			}

			Add(tpl.Get("Main"));
			ctx.Set("folder", cfg.GetDownloadFolder());
			ctx.Set("erotic", cfg.GetFilterErotic() ? "checked" : "");
			ctx.Set("connections", (long)cfg.GetNntpConnections());
			ctx.Set("speedlimit", cfg.GetBool("SpeedLimit.Enabled", false) ? "checked" : "");
			ctx.Set("port", cfg.GetString("Webserver.Port", ""));
			base.Print(ctx);
		}

		/// <summary>
		/// An empty field removes the setting, so its default applies.
		/// </summary>
		private static string NullIfEmpty(string value) {
			return StringUtil.IsEmpty(value) ? null : value;
		}
	}
}

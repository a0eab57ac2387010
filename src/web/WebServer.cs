using System.Net;
using obnetro.httpd;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.web
{
	/// <summary>
	/// Runs the web interface on 127.0.0.1, port Webserver.Port, while Webserver.Enabled is true;
	/// starts it again with the new settings when AppEvents.WebserverSettingsChanged is raised.
	/// </summary>
	public static class WebServer
	{
		private static HttpServer server;
		private static object sync = new object();

		public static void Start() {
			AppEvents.WebserverSettingsChanged += Restart;
			Restart();
		}

		/// <summary>
		/// Webserver.Port, 8080 when not set.
		/// </summary>
		public static int GetPort() {
			return StringUtil.ToInt(AppConfig.Instance.GetString("Webserver.Port", null), 8080);
		}

		private static void Restart() {
			lock (sync) {
				if (server != null)
					server.Cancel();
				server = null;
				if (!AppConfig.Instance.GetBool("Webserver.Enabled", false))
					return;
				HttpServer s = new HttpServer();
				// The first matching prefix wins, so the catch-all comes last.
				s.AddServlet(LinkServlet.Prefix, new LinkServlet());
				s.AddServlet(ThumbnailServlet.Prefix, ThumbnailServlet.Instance);
				s.AddServlet(ResourceServlet.Prefix, new ResourceServlet());
				s.AddServlet("/", new ZalraDorServlet());
				try {
					s.Bind(IPAddress.Loopback, GetPort());
				} catch (System.Exception e) {
					AppLog.Log(e);
					return;
				}
				ThreadUtil.StartThread("Web Server", s.Run);
				server = s;
			}
		}
	}
}

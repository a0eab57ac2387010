/*
 * Maps a request path under /res/ to an embedded resource and streams it back. The content type is
 * chosen by file extension, and the answer is 404 when no resource matches.
 */
using System.IO;
using obnetro.httpd;

namespace NntpApp.web
{
	/// <summary>
	/// Serves the files of resources/web/res/ (script, style sheet, images) at /res/..., also
	/// before sign-in.
	/// </summary>
	public class ResourceServlet : HttpServlet
	{
		public const string Prefix = "/res/";

		public override void Run(HttpRequest req, HttpResponse res) {
			string name = req.Path.Substring(Prefix.Length);
			// Slashes become dots to match resource names, so /res/images/smiley_1.gif looks up
			// "res.images.smiley_1.gif".
			Stream stream = Template.OpenResource("res." + name.Replace('/', '.'));
			if (stream == null) {
				res.SetStatus(404, "Not found");
				return;
			}
			using (stream) {
				res.Header["Content-Type"] = GetContentType(name);
				res.Header["Content-Length"] = stream.Length.ToString();
				stream.CopyTo(res.Stream);
			}
		}

		private static string GetContentType(string name) {
			switch (Path.GetExtension(name).ToLower()) {
				case ".js": return "application/javascript";
				case ".css": return "text/css";
				case ".gif": return "image/gif";
				// Any other extension, or none, is sent as a generic byte stream.
				default: return "application/octet-stream";
			}
		}
	}
}

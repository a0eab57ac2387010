/*
 * Keeps the thumbnails that pages register in a map keyed by file ID and serves each one's bytes
 * as a JPEG at the path GetLink builds. The same lock guards registration and lookup.
 */
using System.Collections.Generic;
using obnetro.httpd;
using NntpApp.nntp.thumbnail;
using NntpApp.util;

namespace NntpApp.web
{
	/// <summary>
	/// Serves the images of the thumbnails a page has shown, at /thumb/&lt;file ID&gt;.
	/// </summary>
	public class ThumbnailServlet : HttpServlet
	{
		public const string Prefix = "/thumb/";

		public static ThumbnailServlet Instance { get; } = new ThumbnailServlet();

		private Map<long, Thumbnail> thumbs = new Map<long, Thumbnail>();

		/// <summary>
		/// A thumbnail whose FileID is already present replaces the earlier one.
		/// </summary>
		public void AddThumbnails(List<Thumbnail> list) {
			lock (thumbs) {
				foreach (Thumbnail th in list)
					thumbs[th.FileID] = th;
			}
		}

		public static string GetLink(long fileID) {
			return Prefix + fileID;
		}

		public override void Run(HttpRequest req, HttpResponse res) {
			long fileID;
			Thumbnail th = null;
			// A path that is not a long, such as /thumb/abc, leaves th null and ends in 404, as
			// does a thumbnail with no content.
			if (long.TryParse(req.Path.Substring(Prefix.Length), out fileID)) {
				lock (thumbs)
					th = thumbs[fileID];
			}
			if (th == null || th.Content == null) {
				res.SetStatus(404, "Not found");
				return;
			}
			res.Header["Content-Type"] = "image/jpeg";
			res.Header["Content-Length"] = th.Content.Length.ToString();
			res.Stream.Write(th.Content, 0, th.Content.Length);
		}
	}
}

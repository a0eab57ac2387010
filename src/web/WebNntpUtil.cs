using System;
using System.Collections.Generic;
using System.IO;
using NntpApp.nntp;
using NntpApp.nntp.zalrador;
using NntpApp.util;

namespace NntpApp.web
{
	public static class WebNntpUtil
	{
		public static string FormatSize(long bytes) {
			return NntpUtil.FormatSize(bytes);
		}

		public static string FormatDate(DateTime d) {
			return d.ToLocalTime().ToString("yyyy-MM-dd HH:mm");
		}

		/// <summary>
		/// HTML: a link to the newsgroup's page, or nothing for null.
		/// </summary>
		public static string FormatNewsgroup(string newsgroup) {
			if (StringUtil.IsEmpty(newsgroup))
				return "";
			return "<a href=\"/newsgroup/" + HttpUtil.Escape(Uri.EscapeDataString(newsgroup)) + "\">" + HttpUtil.Escape(newsgroup) + "</a>";
		}

		/// <summary>
		/// The files with the given file IDs, from the service; IDs that are no numbers are left out.
		/// </summary>
		public static List<Article> FindArticlesByID(List<string> ids) {
			List<long> fileIDs = new List<long>();
			foreach (string id in ids) {
				long l;
				if (long.TryParse(id, out l))
					fileIDs.Add(l);
			}
			if (fileIDs.Count == 0)
				return new List<Article>();
			using (RpcClient rpc = new RpcClient(RpcClient.ServerType.SearchAnonymous))
				return rpc.GetArticles(fileIDs.ToArray());
		}

		/// <summary>
		/// The file's row in the file list of its filegroup page, whose checkbox has the file ID as
		/// its id.
		/// </summary>
		public static string LinkViewArticle(long fileID) {
			return "#" + fileID;
		}

		/// <summary>
		/// The name of the icon for the file's type, in resources/web/res/images/.
		/// </summary>
		public static string GetFileIcon(string filename) {
			switch (Path.GetExtension(filename).ToLower()) {
				case ".jpg": case ".jpeg": case ".gif": case ".png":
					return "file_image.gif";
				case ".rar": case ".zip": case ".7z": case ".par2":
					return "file_archive.gif";
				default:
					return "file.gif";
			}
		}
	}
}

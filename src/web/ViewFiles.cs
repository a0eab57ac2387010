/*
 * Builds the /files page from the paths DownloadHistory returns. Each path becomes a
 * VerifyFileInfo holding its file name and size, and WebTableVerifyFile renders the list as the
 * template variable files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NntpApp.forms;
using NntpApp.nntp.verify;

namespace NntpApp.web
{
	/// <summary>
	/// /files: the downloaded files DownloadHistory knows.
	/// </summary>
	public class ViewFiles : WebPage
	{
		public ViewFiles() {
			SelectedTab = SelectedTabEnum.Files;
		}

		public override void Print(WebContext ctx) {
			Template tpl = ctx.GetTemplate("files");
			Title = ctx.GetResource("Web Files", "title");
			InitContentBox(ctx);

			List<VerifyFileInfo> files = new List<VerifyFileInfo>();
			List<string> all = DownloadHistory.Instance.GetAllFiles(true, TimeSpan.FromSeconds(5));
			foreach (string path in all) {
				VerifyFileInfo info = new VerifyFileInfo();
				info.Filename = Path.GetFileName(path);
				// A path whose file no longer exists stays listed with size 0, because
				// FileInfo.Length would throw on a missing file.
				info.Size = File.Exists(path) ? new FileInfo(path).Length : 0;
				files.Add(info);
			}

			Add(tpl.Get("Main"));
			ctx.Set("files", new WebTableVerifyFile(files));
			base.Print(ctx);
		}
	}
}

/*
 * Builds the page for one thread whose ID comes from the path. Three anonymous RPC connections
 * fetch the file list, the NFO when the thread has one, and the thumbnails; the comments are
 * fetched last. All fetching happens before the page is filled, so a failure throws before
 * anything is added. The template's Main block receives these parts, and the Comment block prints
 * once per comment.
 */
using System.Collections.Generic;
using NntpApp.nntp;
using NntpApp.nntp.thumbnail;
using NntpApp.nntp.zalrador;
using NntpApp.util;

namespace NntpApp.web
{
	/// <summary>
	/// /filegroup/&lt;thread ID&gt;: the thread's files to tick and download, its NFO, its
	/// thumbnails and its comments.
	/// </summary>
	public class ViewFilegroup : WebPage
	{
		public override void Print(WebContext ctx) {
			Template tpl = ctx.GetTemplate("filegroup");
			// long.Parse throws when the rest of the path is not a number, so such a request fails
			// instead of showing an empty page.
			long id = long.Parse(ctx.Request.Path.Substring("/filegroup/".Length));

			Filegroup thread;
			List<Article> files;
			using (RpcClient rpc = new RpcClient(RpcClient.ServerType.SearchAnonymous))
				files = rpc.GetThreadFiles(id, out thread);
			if (thread == null)
				throw new System.Exception(ctx.GetResource("RPC Errors", "err_6"));

			byte[] nfo = null;
			if (thread.IsNfo) {
				using (RpcClient rpc = new RpcClient(RpcClient.ServerType.EditAnonymous))
					nfo = rpc.GetNfoFile(id);
			}

			Map<long, Thumbnail> thumbs = new Map<long, Thumbnail>();
			using (RpcClient rpc = new RpcClient(RpcClient.ServerType.ThumbnailAnonymous)) {
				// The map is keyed by FileID, so a file reported twice keeps one thumbnail; the
				// callback returns true to keep receiving.
				rpc.GetThumbnailsForThread(id, 0, 100, delegate(object param, Thumbnail th, int total) {
					thumbs[th.FileID] = th;
					return true;
				}, null);
			}

			Title = thread.Title;
			InitContentBox(ctx);
			Toolbar = new WebToolbarArticles(ctx);
			Add(tpl.Get("Main"));
			ctx.Set("files", new FileTable(files));
			ctx.Set("nfo", nfo == null ? null : new WebHtml(WebNfoFile.Convert(nfo)));
			ctx.Set("thumbnails", thumbs.Count == 0 ? null : new WebThumbnails(new List<Thumbnail>(thumbs.Values)));
			ctx.Set("comments", new CommentList(WebRpcUtil.GetCommentsForFilegroup(id)));
			base.Print(ctx);
		}

		private class FileTable : WebTable<Article>
		{
			public FileTable(List<Article> files) : base(files) {
			}

			public override void Print(WebContext ctx) {
				// The checkbox value is the file ID, so every article here must be a
				// ZalraDorArticle, or the cast throws.
				AddColumnCheckbox("", a => ((ZalraDorArticle)a).FileID.ToString());
				AddColumn(ctx.GetResource("Web Filegroup", "col_subject"), a => HttpUtil.Escape(a.Subject));
				AddColumn(ctx.GetResource("Web Filegroup", "col_size"), a => WebNntpUtil.FormatSize(a.Size));
				AddColumn(ctx.GetResource("Web Filegroup", "col_date"), a => WebNntpUtil.FormatDate(a.Date));
				base.Print(ctx);
			}
		}

		private class CommentList : WebElement
		{
			private List<Comment> comments;

			public CommentList(List<Comment> comments) {
				this.comments = comments;
			}

			public override void Print(WebContext ctx) {
				Template tpl = ctx.GetTemplate("filegroup");
				foreach (Comment c in comments) {
					ctx.Set("author", c.Author);
					ctx.Set("date", WebNntpUtil.FormatDate(c.Created));
					ctx.Set("rating", (long)c.Rating);
					ctx.Set("text", c.Text);
					tpl.Include(ctx, "Comment");
				}
			}
		}
	}
}

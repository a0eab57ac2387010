/*
 * Renders thumbnails through the "thumbnails" template. The constructor copies the list and sorts
 * it by file name. Print writes the Begin section, registers the thumbnails with ThumbnailServlet,
 * prints the Item element once per thumbnail with that thumbnail's context values set, then writes
 * End.
 */
using System;
using System.Collections.Generic;
using NntpApp.nntp.thumbnail;

namespace NntpApp.web
{
    class WebThumbnails : WebElement
    {
        List<Thumbnail> thumbs;

        public WebThumbnails(List<Thumbnail> thumbs)
        {
            // Copies the list so that sorting leaves the caller's list in its original order.
            this.thumbs = new List<Thumbnail>(thumbs);
            this.thumbs.Sort(new Thumbnail.SortFileName());
        }

        public override void Print(WebContext ctx)
        {
            Template tpl = ctx.GetTemplate("thumbnails");

            tpl.Include(ctx, "Begin");

            // Runs before the loop, so the thumbnails are registered before any of their links are
            // written.
            ThumbnailServlet.Instance.AddThumbnails(this.thumbs);
            // The Item element is fetched once and reused; each pass overwrites the same context
            // keys before printing it.
            WebElement el = tpl.Get("Item");
            foreach (Thumbnail thumb in this.thumbs)
            {
                ctx.Set("thumbID", thumb.FileID);
                ctx.Set("thumbLink", ThumbnailServlet.GetLink(thumb.FileID));
                ctx.Set("thumbLinkView", WebNntpUtil.LinkViewArticle(thumb.FileID));
                ctx.Set("thumbWidth", (long)thumb.ThumbWidth);
                ctx.Set("thumbHeight", (long)thumb.ThumbHeight);
                ctx.Set("thumbOrigWidth", (long)thumb.OrigWidth);
                ctx.Set("thumbOrigHeight", (long)thumb.OrigHeight);
                ctx.Set("thumbFilename", thumb.FileName);

                el.Print(ctx);
            }

            tpl.Include(ctx, "End");
        }
    }
}

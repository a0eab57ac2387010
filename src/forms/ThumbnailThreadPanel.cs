/*
 * Shows one thread's thumbnails a page at a time. LoadPage cancels any running loader, marks the
 * page link visited, clears the grid and starts a ThumbnailThreadLoader for the page. The loader
 * is given this panel and calls back SetupPages with the page count and AddThumbnails with the
 * images. The navigation buttons and page links call LoadPage again, and the first page loads on
 * the Load event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.thumbnail;
using NntpApp.util;

namespace NntpApp.forms {
	/// <summary>
	/// The tab showing a thread's thumbnails, a page at a time.
	/// </summary>
	public class ThumbnailThreadPanel : UserControl, IThumbnailPanel, BookmarkTab {
		private Panel panelTop = new Panel();
		private NavigationButton navigationButtons = new NavigationButton();
		private LinkListControl linkListPages = new LinkListControl();
		private ImageButtonBar imageButtonBar = new ImageButtonBar();
		private ThumbnailControl thumbnailControl = new ThumbnailControl();

		private string newsgroup;
		private long threadID;
		private string title;
		/// <summary>
		/// 1-based page number; SetupPages overwrites it with the page the loader reports.
		/// </summary>
		private int currentPage = 1;
		private ThumbnailLoader loader;

		public ThumbnailThreadPanel(string newsgroup, long threadID, string title) {
			this.newsgroup = newsgroup;
			this.threadID = threadID;
			this.title = title;

			panelTop.Dock = DockStyle.Top;
			panelTop.Height = 60;
			navigationButtons.Name = "navigationButtons";
			navigationButtons.SetBounds(8, 6, 160, 24);
			navigationButtons.PreviousClicked += delegate { LoadPage(currentPage - 1); };
			navigationButtons.NextClicked += delegate { LoadPage(currentPage + 1); };
			navigationButtons.AddHandler(this);
			navigationButtons.AddHandler(thumbnailControl);
			// Both stay disabled until SetupPages knows the page count.
			navigationButtons.SetPreviousEnabled(false);
			navigationButtons.SetNextEnabled(false);
			linkListPages.Name = "linkListPages";
			linkListPages.SetBounds(176, 6, 400, 24);
			linkListPages.Font = new Font(Font, FontStyle.Underline);
			linkListPages.FontText = Font;
			imageButtonBar.Name = "imageButtonBar";
			imageButtonBar.SetBounds(8, 34, 500, 24);
			imageButtonBar.SetArticleCommands(thumbnailControl.ArticleCommands);
			panelTop.Controls.AddRange(new Control[] { navigationButtons, linkListPages, imageButtonBar });

			thumbnailControl.Name = "thumbnailControl";
			thumbnailControl.Dock = DockStyle.Fill;
			thumbnailControl.AutoScroll = true;
			Controls.Add(thumbnailControl);
			Controls.Add(panelTop);
			WinUtil.InitColors(this);
			Load += delegate { LoadPage(1); };
		}

		private void LoadPage(int page) {
			// This only flags the old loader. When its Finished reports isCanceled, the handler
			// below leaves the busy state alone.
			if (loader != null)
				loader.Canceled = true;
			currentPage = page;
			VisitedLinks.Instance.SetVisited(GetLink(page));
			thumbnailControl.ClearThumbnails();
			WinUtil.SetBusy(this, true);
			loader = new ThumbnailThreadLoader(this, page, threadID);
			loader.Finished += delegate(ThumbnailLoader l, bool isCanceled) {
				// A canceled loader must not clear the busy state, which now belongs to the load
				// that replaced it.
				if (!isCanceled)
					WinUtil.SetBusy(this, false);
			};
		}

		private string GetLink(int page) {
			// Page -1 gives the link without a page number: thread 42 yields
			// ".thumbnail_thread:42:", and page 3 yields ".thumbnail_thread:42:3".
			return ".thumbnail_thread:" + threadID + ":" + (page != -1 ? page.ToString() : "");
		}

		public void SetupPages(int curPage, int numPages, int totalCount) {
			currentPage = curPage;
			linkListPages.SetupPages(curPage, numPages, 8, delegate(object page) { LoadPage((int)page); }, GetLink(-1));
			// Page 1 of 5 enables only Next; page 5 of 5 enables only Previous; a single page
			// enables neither.
			navigationButtons.SetPreviousEnabled(curPage > 1);
			navigationButtons.SetNextEnabled(curPage < numPages);
		}

		public void AddThumbnails(List<Thumbnail> thumbnails) {
			thumbnailControl.AddThumbnails(thumbnails);
		}

		public Control GetControl() {
			return this;
		}

		public Bookmark GetBookmark() {
			// A null title or newsgroup becomes an empty string in the bookmark.
			return new Bookmark() {
				Name = title ?? "",
				Link = ZalradorLink.NewThumbnailThreadLink(threadID, newsgroup ?? "", title ?? "").ToString(),
				TargetType = BookmarkType.FilegroupThumbnails
			};
		}

		protected override void Dispose(bool disposing) {
			// Closing the tab cancels the loader still running.
			if (disposing && loader != null)
				loader.Canceled = true;
			base.Dispose(disposing);
		}
	}
}

/*
 * Searches images by text. The user types a search or picks a bookmarked one, and DoQuery starts a
 * ThumbnailSearchLoader for the current page. The loader reports back through SetupPages, which
 * handles paging and the no-results state, and AddThumbnails, which adds the images. Page links,
 * the previous/next buttons and the bookmark combo all lead back into DoQuery, sharing currentPage
 * and lastSearchText. Each query cancels the previous loader, and the search controls stay
 * disabled until the newest loader finishes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using NntpApp.forms;
using NntpApp.util;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.thumbnail;
using NntpApp.controls;

namespace NntpApp.nntp.zalrador
{
	/// <summary>
	/// Summary description for ZalraDorImageSearchForm.
	/// </summary>
	public class ZalraDorImageSearchForm : SearchPanel, BookmarkTab, IThumbnailPanel
	{
        private static XResource resources = new XResource("Image Search");

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonGo;
		private NntpApp.forms.ThumbnailControl thumbnailControl;
        private NntpApp.controls.LinkListControl linkListPages;
		private System.Windows.Forms.Label labelPage;
        private ImageButtonBar imageButtonBar;
        private NntpApp.controls.NavigationButton navigationButtons;
		private System.Windows.Forms.ComboBox textBoxSearch;
        private ThumbnailLoader thumbnailLoader;
		/// <summary>
		/// Text of the last search that ran; a different text resets paging, and GetLink builds
		/// page links from this value.
		/// </summary>
		private string lastSearchText = null;
        private BookmarkList.BookmarksChangedHandler myBookmarksChangedHandler;
        private Label labelNoResults;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private int currentPage = 1;
		public ZalraDorImageSearchForm()
		{
			InitializeComponent();

            imageButtonBar.SetArticleCommands(thumbnailControl.ArticleCommands);

            // PREV-NEXT
            navigationButtons.PreviousClicked += new EventHandler(this.buttonPreviousPage_Click);
            navigationButtons.NextClicked += new EventHandler(this.buttonNextPage_Click);
            navigationButtons.AddHandler(this);
            navigationButtons.AddHandler(thumbnailControl);

            myBookmarksChangedHandler = new BookmarkList.BookmarksChangedHandler(this.InitBookmarks);
            // BookmarkList is a shared instance, so the handler is kept in a field so that Dispose
            // can unsubscribe it.
            BookmarkList.Instance.BookmarksChanged += myBookmarksChangedHandler;
            InitBookmarks();

            SearchForm.AlignAndLocalizeControls(label1, textBoxSearch, buttonGo);
            labelPage.Text = resources["page"];
            labelNoResults.Text = resources["no_results"];
        }

        /// <summary>
        /// Rebuilds the combo from all image-search bookmarks, both at start and on every bookmark
        /// change, rather than updating it item by item.
        /// </summary>
        private void InitBookmarks()
        {
           List<Bookmark> bookmarks = new List<Bookmark>();   
           bookmarks.AddRange(BookmarkList.Instance.GetList(BookmarkType.SearchImage));
           textBoxSearch.Items.Clear();
           textBoxSearch.Items.AddRange(bookmarks.ToArray());
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                // Unsubscribing stops the shared bookmark list from keeping this disposed panel
                // alive and calling InitBookmarks on it; any running loader is also canceled.
                BookmarkList.Instance.BookmarksChanged -= myBookmarksChangedHandler;
				CancelLoadingThumbnails();
				if(components != null)
				{
					components.Dispose();
				}
			}
            base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new Container();
            this.label1 = new Label();
            this.buttonGo = new Button();
            this.thumbnailControl = new ThumbnailControl();
            this.linkListPages = new NntpApp.controls.LinkListControl();
            this.labelPage = new Label();
            this.imageButtonBar = new NntpApp.controls.ImageButtonBar();
            this.navigationButtons = new NntpApp.controls.NavigationButton();
            this.textBoxSearch = new ComboBox();
            this.labelNoResults = new Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.ImeMode = ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(8, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 23);
            this.label1.TabIndex = 1;
            this.label1.Text = "Suchen nach:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // buttonGo
            // 
            this.buttonGo.Enabled = false;
            this.buttonGo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonGo.ImeMode = ImeMode.NoControl;
            this.buttonGo.Location = new System.Drawing.Point(352, 15);
            this.buttonGo.Name = "buttonGo";
            this.buttonGo.Size = new System.Drawing.Size(56, 23);
            this.buttonGo.TabIndex = 5;
            this.buttonGo.Text = "Suche";
            this.buttonGo.Click += new System.EventHandler(this.buttonGo_Click);
            // 
            // thumbnailControl
            // 
            this.thumbnailControl.Anchor =  (System.Windows.Forms.AnchorStyles)
                ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;
            this.thumbnailControl.AutoScroll = true;
            this.thumbnailControl.AutoScrollMinSize = new System.Drawing.Size(1, 15);
            this.thumbnailControl.Location = new System.Drawing.Point(16, 104);
            this.thumbnailControl.Name = "thumbnailControl";
            this.thumbnailControl.Size = new System.Drawing.Size(768, 240);
            this.thumbnailControl.TabIndex = 6;
            // 
            // linkListPages
            // 
            this.linkListPages.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
            this.linkListPages.ColorMouseOver = System.Drawing.Color.Red;
            this.linkListPages.ColorNormal = System.Drawing.Color.MediumBlue;
            this.linkListPages.ColorText = System.Drawing.Color.Black;
            this.linkListPages.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Underline);
            this.linkListPages.FontText = new Font("Microsoft Sans Serif", 8F);
            this.linkListPages.HSpace = 5;
            this.linkListPages.Location = new System.Drawing.Point(64, 48);
            this.linkListPages.Name = "linkListPages";
            this.linkListPages.Size = new System.Drawing.Size(728, 24);
            this.linkListPages.TabIndex = 7;
            this.linkListPages.Visible = false;
            // 
            // labelPage
            // 
            this.labelPage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelPage.Location = new System.Drawing.Point(8, 45);
            this.labelPage.Name = "labelPage";
            this.labelPage.Size = new System.Drawing.Size(48, 21);
            this.labelPage.TabIndex = 8;
            this.labelPage.Text = "Seite:";
            this.labelPage.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.labelPage.Visible = false;
            // 
            // imageButtonBar
            // 
            this.imageButtonBar.Location = new System.Drawing.Point(184, 72);
            this.imageButtonBar.Name = "imageButtonBar";
            this.imageButtonBar.Size = new System.Drawing.Size(680, 24);
            this.imageButtonBar.TabIndex = 11;
            this.imageButtonBar.Visible = false;
            // 
            // navigationButtons
            // 
            this.navigationButtons.Location = new System.Drawing.Point(16, 72);
            this.navigationButtons.Name = "navigationButtons";
            this.navigationButtons.Size = new System.Drawing.Size(160, 24);
            this.navigationButtons.TabIndex = 12;
            this.navigationButtons.Visible = false;
            // 
            // textBoxSearch
            // 
            this.textBoxSearch.ItemHeight = 13;
            this.textBoxSearch.Location = new System.Drawing.Point(88, 16);
            this.textBoxSearch.Name = "textBoxSearch";
            this.textBoxSearch.Size = new System.Drawing.Size(256, 21);
            this.textBoxSearch.TabIndex = 13;
            this.textBoxSearch.SelectionChangeCommitted += new EventHandler(this.textBoxSearch_SelectionChangeCommitted);
            this.textBoxSearch.TextChanged += new EventHandler(this.textBoxSearch_TextChanged);
            this.textBoxSearch.SelectedValueChanged += new EventHandler(textBoxSearch_SelectedValueChanged);
            // 
            // labelNoResults
            // 
            this.labelNoResults.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right); ;
            this.labelNoResults.ImeMode = ImeMode.NoControl;
            this.labelNoResults.Location = new System.Drawing.Point(16, 96);
            this.labelNoResults.Name = "labelNoResults";
            this.labelNoResults.Size = new System.Drawing.Size(544, 23);
            this.labelNoResults.TabIndex = 14;
            this.labelNoResults.Text = "Es wurden leider keine Bilder zu dieser Suchabfrage gefunden.";
            this.labelNoResults.Visible = false;
            // 
            // ZalraDorImageSearchForm
            // 
            this.Controls.Add(this.labelNoResults);
            this.Controls.Add(this.textBoxSearch);
            this.Controls.Add(this.navigationButtons);
            this.Controls.Add(this.labelPage);
            this.Controls.Add(this.linkListPages);
            this.Controls.Add(this.thumbnailControl);
            this.Controls.Add(this.buttonGo);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.imageButtonBar);
            this.Name = "ZalraDorImageSearchForm";
            this.Size = new System.Drawing.Size(800, 357);
            this.Load += new System.EventHandler(this.ZalraDorImageSearchForm_Load);
            this.ResumeLayout(false);
        }

		private void ZalraDorImageSearchForm_Load(object sender, System.EventArgs e)
		{
            using (Graphics g = this.CreateGraphics())
            {
                WinUtil.FixButtons(g, buttonGo);
                // Both labels take the wider of their preferred widths, at least 60, so the search
                // box and the page links start at the same left edge, 5 pixels past the labels.
                int width = Math.Max(60, Math.Max(label1.PreferredWidth, labelPage.PreferredWidth));
                label1.Width = width;
                labelPage.Width = width;
                textBoxSearch.Left = label1.Right + 5;
                linkListPages.Left = labelPage.Right + 5;

                WinUtil.FixLayout(g, textBoxSearch, 4, buttonGo);
            }
		}
		#endregion

		private void textBoxSearch_TextChanged(object sender, EventArgs e)
		{
			buttonGo.Enabled = StringUtil.IsNotEmpty(textBoxSearch.Text);
			ChangedSearch();
		}

		private void ChangedSearch()
		{
		}

		private void buttonGo_Click(object sender, EventArgs ev)
		{
            DoQuery();
		}

        /// <summary>
        /// Runs the search for the box text at currentPage. Text shorter than 3 characters after
        /// trimming, such as " ab ", shows an error and starts nothing. Results are cleared on
        /// every run, and a new text resets to page 1, clears the page links and marks the first
        /// page link as visited.
        /// </summary>
        private void DoQuery()
        {
            string searchText = textBoxSearch.Text;
            if (searchText.Trim().Length < 3)
            {
                ShowErrMinLength();
                return;
            }
            SetSearch(searchText);

            ClearResults();
            if (searchText != lastSearchText)
            {
                currentPage =  1;
                linkListPages.Clear();

                lastSearchText = searchText;

                VisitedLinks.Instance.SetVisited(GetLink(currentPage));
            }

            // Under the lock the old loader is canceled, a new one takes the field, and the search
            // controls stay disabled until that loader finishes.
            lock(this)
            {
                CancelLoadingThumbnails();
                SetEnabled(false);

                thumbnailLoader = new ThumbnailSearchLoader(this, currentPage, searchText);
                thumbnailLoader.Finished += delegate(ThumbnailLoader loader, bool isCanceled)
                {
                    // The panel may already be disposed when the loader finishes; in that case the
                    // controls are left alone.
                    if (!IsDisposed)
                    {
                        ThreadUtil.RunInMainThreadWait(this, new System.Threading.ThreadStart(delegate
                        {
                            // Only the current loader re-enables the controls, so an older,
                            // canceled search that finishes late can't unlock them during a newer
                            // one.
                            if (thumbnailLoader == loader)
                            {
                                SetEnabled(true);
                            }
                        }));
                    }
                };
            }
        }

        private void SetEnabled(bool isEnabled) 
		{
			textBoxSearch.Enabled = isEnabled;
			buttonGo.Enabled = isEnabled;
		}

		private void CancelLoadingThumbnails()
		{
			// Canceling only sets the flag. Dropping the reference makes the old loader's Finished
			// callback no longer match the field.
			if (thumbnailLoader != null)
			{
				thumbnailLoader.Canceled = true;
                thumbnailLoader = null;
			}
		}

		private void RefreshThumbnails()
		{
			thumbnailControl.Refresh();
		}

        /// <summary>
        /// The page links call this with a boxed int, and the previous and next buttons call it
        /// with page numbers. It sets the page, marks that page's link visited, then runs DoQuery,
        /// which keeps the page unless the box text differs from lastSearchText.
        /// </summary>
        private void SwitchPage(object param) 
		{
			currentPage = (int) param;
            VisitedLinks.Instance.SetVisited(GetLink(currentPage));

            DoQuery();
        }

        private void ClearResults() 
		{
            thumbnailControl.ClearThumbnails();
            labelNoResults.Visible = false;
        }

		private void ShowErrMinLength()
		{
            Program.SetLanguage();
            MessageBox.Show(this, resources["min_len"], resources["min_len_title"]);
			textBoxSearch.Focus();
		}

        #region Overrides

        public override void CmdStartSearch() 
		{
			buttonGo_Click(null, null);
		}
        public override void CmdSelected()
        {
            textBoxSearch.Focus();
        }
        protected override Control SearchBox
        {
            get { return textBoxSearch; }
        }
        public override string GetSearchText()
        {
            return textBoxSearch.Text;
        }
        public override void SetSearchText(String text)
        {
            textBoxSearch.Text = text;
            textBoxSearch.SelectAll();
        }
        #endregion



        private void buttonPreviousPage_Click(object sender, EventArgs e)
        {
            if (currentPage > 0)
            {
                SwitchPage(currentPage - 1);
            }
        }

        private void buttonNextPage_Click(object sender, EventArgs e)
        {
            // No upper bound is checked here; SetupPages disables the next button on the last
            // page.
            SwitchPage(currentPage + 1);
        }

        #region BookmarkTab implementation

        public void OpenSearchImage(string text, bool startQuery)
        {
            textBoxSearch.Text = text;
            if (startQuery)
            {
                DoQuery();
            }
        }
        /// <summary>
        /// Returns null for empty text, so there is nothing to bookmark. Otherwise it returns a
        /// SearchImage bookmark named after the text, with a link built from that text.
        /// </summary>
        public Bookmark GetBookmark()
        {
            String searchText = textBoxSearch.Text;
            if (StringUtil.IsEmpty(searchText))
            {
                return null;
            }
            return
                new Bookmark()
                {
                    Name = searchText,
                    Link = ZalradorLink.NewSearchImageLink(searchText).ToString(),
                    TargetType = BookmarkType.SearchImage
                };
        }

        #endregion

        private void textBoxSearch_SelectedValueChanged(object sender, EventArgs e)
        {

        }

        private void OpenBookmarkNoQuery()
        {
            OpenBookmark(false);
        }

        private void OpenBookmark(bool startQuery)
        {
            // The combo items are the Bookmark objects added by InitBookmarks. Only links that
            // parse as image searches fill the box, and startQuery decides whether the search also
            // runs.
            Bookmark bookmark = (Bookmark)textBoxSearch.SelectedItem;
            if (bookmark != null)
            {
                ZalradorLink zalradorLink = ZalradorLink.ParseLink(bookmark.Link);
                if (zalradorLink != null && zalradorLink.IsSearchImage)
                {
                    OpenSearchImage(zalradorLink.SearchText, startQuery);
                }
            }
        }

        /**
         * Set startQuery with a delay, because textBoxSearch may not be refreshed.
         */
        private void textBoxSearch_SelectionChangeCommitted(object sender, EventArgs e)
        {
            this.BeginInvoke(new System.Threading.ThreadStart(this.OpenBookmarkNoQuery));
        }

        #region IThumbNailPanel

        /// <summary>
        /// The loader calls this with the page it loaded. A totalCount of 0 hides all paging and
        /// shows the no-results label. Otherwise the page links are rebuilt, previous is enabled
        /// only above page 1, and next only below num_pages. For page 3 of 3, previous is on and
        /// next is off.
        /// </summary>
        public void SetupPages(int currentPage, int num_pages, int totalCount )
        {
            if (totalCount == 0)
            {
                _SetNoResults();
                return;
            }
            labelNoResults.Visible = false;

            this.currentPage = currentPage;
            linkListPages.SetupPages(currentPage, num_pages, 8, SwitchPage, GetLink(-1));
            labelPage.Visible = true;
            linkListPages.Visible = true;
            linkListPages.Refresh();

            thumbnailControl.Focus();

            imageButtonBar.Visible = true;
            navigationButtons.Visible = true;
            navigationButtons.SetPreviousEnabled(currentPage > 1);
            navigationButtons.SetNextEnabled(currentPage < num_pages);

            Invalidate();
        }

        private void _SetNoResults()
        {
            linkListPages.Visible = false;
            imageButtonBar.Visible = false;
            navigationButtons.Visible = false;
            labelPage.Visible = false;
            labelNoResults.Visible = true;
        }

        public void AddThumbnails(List<Thumbnail> thumbnails)
        {
            thumbnailControl.AddThumbnails(thumbnails);
            thumbnailControl.Refresh();
        }
        #endregion

        public Control GetControl() { return this; }

        private String GetLink(int page)
        {
            // For "cats" and page 2 this gives ".thumbnail_search:cats:2". A page of -1 leaves the
            // number off, which gives the prefix that is passed to the page links.
            return ".thumbnail_search:" + lastSearchText + ":" + (page != -1 ? page.ToString() : "");
        }
    }
}

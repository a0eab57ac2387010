/*
 * Builds a search tab with two parts. A top panel holds the query box, language selector, category
 * list, the threads-or-files choice and a status label. Below it are two result tables, and only
 * one is visible at a time. CmdStartSearch reads these controls into a new ZalraDorSearchThread
 * and starts it with SearchResults as the callback. Each callback is passed to the UI thread,
 * where ShowResults replaces the visible table's items with the filtered results so far. The
 * search field holds the latest run: results from an older run are dropped by comparing against
 * it, and GetBookmark turns it into a link.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.zalrador;
using NntpApp.util;

namespace NntpApp.forms {
	/// <summary>
	/// The search tab: a search text, a category, threads or files; the service's results show in
	/// a table as they arrive.
	/// </summary>
	public class SearchForm : SearchPanel, BookmarkTab {
		private static XResource resources = new XResource("Search");

		private Panel panelTop = new Panel();
		private Label label1 = new Label();
		private ComboBox comboBoxSearch = new ComboBox();
		private Button buttonGo = new Button();
		private LanguageSelectControl languageSelect = new LanguageSelectControl();
		private Label labelCategory = new Label();
		private ComboBox comboBoxCategory = new ComboBox();
		private RadioButton radioButtonThreads = new RadioButton();
		private RadioButton radioButtonFiles = new RadioButton();
		private Label labelStatus = new Label();
		private Table<Filegroup> tableThreads = new Table<Filegroup>();
		private Table<Article> tableFiles = new Table<Article>();

		/// <summary>
		/// The run whose results are shown; replaced on every new search, and the run it replaces
		/// is flagged to cancel.
		/// </summary>
		private ZalraDorSearchThread search;
		/// <summary>
		/// Created anew with each search and applied to every batch of that search's results.
		/// </summary>
		private FilterSearchResults filter;

		/// <summary>
		/// Translates the label and the button of a search row from the "Search" texts (keys
		/// label1 and buttonGo) and puts them in a line: label, input, button.
		/// </summary>
		public static void AlignAndLocalizeControls(Label label, Control input, Button goButton) {
			label.Text = resources.GetString("label1");
			goButton.Text = resources.GetString("buttonGo");
			using (Graphics g = label.CreateGraphics()) {
				WinUtil.FixButtons(g, goButton);
				WinUtil.FixLayout(g, label, 4, input, 6, goButton);
			}
			// Centres label and button vertically on the input. For example, an input 21 high at
			// Top 8 and a button 23 high give 8 + (21 - 23) / 2 = 7.
			label.Top = input.Top + (input.Height - label.Height) / 2;
			goButton.Top = input.Top + (input.Height - goButton.Height) / 2;
		}

		public SearchForm() {
			panelTop.Dock = DockStyle.Top;
			panelTop.Height = 64;

			label1.Name = "label1";
			label1.SetBounds(8, 10, 80, 16);
			comboBoxSearch.Name = "comboBoxSearch";
			comboBoxSearch.SetBounds(90, 8, 300, 21);
			buttonGo.Name = "buttonGo";
			buttonGo.SetBounds(396, 7, 75, 23);
			buttonGo.Click += delegate { CmdStartSearch(); };
			AlignAndLocalizeControls(label1, comboBoxSearch, buttonGo);
			languageSelect.Name = "languageSelect";
			languageSelect.comboBox = comboBoxSearch;
			// Placed using buttonGo.Right only after AlignAndLocalizeControls has set the button's
			// text and laid it out.
			languageSelect.SetBounds(buttonGo.Right + 8, 6, 216, 24);

			labelCategory.Name = "labelCategory";
			labelCategory.Text = resources.GetString("labelCategory");
			labelCategory.SetBounds(8, 39, 80, 16);
			comboBoxCategory.Name = "comboBoxCategory";
			comboBoxCategory.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxCategory.SetBounds(comboBoxSearch.Left, 36, 160, 21);
			// Index 0 is a plain string meaning all categories, and the PresetGroupCategory
			// objects follow. Selecting index 0 therefore sends no category filter.
			comboBoxCategory.Items.Add(resources.GetString("all_categories"));
			comboBoxCategory.Items.AddRange(PresetGroupCategory.AllBinary);
			comboBoxCategory.SelectedIndex = 0;
			radioButtonThreads.Name = "radioButtonThreads";
			radioButtonThreads.Text = resources.GetString("radioButtonThreads");
			radioButtonThreads.Checked = true;
			radioButtonThreads.SetBounds(comboBoxCategory.Right + 12, 36, 90, 21);
			radioButtonFiles.Name = "radioButtonFiles";
			radioButtonFiles.Text = resources.GetString("radioButtonFiles");
			radioButtonFiles.SetBounds(radioButtonThreads.Right + 4, 36, 90, 21);
			labelStatus.Name = "labelStatus";
			labelStatus.SetBounds(radioButtonFiles.Right + 12, 39, 300, 16);
			panelTop.Controls.AddRange(new Control[] { label1, comboBoxSearch, buttonGo, languageSelect, labelCategory,
				comboBoxCategory, radioButtonThreads, radioButtonFiles, labelStatus });

			tableThreads.Name = "tableThreads";
			tableThreads.Dock = DockStyle.Fill;
			Table<Filegroup>.Column col = tableThreads.AddColumn("title", "Title", 430);
			col.AddImage(thread => NntpUtil.GetThreadIcon(thread, false), 18);
			col.AddText(thread => thread.Title);
			col = tableThreads.AddColumn("newsgroup", "Newsgroup", 200);
			col.AddText(thread => thread.Newsgroup);
			col = tableThreads.AddColumn("files", "Files", 50);
			col.AddText(thread => thread.CountFiles.ToString());
			col = tableThreads.AddColumn("size", "Size", 80);
			col.AddTextStyle(thread => NntpUtil.FormatSizeStyle<Filegroup>(thread.Size));
			col = tableThreads.AddColumn("date", "Date", 120);
			col.AddText(thread => thread.LastDate.ToString("yyyy-MM-dd HH:mm"));
			tableThreads.Localize(resources);
			ThreadCommands.AttachThreadMenu(tableThreads);

			tableFiles.Name = "tableFiles";
			tableFiles.Dock = DockStyle.Fill;
			// Only one table shows at a time; CmdStartSearch switches them according to the Files
			// choice.
			tableFiles.Visible = false;
			Table<Article>.Column fcol = tableFiles.AddColumn("subject", "Subject", 480);
			fcol.AddText(article => article.Subject);
			fcol = tableFiles.AddColumn("newsgroup", "Newsgroup", 200);
			fcol.AddText(article => article.Newsgroup);
			fcol = tableFiles.AddColumn("size", "Size", 80);
			fcol.AddTextStyle(article => NntpUtil.FormatSizeStyle<Article>(article.Size));
			fcol = tableFiles.AddColumn("date", "Date", 120);
			fcol.AddText(article => article.Date.ToString("yyyy-MM-dd HH:mm"));
			tableFiles.Localize(resources);
			// Search results belong to no single thread, so downloads from this table get no
			// thread title or newsgroup.
			ThreadCommands.AttachFileMenu(tableFiles, delegate { return null; });

			// panelTop is added last so that it claims the top edge before the filled tables take
			// the remaining space.
			Controls.Add(tableThreads);
			Controls.Add(tableFiles);
			Controls.Add(panelTop);
			WinUtil.InitColors(this);
		}

		protected override Control SearchBox {
			get { return comboBoxSearch; }
		}

		public override string GetSearchText() {
			return comboBoxSearch.Text;
		}

		public override void SetSearchText(string text) {
			comboBoxSearch.Text = text;
		}

		public override void CmdSelected() {
			comboBoxSearch.Focus();
		}

		/// <summary>
		/// Searches files or threads for the text in the category with this ID; an empty or unknown
		/// one takes all categories.
		/// </summary>
		public void StartSearch(string text, bool files, string category) {
			SetSearchText(text);
			radioButtonFiles.Checked = files;
			radioButtonThreads.Checked = !files;
			// Resets to all categories first, so an empty or unmatched ID keeps index 0. The loop
			// compares each category ID's string form with the argument.
			comboBoxCategory.SelectedIndex = 0;
			foreach (object item in comboBoxCategory.Items) {
				if (item is PresetGroupCategory && ((PresetGroupCategory)item).ID.ToString() == category)
					comboBoxCategory.SelectedItem = item;
			}
			CmdStartSearch();
		}

		/// <summary>
		/// Starts a search for the text in the box, in place of one still running.
		/// </summary>
		public override void CmdStartSearch() {
			// Blank or whitespace-only text does nothing and leaves any running search untouched.
			string text = GetSearchText().Trim();
			if (text.Length == 0)
				return;
			// This only flags the old run. Its later callbacks are also ignored by ShowResults,
			// because search no longer points to it.
			if (search != null)
				search.Cancel = true;
			SetSearch(text);
			// Moves the text to the top of the history list; removing it first keeps a repeated
			// query from appearing twice.
			comboBoxSearch.Items.Remove(text);
			comboBoxSearch.Items.Insert(0, text);
			// Writes the trimmed text back into the box.
			comboBoxSearch.Text = text;

			PresetGroupCategory category = comboBoxCategory.SelectedItem as PresetGroupCategory;
			search = new ZalraDorSearchThread();
			search.SearchQuery = text;
			search.SearchFiles = radioButtonFiles.Checked;
			// When the all-categories string is selected, the cast gives null and an empty
			// category is sent.
			search.SearchCategory = category == null ? "" : category.ID.ToString();
			filter = new FilterSearchResults();
			// Empty lists clear the previous results at once, before the first callback arrives.
			tableThreads.Items = new System.Collections.Generic.List<Filegroup>();
			tableFiles.Items = new System.Collections.Generic.List<Article>();
			tableThreads.Visible = !search.SearchFiles;
			tableFiles.Visible = search.SearchFiles;
			labelStatus.Text = resources.GetString("searching");
			// The busy state stays on until ShowResults gets the finished call of this same run.
			WinUtil.SetBusy(this, true);
			search.Start(SearchResults);
		}

		/// <summary>
		/// The search last started, or null before the first.
		/// </summary>
		public Bookmark GetBookmark() {
			if (search == null)
				return null;
			return new Bookmark() {
				Name = search.SearchQuery,
				Link = (search.SearchFiles ? ZalradorLink.NewSearchFileLink(search.SearchQuery, search.SearchCategory)
					: ZalradorLink.NewSearchThreadLink(search.SearchQuery, search.SearchCategory)).ToString(),
				TargetType = search.SearchFiles ? BookmarkType.SearchFile : BookmarkType.SearchThread
			};
		}

		/// <summary>
		/// Called on the search's worker thread with partial and then the final results.
		/// </summary>
		private void SearchResults(ZalraDorSearchThread thread, bool finished) {
			// The tab may be closed while the search is still running; its results are then
			// dropped.
			if (IsDisposed)
				return;
			ThreadUtil.RunInMainThreadWait(this, delegate { ShowResults(thread, finished); });
		}

		private void ShowResults(ZalraDorSearchThread thread, bool finished) {
			// Checked again on the UI thread, because a newer search or closing the tab may have
			// happened since the callback was queued.
			if (thread != search || IsDisposed)
				return;
			int count;
			if (thread.SearchFiles) {
				// The table's items are replaced on every call, not appended to.
				tableFiles.Items = filter.FilterArticles(thread.FoundFiles);
				count = tableFiles.Items.Count;
			} else {
				tableThreads.Items = filter.FilterFilegroups(thread.FoundFilesgroups);
				count = tableThreads.Items.Count;
			}
			// Partial results only update the table. The busy state, the count and any error wait
			// for the final call.
			if (!finished)
				return;
			WinUtil.SetBusy(this, false);
			// The count is of the filtered rows shown, not of everything the service returned.
			labelStatus.Text = resources["results", count];
			if (thread.Error != null)
				ZalraDorUtil.Error(this, thread.Error);
		}
	}
}

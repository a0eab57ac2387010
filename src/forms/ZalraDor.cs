/*
 * Builds the main window and stores itself in the static Instance, through which other code
 * reaches it. Menu items open tabs through AddTab or open dialogs and windows. The bookmarks menu
 * is rebuilt from BookmarkList each time it opens. A one-second timer refreshes the status bar
 * from ZalraDorStatus, and the window listens for failed downloads only while its handle exists.
 * SetTabTitle and SetTabIcon find a tab through its content's parent and may be called from other
 * threads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.config;
using NntpApp.nntp.zalrador;
using NntpApp.task;
using NntpApp.util;

namespace NntpApp.forms {
	/// <summary>
	/// The main window: the menu, the tabs, the disclaimer at the bottom and the status bar.
	/// </summary>
	public class ZalraDor : Form {
		/// <summary>
		/// Set by the constructor, so it holds the last window built.
		/// </summary>
		public static ZalraDor Instance;

		/// <summary>
		/// Read once from an embedded resource of this assembly and shared by every window that
		/// sets its Icon from it.
		/// </summary>
		public static readonly Icon AppIcon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("NntpApp.resources.images.zalrador.ico"));

		private static XResource resources = new XResource("Main Window");

		private MenuStrip menu = new MenuStrip();
		private TabControl tabs = new TabControl();
		private ImageList tabImages = new ImageList();
		private ZalraDorDisclaimerFrame disclaimer = new ZalraDorDisclaimerFrame();
		private StatusStrip statusBar = new StatusStrip();
		private ToolStripStatusLabel labelSpeed = new ToolStripStatusLabel();
		private ToolStripStatusLabel labelTimeLeft = new ToolStripStatusLabel();
		private ToolStripStatusLabel labelAccount = new ToolStripStatusLabel();
		private ToolStripMenuItem bookmarks;

		public ZalraDor() {
			Instance = this;
			Text = resources.TranslateAppName(resources.Title, false);
			Icon = AppIcon;
			ClientSize = new Size(900, 640);
			StartPosition = FormStartPosition.CenterScreen;

			ToolStripMenuItem file = NewItem("menu_file");
			file.DropDownItems.Add(NewItem("menu_open_nfo", OpenNfo_Click));
			file.DropDownItems.Add(NewItem("menu_close_tab", delegate {
				// Focus leaves the page first: Mono fails removing the selected page that holds it.
				tabs.Select();
				// With no tab there is nothing to close. Disposing the page also removes it from
				// the tab control.
				if (tabs.SelectedTab != null)
					tabs.SelectedTab.Dispose();
			}));
			file.DropDownItems.Add(new ToolStripSeparator());
			file.DropDownItems.Add(NewItem("menu_exit", delegate { Close(); }));
			ToolStripMenuItem search = NewItem("menu_search", Search_Click);
			ToolStripMenuItem imageSearch = NewItem("menu_image_search", ImageSearch_Click);
			bookmarks = NewItem("menu_bookmarks");
			// A menu item without items shows no drop-down and raises no DropDownOpening, so this
			// placeholder is needed; InitBookmarksMenu replaces it on each opening.
			bookmarks.DropDownItems.Add(new ToolStripSeparator());
			bookmarks.DropDownOpening += delegate { InitBookmarksMenu(); };
			ToolStripMenuItem tools = NewItem("menu_tools");
			tools.DropDownItems.Add(NewItem("menu_wizard", Wizard_Click));
			tools.DropDownItems.Add(NewItem("menu_diagnosis", Diagnosis_Click));
			tools.DropDownItems.Add(NewItem("menu_providers", Providers_Click));
			tools.DropDownItems.Add(NewItem("menu_server_log", delegate { new ZalraDorLogForm().Show(this); }));
			tools.DropDownItems.Add(NewItem("menu_settings", delegate { ConfigForm.DoShow(ConfigTarget.Account); }));
			ToolStripMenuItem account = NewItem("menu_account");
			account.DropDownItems.Add(NewItem("menu_trial", Trial_Click));
			menu.Items.AddRange(new ToolStripItem[] { file, search, imageSearch, bookmarks, tools, account });

			tabs.Dock = DockStyle.Fill;
			tabs.ImageList = tabImages;
			tabs.SelectedIndexChanged += delegate {
				// AddTab puts the content at index 0. Only tabs whose content is a SearchPanel get
				// CmdSelected, which focuses their search box.
				if (tabs.SelectedTab != null && tabs.SelectedTab.Controls.Count > 0 && tabs.SelectedTab.Controls[0] is SearchPanel)
					((SearchPanel)tabs.SelectedTab.Controls[0]).CmdSelected();
			};

			disclaimer.Dock = DockStyle.Bottom;
			disclaimer.Height = 90;
			disclaimer.FrameSizeChanged += disclaimer_FrameSizeChanged;

			labelSpeed.Spring = false;
			labelTimeLeft.Spring = false;
			// Only the account label springs; it takes the spare width and shows its text at the
			// right.
			labelAccount.Spring = true;
			labelAccount.TextAlign = ContentAlignment.MiddleRight;
			statusBar.AutoSize = false;
			statusBar.Height = 22;
			statusBar.Items.AddRange(new ToolStripItem[] { labelSpeed, labelTimeLeft, labelAccount });

			// A Windows Forms timer ticks on the UI thread, so UpdateStatus can set the labels
			// directly.
			Timer statusTimer = new Timer();
			statusTimer.Interval = 1000;
			statusTimer.Tick += delegate { UpdateStatus(); };
			statusTimer.Start();

			// Tying the subscription to the handle means the static event never reaches
			// ShowFailedDownload, which calls BeginInvoke, while the window has no handle.
			HandleCreated += delegate { AppEvents.FailedDownload += ShowFailedDownload; };
			HandleDestroyed += delegate { AppEvents.FailedDownload -= ShowFailedDownload; };

			// The tabs are added first, so they dock last and fill what the menu, status bar and
			// disclaimer leave.
			Controls.Add(tabs);
			Controls.Add(disclaimer);
			Controls.Add(statusBar);
			Controls.Add(menu);
			MainMenuStrip = menu;
			WinUtil.InitColors(this);
		}

		private static ToolStripMenuItem NewItem(string key) {
			return new ToolStripMenuItem(resources.GetString(key));
		}

		private static ToolStripMenuItem NewItem(string key, EventHandler onClick) {
			return new ToolStripMenuItem(resources.GetString(key), null, onClick);
		}

		/// <summary>
		/// Shows content in a new tab and brings it to the front.
		/// </summary>
		public void AddTab(Control content, string title) {
			TabPage page = new TabPage(title);
			content.Dock = DockStyle.Fill;
			page.Controls.Add(content);
			tabs.TabPages.Add(page);
			tabs.SelectedTab = page;
		}

		/// <summary>
		/// May be called from any thread; content that is no longer in a tab is ignored.
		/// </summary>
		public void SetTabTitle(Control tabContent, string title) {
			// From another thread the call repeats itself on the UI thread through Invoke, which
			// waits for it to finish.
			if (InvokeRequired) {
				Invoke(new MethodInvoker(delegate { SetTabTitle(tabContent, title); }));
				return;
			}
			// A closed tab's content has no TabPage parent, so the call does nothing.
			TabPage page = tabContent.Parent as TabPage;
			if (page != null)
				page.Text = title;
		}

		public void SetTabIcon(Control tabContent, Image icon) {
			if (InvokeRequired) {
				Invoke(new MethodInvoker(delegate { SetTabIcon(tabContent, icon); }));
				return;
			}
			TabPage page = tabContent.Parent as TabPage;
			if (page == null || icon == null)
				return;
			// Each call appends the icon to the shared image list, even when the same icon was
			// added before.
			tabImages.Images.Add(icon);
			page.ImageIndex = tabImages.Images.Count - 1;
		}

		/// <summary>
		/// Dragging grows or shrinks the disclaimer by the given pixels, leaving the tabs at least
		/// 100 pixels; a height of 0 hides it.
		/// </summary>
		private void disclaimer_FrameSizeChanged(bool relative, int value) {
			// Suppose a client height of 640, a menu 24 high and a status bar 22 high; max is then
			// 494. Dragging a 90-high disclaimer by +450 stops at 494, and by -100 gives 0 and
			// hides it.
			int height = relative ? disclaimer.Height + value : value;
			int max = ClientSize.Height - menu.Height - statusBar.Height - 100;
			disclaimer.Height = Math.Max(0, Math.Min(height, max));
			disclaimer.Visible = disclaimer.Height > 0;
		}

		/// <summary>
		/// Called on the download's thread; shows why it failed.
		/// </summary>
		private void ShowFailedDownload(TaskDownload task) {
			// BeginInvoke returns at once, so the download thread does not wait while the message
			// box is open.
			BeginInvoke(new MethodInvoker(delegate { MessageBox.Show(this, task.ErrorText, task.QueueText); }));
		}

		private void OpenNfo_Click(object sender, EventArgs e) {
			using (OpenFileDialog dialog = new OpenFileDialog()) {
				dialog.Filter = resources.GetString("nfo_filter");
				if (dialog.ShowDialog(this) == DialogResult.OK)
					ZalraDorNfo.OpenNfoFile(dialog.FileName);
			}
		}

		private void Search_Click(object sender, EventArgs e) {
			SearchForm form = new SearchForm();
			AddTab(form, resources.GetString("search_tab"));
			form.CmdSelected();
		}

		private void ImageSearch_Click(object sender, EventArgs e) {
			ZalraDorImageSearchForm form = new ZalraDorImageSearchForm();
			AddTab(form, resources.GetString("image_search_tab"));
			SetTabIcon(form, Images.Search);
			form.CmdSelected();
		}

		/// <summary>
		/// "Add bookmark", enabled when the front tab can be bookmarked, then each saved bookmark.
		/// </summary>
		private void InitBookmarksMenu() {
			bookmarks.DropDownItems.Clear();
			// The front tab is taken when the menu opens. GetBookmark may still return null, for
			// example on a search tab before its first search, and then nothing is added.
			BookmarkTab tab = tabs.SelectedTab != null && tabs.SelectedTab.Controls.Count > 0 ? tabs.SelectedTab.Controls[0] as BookmarkTab : null;
			ToolStripMenuItem add = NewItem("menu_add_bookmark", delegate {
				Bookmark bookmark = tab.GetBookmark();
				if (bookmark != null)
					BookmarkList.Instance.Add(bookmark);
			});
			add.Enabled = tab != null;
			bookmarks.DropDownItems.Add(add);
			List<Bookmark> list = BookmarkList.Instance.GetList();
			if (list.Count > 0)
				bookmarks.DropDownItems.Add(new ToolStripSeparator());
			foreach (Bookmark bookmark in list) {
				// Each item's delegate keeps the link of its own bookmark.
				string link = bookmark.Link;
				bookmarks.DropDownItems.Add(new ToolStripMenuItem(bookmark.Name, BookmarkUtil.GetIcon(bookmark),
					delegate { ZalradorLinkUtil.OpenLink(this, link, false); }));
			}
		}

		private void Wizard_Click(object sender, EventArgs e) {
			using (NewsgroupWizardForm form = new NewsgroupWizardForm())
				form.ShowDialog(this);
		}

		private void UpdateStatus() {
			ZalraDorStatus.Statistics stat = ZalraDorStatus.Instance.GetStatistics();
			labelSpeed.Text = stat.SpeedText;
			// Rebuilt from R, G and B only, so any alpha in the status colour is dropped.
			labelSpeed.ForeColor = Color.FromArgb(stat.SpeedColor.R, stat.SpeedColor.G, stat.SpeedColor.B);
			labelTimeLeft.Text = stat.TimeLeftText;
			labelAccount.Text = stat.AccountStatus;
			// Each true result opens another info window.
			if (AccountStatusUpdater.Instance.TakeLoginInvalid())
				new InfoAccountInvalidForm().Show(this);
		}

		private void Diagnosis_Click(object sender, EventArgs e) {
			new ErrorDiagnosisForm().ShowDialog(this);
		}

		/// <summary>
		/// Loads the server list first when it has not been loaded yet.
		/// </summary>
		private void Providers_Click(object sender, EventArgs e) {
			// An empty list from GetListNoWait triggers ForceReload before the provider window
			// opens.
			if (NewsServerList.Instance.GetListNoWait().Count == 0)
				NewsServerList.Instance.ForceReload();
			new ProviderInfoForm().Show(this);
		}

		private void Trial_Click(object sender, EventArgs e) {
			using (ZalraDorTrialAccountForm form = new ZalraDorTrialAccountForm())
				form.ShowDialog(this);
		}
	}
}

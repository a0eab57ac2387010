/*
 * Tests the main window's Bookmarks menu for the image search, thread search, thread files and
 * newsgroup tabs. Each case adds a bookmark for the front tab, reads it back from a fresh
 * BookmarkList, and clicks its menu entry to open the same link in a new tab. It also covers a
 * disabled Add item when no tab is open, and one bookmark replacing another that has the same
 * link. Each test runs inside Ui.Run and closes the main window at the end.
 */
using System.Linq;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.zalrador;
using Xunit;

namespace NntpApp.Tests {
	[Collection("UI")]
	public class BookmarkTests {
		/// <summary>
		/// Finds the top-level &amp;Bookmarks menu and shows its drop-down before the caller reads
		/// or clicks its items.
		/// </summary>
		private static ToolStripMenuItem BookmarksMenu(ZalraDor main) {
			ToolStripMenuItem menu = Ui.All<MenuStrip>(main).First().Items.Cast<ToolStripItem>().OfType<ToolStripMenuItem>().First(i => i.Text == "&Bookmarks");
			menu.ShowDropDown();
			return menu;
		}

		[Fact]
		public void AnImageSearchBookmarkIsSavedReloadedAndReopenedFromTheMenu() {
			Ui.Run(() => {
				ZalraDor main = new ZalraDor();
				main.Show();
				ZalraDorImageSearchForm form = new ZalraDorImageSearchForm();
				main.AddTab(form, "Image search");
				form.OpenSearchImage("alpine lake", true);
				// The bookmark is only added once the first search has shown its three thumbnails.
				Assert.True(Ui.WaitFor(() => ImageSearchTests.Thumbs(form).Count == 3));

				BookmarksMenu(main).DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "&Add bookmark").PerformClick();
				string link = ZalradorLink.NewSearchImageLink("alpine lake").ToString();
				// Reading through a new BookmarkList instead of BookmarkList.Instance checks what
				// was stored, not only what the shared list holds.
				Bookmark saved = new BookmarkList().GetList(BookmarkType.SearchImage).Single(b => b.Link == link);
				Assert.Equal("alpine lake", saved.Name);
				// Besides the bookmark, the search text must also appear in the search box's list
				// of items.
				Assert.Contains("alpine lake", Ui.Find<ComboBox>(form, "textBoxSearch").Items.Cast<object>().Select(b => b.ToString()));

				ToolStripItem item = BookmarksMenu(main).DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "alpine lake");
				Assert.NotNull(item.Image);
				item.PerformClick();
				// Last() takes the newest image search tab, and NotSame proves the menu opened a
				// new form rather than focusing the old one.
				ZalraDorImageSearchForm reopened = Ui.All<ZalraDorImageSearchForm>(main).Last();
				Assert.NotSame(form, reopened);
				Assert.True(Ui.WaitFor(() => ImageSearchTests.Thumbs(reopened).Count == 3));
				Assert.Equal("alpine lake", reopened.GetSearchText());
				main.Close();
			});
		}

		/// <summary>
		/// Bookmarks the front tab through the menu, checks the saved bookmark and opens it again
		/// from the menu.
		/// </summary>
		private static void BookmarkAndReopen(ZalraDor main, string name, BookmarkType type, ZalradorLink link) {
			BookmarksMenu(main).DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "&Add bookmark").PerformClick();
			Bookmark saved = new BookmarkList().GetList().Single(b => b.Link == link.ToString());
			Assert.Equal(name, saved.Name);
			Assert.Equal(type, saved.TargetType);
			BookmarksMenu(main).DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == name).PerformClick();
		}

		[Fact]
		public void ThreadSearchThreadFilesAndNewsgroupTabsAreBookmarkedAndReopened() {
			Ui.Run(() => {
				ZalraDor main = new ZalraDor();
				main.Show();
				SearchForm search = new SearchForm();
				main.AddTab(search, "Search");
				search.StartSearch("night train", false, "");
				// The expected link is built with the same text and empty third argument that
				// StartSearch was given.
				BookmarkAndReopen(main, "night train", BookmarkType.SearchThread, ZalradorLink.NewSearchThreadLink("night train", ""));
				SearchForm reopened = Ui.All<SearchForm>(main).Last();
				Assert.NotSame(search, reopened);
				Assert.True(Ui.WaitFor(() => Ui.Find<Label>(reopened, "labelStatus").Text == "2 results"));

				ZalradorLinkUtil.OpenLink(main, ZalradorLink.NewThreadLink(1005, false).ToString(), false);
				Assert.True(Ui.WaitFor(() => Ui.All<ThreadContentPanel>(main).Any(p => p.Parent.Text == "Alpine Lakes Photo Set")));
				BookmarkAndReopen(main, "Alpine Lakes Photo Set", BookmarkType.Filegroup, ZalradorLink.NewThreadLink(1005, false));
				// The count is 2 because the first thread tab stays open next to the one reopened
				// from the bookmark.
				Assert.True(Ui.WaitFor(() => Ui.All<ThreadContentPanel>(main).Count(p => p.Parent.Text == "Alpine Lakes Photo Set") == 2));

				AppCommands.OpenNewsgroup("alt.binaries.sounds.mp3.demo");
				BookmarkAndReopen(main, "alt.binaries.sounds.mp3.demo", BookmarkType.Newsgroup, ZalradorLink.NewNewsgroupLink("alt.binaries.sounds.mp3.demo"));
				// Two newsgroup tables, the first and the reopened one, must each list both stub
				// file groups.
				Assert.True(Ui.WaitFor(() => Ui.All<Table<Filegroup>>(main).Count(t => t.Parent.Text == "alt.binaries.sounds.mp3.demo" && t.Items.Count == 2) == 2));
				main.Close();
			});
		}

		[Fact]
		public void AddBookmarkIsDisabledWithoutATabAndASecondBookmarkOfALinkReplacesTheFirst() {
			Ui.Run(() => {
				ZalraDor main = new ZalraDor();
				main.Show();
				// No tab has been added yet, so Add bookmark must be disabled.
				Assert.False(BookmarksMenu(main).DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "&Add bookmark").Enabled);

				string link = ZalradorLink.NewNewsgroupLink("alt.binaries.pictures.nature").ToString();
				BookmarkList.Instance.Add(new Bookmark() { Name = "Nature", Link = link, TargetType = BookmarkType.Newsgroup });
				// A second Add with the same link but a new name must leave only that second
				// bookmark, as the next line checks through a fresh BookmarkList.
				BookmarkList.Instance.Add(new Bookmark() { Name = "Nature pictures", Link = link, TargetType = BookmarkType.Newsgroup });
				Assert.Equal(new[] { "Nature pictures" }, new BookmarkList().GetList().Where(b => b.Link == link).Select(b => b.Name));
				main.Close();
			});
		}
	}
}

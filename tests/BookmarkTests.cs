using System.Linq;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.zalrador;
using Xunit;

namespace NntpApp.Tests {
	[Collection("UI")]
	public class BookmarkTests {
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
				Assert.True(Ui.WaitFor(() => ImageSearchTests.Thumbs(form).Count == 3));

				BookmarksMenu(main).DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "&Add bookmark").PerformClick();
				string link = ZalradorLink.NewSearchImageLink("alpine lake").ToString();
				Bookmark saved = new BookmarkList().GetList(BookmarkType.SearchImage).Single(b => b.Link == link);
				Assert.Equal("alpine lake", saved.Name);
				Assert.Contains("alpine lake", Ui.Find<ComboBox>(form, "textBoxSearch").Items.Cast<object>().Select(b => b.ToString()));

				ToolStripItem item = BookmarksMenu(main).DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "alpine lake");
				Assert.NotNull(item.Image);
				item.PerformClick();
				ZalraDorImageSearchForm reopened = Ui.All<ZalraDorImageSearchForm>(main).Last();
				Assert.NotSame(form, reopened);
				Assert.True(Ui.WaitFor(() => ImageSearchTests.Thumbs(reopened).Count == 3));
				Assert.Equal("alpine lake", reopened.GetSearchText());
				main.Close();
			});
		}

		[Fact]
		public void AddBookmarkIsOnlyEnabledForABookmarkTabAndASecondBookmarkOfALinkReplacesTheFirst() {
			Ui.Run(() => {
				ZalraDor main = new ZalraDor();
				main.Show();
				main.AddTab(new SearchForm(), "Search");
				Assert.False(BookmarksMenu(main).DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "&Add bookmark").Enabled);

				string link = ZalradorLink.NewNewsgroupLink("alt.binaries.pictures.nature").ToString();
				BookmarkList.Instance.Add(new Bookmark() { Name = "Nature", Link = link, TargetType = BookmarkType.Newsgroup });
				BookmarkList.Instance.Add(new Bookmark() { Name = "Nature pictures", Link = link, TargetType = BookmarkType.Newsgroup });
				Assert.Equal(new[] { "Nature pictures" }, new BookmarkList().GetList().Where(b => b.Link == link).Select(b => b.Name));
				main.Close();
			});
		}
	}
}

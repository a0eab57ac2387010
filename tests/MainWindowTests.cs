/*
 * Drives the main window. One test closes the front tab and checks it is disposed. The other
 * checks that a download failing for lack of an account shows its error in a message box.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.zalrador;
using NntpApp.task;
using Xunit;

namespace NntpApp.Tests {
	[Collection("UI")]
	public class MainWindowTests {
		[Fact]
		public void CloseTabRemovesAndDisposesTheFrontTab() {
			Ui.Run(() => {
				ZalraDor main = new ZalraDor();
				main.Show();
				SearchForm search = new SearchForm();
				main.AddTab(search, "Search");
				ZalraDorImageSearchForm images = new ZalraDorImageSearchForm();
				main.AddTab(images, "Image search");
				ToolStripMenuItem file = (ToolStripMenuItem)Ui.All<MenuStrip>(main).First().Items[0];
				// Close tab acts on the selected tab, which is the one added last.
				file.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "&Close tab").PerformClick();
				TabControl tabs = Ui.All<TabControl>(main).Single();
				Assert.True(images.IsDisposed);
				Assert.Equal(1, tabs.TabPages.Count);
				// The tab that remains holds the search form as the first control on its page.
				Assert.Same(search, tabs.SelectedTab.Controls[0]);
				main.Close();
			});
		}

		[Fact]
		public void AFailedDownloadShowsItsErrorInTheMainWindow() {
			Filegroup thread;
			// The thread's files are fetched on the test thread, before the UI thread starts.
			List<Article> files = DownloadSetup.ThreadFiles(1002, out thread);
			Ui.Run(() => {
				ZalraDor main = new ZalraDor();
				main.Show();
				// The name given to the task becomes the message title, so the shown text is the
				// title, ": " and the error.
				TaskDownload task = new TaskDownload(null, "Morning birds", null, files, false);
				Assert.Equal("Morning birds: ZalraDor cannot download: no account is set up, or the account is disabled or has reached its download limit.",
					Ui.ShownMessage(task.Run));
				main.Close();
			});
		}
	}
}

/*
 * Runs searches against the stub service through the search tab and the newsgroup tab. Completion
 * is detected from the status label or the table contents, and the tab captions are checked.
 */
using System.Linq;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.forms;
using NntpApp.nntp;
using Xunit;

namespace NntpApp.Tests {
	[Collection("UI")]
	public class SearchTests {
		[Fact]
		public void SearchMenuOpensATabWhoseThreadSearchShowsTheStubsMatchingThreads() {
			Ui.Run(() => {
				ZalraDor main = new ZalraDor();
				main.Show();
				MenuStrip menu = Ui.All<MenuStrip>(main).First();
				// The Search menu item adds a SearchForm as a tab of the main window.
				menu.Items.Cast<ToolStripItem>().First(i => i.Text == "&Search").PerformClick();
				SearchForm search = Ui.All<SearchForm>(main).Single();
				Ui.Find<ComboBox>(search, "comboBoxSearch").Text = "night train";
				Ui.Find<Button>(search, "buttonGo").PerformClick();
				Table<Filegroup> table = Ui.Find<Table<Filegroup>>(search, "tableThreads");
				// The status label changes only when the search finishes, so it serves as the wait
				// condition.
				Assert.True(Ui.WaitFor(() => Ui.Find<Label>(search, "labelStatus").Text == "2 results"));
				Assert.Equal(new[] { "Night Train Orchestra - Live Sessions", "Night Train Orchestra - Studio Takes" },
					table.Items.Select(t => t.Title).OrderBy(t => t));
				// The tab caption becomes the search text.
				Assert.Equal("night train", search.Parent.Text);
				main.Close();
			});
		}

		[Fact]
		public void FileSearchInACategoryListsOnlyThatCategorysFiles() {
			Ui.Run(() => {
				ZalraDor main = new ZalraDor();
				SearchForm search = new SearchForm();
				main.AddTab(search, "Search");
				main.Show();
				ComboBox category = Ui.Find<ComboBox>(search, "comboBoxCategory");
				// The category is picked by its display text among the combo box items.
				category.SelectedItem = category.Items.Cast<object>().First(c => c.ToString() == "Music");
				Ui.Find<RadioButton>(search, "radioButtonFiles").Checked = true;
				// These calls start the search without going through the Go button.
				search.SetSearchText("night train");
				search.CmdStartSearch();
				Table<Article> files = Ui.Find<Table<Article>>(search, "tableFiles");
				// In file mode the files table is shown; all four results belong to the searched
				// title.
				Assert.True(Ui.WaitFor(() => Ui.Find<Label>(search, "labelStatus").Text == "4 results"));
				Assert.True(files.Visible);
				Assert.All(files.Items, a => Assert.StartsWith("Night Train Orchestra", a.Subject));

				// Searching Movies finds nothing, and the old file results are cleared from the
				// table.
				category.SelectedItem = category.Items.Cast<object>().First(c => c.ToString() == "Movies");
				search.CmdStartSearch();
				Assert.True(Ui.WaitFor(() => Ui.Find<Label>(search, "labelStatus").Text == "0 results"));
				Assert.Empty(files.Items);
				main.Close();
			});
		}

		[Fact]
		public void DoubleClickInTheNewsgroupTabOpensTheThreadWithItsFiles() {
			Ui.Run(() => {
				ZalraDor main = new ZalraDor();
				main.Show();
				// Opening a group by name fills a thread table in a new tab; the stub group holds
				// two threads.
				AppCommands.OpenNewsgroup("alt.binaries.sounds.mp3.demo");
				Table<Filegroup> table = null;
				Assert.True(Ui.WaitFor(() => (table = Ui.All<Table<Filegroup>>(main).FirstOrDefault()) != null && table.Items.Count == 2));
				int row = table.Items.FindIndex(t => t.Title == "Night Train Orchestra - Live Sessions");
				// The row's y comes from its index: with row 1 it is HeaderHeight + ItemHeight +
				// 4, four pixels into that row.
				Ui.Click(table, 20, table.HeaderHeight + row * table.ItemHeight + 4, 2);
				ThreadContentPanel panel = null;
				Assert.True(Ui.WaitFor(() => (panel = Ui.All<ThreadContentPanel>(main).FirstOrDefault()) != null
					&& Ui.Find<Table<Article>>(panel, "table").Items.Count == 2));
				// The file name is the text between the first pair of double quotes in each
				// subject.
				Assert.Equal(new[] { "night_train_live_01.txt", "night_train_live_02.txt" },
					Ui.Find<Table<Article>>(panel, "table").Items.Select(a => a.Subject.Split('"')[1]));
				Assert.Equal("Night Train Orchestra - Live Sessions", panel.Parent.Text);
				main.Close();
			});
		}
	}
}

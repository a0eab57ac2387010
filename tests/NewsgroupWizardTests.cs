/*
 * Runs the newsgroup wizard and its edit dialog. It subscribes the groups of two checked
 * categories, sorts the table by header clicks, toggles groups by clicking rows, and filters by
 * search text.
 */
using System.Linq;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.forms;
using NntpApp.nntp;
using Xunit;

namespace NntpApp.Tests {
	[Collection("UI")]
	public class NewsgroupWizardTests {
		[Fact]
		public void WizardSubscribesTheTopGroupsOfTwoCategoriesIntoTheirCategories() {
			Ui.Run(() => {
				new ZalraDor();
				NewsgroupWizardForm form = new NewsgroupWizardForm();
				form.Show();
				// Only the two named categories end up checked; every other box is cleared.
				foreach (CheckBox box in Ui.All<CheckBox>(form))
					box.Checked = box.Text == "Top 10 Music" || box.Text == "Top 10 Books";
				Ui.Find<Button>(form, "buttonOK").PerformClick();
				// OK closes the form only after its work completes, so the test waits for the form
				// to be disposed.
				Assert.True(Ui.WaitFor(() => form.IsDisposed));
			});
			// The subscription list is read on the test thread after the UI thread has ended.
			NewsgroupList list = NewsgroupList.Subscribed;
			// The group order inside Music is not fixed, so the names are sorted before comparing.
			Assert.Equal(new[] { "alt.binaries.sounds.lossless.demo", "alt.binaries.sounds.mp3.demo" },
				list.Categories.Single(c => c.Name == "Music").GroupNames.OrderBy(n => n));
			Assert.Equal(new[] { "alt.binaries.ebooks.demo" }, list.Categories.Single(c => c.Name == "Books").GroupNames);
			Assert.DoesNotContain(list.Categories, c => c.Name == "Software" || c.Name == "Science");
			Assert.NotNull(list.Find("alt.binaries.sounds.mp3.demo"));
			Assert.NotNull(list.Find("alt.binaries.ebooks.demo"));
		}

		[Fact]
		public void EditDialogSortsOnHeaderClicksAndTogglesGroupsOnClicks() {
			Ui.Run(() => {
				new ZalraDor();
				using (NewsgroupWizardEditForm form = new NewsgroupWizardEditForm(null, "Music", 14, true, null)) {
					form.Show();
					TableNewsgroup table = Ui.Find<TableNewsgroup>(form, "table");
					// The table fills asynchronously; both Music groups start subscribed.
					Assert.True(Ui.WaitFor(() => table.Items.Count == 2));
					Assert.Equal(2, form.GetSubscribed().Count);

					// y 5 falls in the header: the first click sorts by name ascending, and the
					// second reverses the order.
					Ui.Click(table, 100, 5, 1);
					Assert.Equal(new[] { "alt.binaries.sounds.lossless.demo", "alt.binaries.sounds.mp3.demo" }, table.Items.Select(g => g.Name));
					Ui.Click(table, 100, 5, 1);
					Assert.Equal(new[] { "alt.binaries.sounds.mp3.demo", "alt.binaries.sounds.lossless.demo" }, table.Items.Select(g => g.Name));

					// Two pixels below the header is inside the first row.
					int row0 = table.HeaderHeight + 2;
					Ui.Click(table, 5, row0, 1);
					Assert.DoesNotContain(table.Items[0], form.GetSubscribed());
					Ui.Click(table, 100, row0, 2);
					Assert.Contains(table.Items[0], form.GetSubscribed());
					// After this double click only one group stays subscribed: the row changes by
					// one toggle, not two.
					Ui.Click(table, 5, row0 + table.ItemHeight, 2);
					Assert.Single(form.GetSubscribed());
					// Row 3 does not exist with two items, and y 5 is the header, so neither click
					// changes the subscriptions.
					Ui.Click(table, 100, row0 + 3 * table.ItemHeight, 1);
					Ui.Click(table, 5, 5, 1);
					Assert.Single(form.GetSubscribed());

					SearchTextControl search = Ui.Find<SearchTextControl>(form, "searchTextControl");
					// Matching ignores case and takes several words.
					search.Text = "LOSSLESS demo";
					Assert.Equal(new[] { "alt.binaries.sounds.lossless.demo" }, table.Items.Select(g => g.Name));
					// Clearing the text brings both groups back.
					search.Text = "";
					Assert.Equal(2, table.Items.Count);
				}
			});
		}
	}
}

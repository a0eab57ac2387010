/*
 * Tests the image search tab opened from the main window's menu against the stub. It covers paging
 * by buttons and by the mouse's back and forward buttons, deleting a thumbnail with no account, a
 * search without matches, and the three-character minimum with the Return key. Each test waits
 * with Ui.WaitFor for results after the search is started. Thumbs is also used by BookmarkTests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.forms;
using NntpApp.nntp.thumbnail;
using NntpApp.nntp.zalrador;
using Xunit;

namespace NntpApp.Tests {
	[Collection("UI")]
	public class ImageSearchTests {
		/// <summary>
		/// Single() requires exactly one ThumbnailControl in the panel; the result is the control's
		/// own private list read by reflection, so it shows the current page.
		/// </summary>
		internal static List<Thumbnail> Thumbs(Control panel) {
			ThumbnailControl control = Ui.All<ThumbnailControl>(panel).Single();
			return (List<Thumbnail>)typeof(ThumbnailControl).GetField("thumbnails", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
		}

		private static ZalraDorImageSearchForm OpenFromMenu(ZalraDor main) {
			MenuStrip menu = Ui.All<MenuStrip>(main).First();
			menu.Items.Cast<ToolStripItem>().First(i => i.Text == "&Image search").PerformClick();
			// Last() takes the tab just opened, since earlier image search tabs may still exist.
			return Ui.All<ZalraDorImageSearchForm>(main).Last();
		}

		private static void Search(ZalraDorImageSearchForm form, string text) {
			Ui.Find<ComboBox>(form, "textBoxSearch").Text = text;
			Ui.Find<Button>(form, "buttonGo").PerformClick();
		}

		[Fact]
		public void ImageSearchForLakeShowsTwentyThumbnailsAndPagesToTheLastThreeAndBackByTheMouse() {
			Ui.Run(() => {
				ZalraDor main = new ZalraDor();
				main.Show();
				ZalraDorImageSearchForm form = OpenFromMenu(main);
				Search(form, "lake");
				Button next = Ui.Find<Button>(form, "buttonNext");
				// "lake" gives 23 stub results: the first page shows 20 with Next enabled, and the
				// second shows the remaining 3 with Next disabled.
				Assert.True(Ui.WaitFor(() => Thumbs(form).Count == 20 && next.Enabled));
				Assert.True(Ui.Find<LinkListControl>(form, "linkListPages").Visible);
				Assert.False(Ui.Find<Button>(form, "buttonPrevious").Enabled);
				// The tab's title becomes the search text.
				Assert.Equal("lake", form.Parent.Text);
				Assert.All(Thumbs(form), th => Assert.NotNull(th.Content));

				next.PerformClick();
				Assert.True(Ui.WaitFor(() => Thumbs(form).Count == 3 && !next.Enabled));
				Assert.Equal(new[] { "lake_shore_18.jpg", "lake_shore_19.jpg", "lake_shore_20.jpg" }, Thumbs(form).Select(th => th.FileName));
				Assert.True(Ui.Find<Button>(form, "buttonPrevious").Enabled);

				// The mouse's back button, then its forward button, released over the thumbnails.
				foreach (MouseButtons button in new[] { MouseButtons.XButton1, MouseButtons.XButton2 }) {
					// OnMouseUp is called directly; XButton1 goes back to the 20-thumbnail page
					// and XButton2 forward again to the 3-thumbnail page.
					Ui.Call(Ui.All<ThumbnailControl>(form).Single(), "OnMouseUp", new MouseEventArgs(button, 1, 20, 20, 0));
					Assert.True(Ui.WaitFor(() => Thumbs(form).Count == (button == MouseButtons.XButton1 ? 20 : 3)));
				}
				main.Close();
			});
		}

		[Fact]
		public void DeleteAsksFirstAndEndsAtTheMissingAccount() {
			Ui.Run(() => {
				ZalraDor main = new ZalraDor();
				main.Show();
				ZalraDorImageSearchForm form = OpenFromMenu(main);
				Search(form, "alpine lake");
				Assert.True(Ui.WaitFor(() => Thumbs(form).Count == 3));
				Ui.Click(Ui.All<ThumbnailControl>(form).Single(), 20, 20, 1);
				bool asked = false;
				// Delete first asks through ConfirmDeleteThumbnailForm, whose own Delete is
				// pressed; only then does the missing account stop it with this message.
				Assert.Equal("Error: No ZalraDor account is set up. Please enter your login and password in the settings.",
					Ui.ShownMessage(Ui.Find<Button>(form, "buttonDelete").PerformClick, dialog => {
						asked = dialog is ConfirmDeleteThumbnailForm;
						Ui.Find<Button>(dialog, "buttonDelete").PerformClick();
					}));
				Assert.True(asked);
				main.Close();
			});
		}

		[Fact]
		public void ASearchWithoutMatchesShowsNoResultsInsteadOfThePages() {
			Ui.Run(() => {
				ZalraDor main = new ZalraDor();
				main.Show();
				ZalraDorImageSearchForm form = OpenFromMenu(main);
				Search(form, "zebra crossing");
				Label noResults = Ui.Find<Label>(form, "labelNoResults");
				Assert.True(Ui.WaitFor(() => noResults.Visible && Ui.Find<Button>(form, "buttonGo").Enabled));
				Assert.Equal("No images were found for this search.", noResults.Text);
				// With no results, the page navigation is hidden and no thumbnails are held.
				Assert.False(Ui.Find<NavigationButton>(form, "navigationButtons").Visible);
				Assert.Empty(Thumbs(form));
				main.Close();
			});
		}

		[Fact]
		public void FewerThanThreeCharactersAfterTrimmingAreRefusedWithAMessageAndReturnInTheBoxSearchesThree() {
			Ui.Run(() => {
				ZalraDor main = new ZalraDor();
				main.Show();
				ZalraDorImageSearchForm form = OpenFromMenu(main);
				// "  ab " trims to two characters, so a message is shown and the tab keeps its
				// default title.
				Assert.StartsWith("Image search: ", Ui.ShownMessage(() => Search(form, "  ab ")));
				Assert.Equal("Image search", form.Parent.Text);

				ComboBox box = Ui.Find<ComboBox>(form, "textBoxSearch");
				box.Text = "lak";
				ThumbnailControl thumbnails = Ui.All<ThumbnailControl>(form).Single();
				thumbnails.Focus();
				// 0x100 is WM_KEYDOWN. Return on the thumbnails leaves the title unchanged, while
				// Return in the search box is handled there and searches "lak", exactly three
				// characters.
				Message key = Message.Create(thumbnails.Handle, 0x100, (IntPtr)Keys.Return, IntPtr.Zero);
				thumbnails.PreProcessMessage(ref key);
				Assert.Equal("Image search", form.Parent.Text);
				box.Focus();
				key = Message.Create(box.Handle, 0x100, (IntPtr)Keys.Return, IntPtr.Zero);
				Assert.True(box.PreProcessMessage(ref key));
				Assert.Equal("lak", form.Parent.Text);
				Assert.True(Ui.WaitFor(() => Thumbs(form).Count == 20));
				main.Close();
			});
		}
	}
}

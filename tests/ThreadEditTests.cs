/*
 * Tests thread editing. A rename shows in later searches until the rename is refused, and the
 * rename form checks the name's length. OpenInput catches the input form opened by join and split,
 * and Field reads the values captured by that form's OK action.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.zalrador;
using Xunit;

namespace NntpApp.Tests {
	[Collection("UI")]
	public class ThreadEditTests {
		/// <summary>
		/// The search must match exactly one thread; Single throws otherwise.
		/// </summary>
		private static Filegroup Search(string text) {
			bool more;
			using (RpcClient rpc = new RpcClient(RpcClient.ServerType.SearchAnonymous))
				return rpc.SearchFilegroups(text, "", false, out more).Single();
		}

		[Fact]
		public void RenamedTitleShowsInLaterSearchResultsUntilTheRenameIsRefused() {
			Filegroup thread = Search("sunset");
			Assert.Equal("Sunset Timelapse Collection", thread.Title);

			// The filter makes later search results show the given title for this thread.
			ZalraDorThreadRename.AddSearchResultFilter(thread.FilegroupID, "Sunset Filtered Title");
			Assert.Equal("Sunset Filtered Title", Search("sunset").Title);

			// The new title is trimmed before it is stored in Title and NiceTitle.
			ZalraDorThreadRename.Rename(thread, thread.Title, "  Sunset Renamed Here ");
			Assert.Equal("Sunset Renamed Here", thread.Title);
			Assert.Equal("Sunset Renamed Here", thread.NiceTitle);
			// Once the stub refuses the rename, searches show the stub's title again.
			Assert.True(Ui.WaitFor(() => Search("sunset").Title == "Sunset Timelapse Collection"));
		}

		[Fact]
		public void RenameThreadFormKeepsOkDisabledWhileTheNameIsTooShort() {
			Ui.Run(() => {
				new ZalraDor();
				using (RenameThreadForm form = new RenameThreadForm(new Filegroup { FilegroupID = 1, Title = "Old title" })) {
					form.Show();
					TextBox box = Ui.Find<TextBox>(form, "textBox");
					Button ok = Ui.Find<Button>(form, "buttonOK");
					Assert.Equal("Old title", box.Text);
					Assert.True(ok.Enabled);
					// Four characters, with or without spaces around them, keep OK disabled; five
					// enable it.
					foreach (string bad in new[] { "", "abcd", "  abcd   " }) {
						box.Text = bad;
						Assert.False(ok.Enabled, bad);
					}
					box.Text = "abcde";
					Assert.True(ok.Enabled);
				}
			});
		}

		/// <summary>
		/// Runs the edit, which opens an InputTextForm, and returns that form's text and the
		/// object its OK would run.
		/// </summary>
		private static object OpenInput(System.Action edit, out string text) {
			// Runs the edit on the UI thread and takes the single InputTextForm it opened. It
			// returns the text box content and the object behind the form's private action
			// delegate, whose fields the tests read by name. If no form opened, it returns null.
			object action = null;
			string shown = null;
			Ui.Run(() => {
				new ZalraDor();
				edit();
				InputTextForm form = Application.OpenForms.OfType<InputTextForm>().SingleOrDefault();
				if (form != null) {
					shown = Ui.Find<TextBox>(form, "textBox").Text;
					action = ((System.Delegate)typeof(InputTextForm).GetField("action", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Target;
					form.Close();
				}
			});
			text = shown;
			return action;
		}

		/// <summary>
		/// Reads a private instance field; a wrong name makes GetField return null and the call
		/// throw.
		/// </summary>
		private static T Field<T>(object target, string name) {
			return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		[Fact]
		public void JoinSuggestsTheLargestThreadsTitleAndSendsTheIdsByFileCountDescending() {
			// A has the most files, and B ties with C on the largest size.
			Filegroup a = new Filegroup { FilegroupID = 11, Title = "A", Size = 10, CountFiles = 3, Newsgroup = "group.a" };
			Filegroup b = new Filegroup { FilegroupID = 12, Title = "B", Size = 50, CountFiles = 1, Newsgroup = "group.b" };
			Filegroup c = new Filegroup { FilegroupID = 13, Title = "C", Size = 50, CountFiles = 2, Newsgroup = "group.c" };
			List<Filegroup> threads = new List<Filegroup> { b, a, c };
			string title;
			// The suggested title is B's, not C's. IDs follow file counts 3, 2, 1, which gives 11,
			// 13, 12; the newsgroup comes from A, the first in that order.
			object action = OpenInput(() => ZalraDorUtil.JoinThreads(threads), out title);
			Assert.Equal("B", title);
			Assert.Equal(new long[] { 11, 13, 12 }, Field<long[]>(action, "threadIDs"));
			Assert.Equal("group.a", Field<string>(action, "newsgroup"));
			// The caller's list keeps its own order.
			Assert.Equal(new[] { b, a, c }, threads);

			// A single thread opens no form.
			Assert.Null(OpenInput(() => ZalraDorUtil.JoinThreads(new List<Filegroup> { a }), out title));
		}

		[Fact]
		public void SplitSendsOnlyServiceFilesWithTheLastOnesThreadAndTheFirstSubjectAsTitle() {
			// Only the last two items are service files; the plain article supplies the title and
			// the newsgroup.
			List<Article> articles = new List<Article> {
				new Article { Subject = "Night Train Orchestra - Live Sessions [1/2] - \"night_train_live_01.txt\" yEnc", Newsgroup = "alt.binaries.plain" },
				new ZalraDorArticle { FileID = 2001, ThreadID = 1001, Subject = "x" },
				new ZalraDorArticle { FileID = 2003, ThreadID = 1002, Subject = "y" },
			};
			string title;
			object action = OpenInput(() => ZalraDorUtil.SplitThread(articles), out title);
			Assert.Equal(SubjectToTitle.Convert(articles[0].Subject), title);
			// The thread ID comes from the last article, 1002.
			Assert.Equal(1002L, Field<long>(action, "threadID"));
			Assert.Equal(new long[] { 2001, 2003 }, Field<long[]>(action, "fileIDs"));
			Assert.Equal("alt.binaries.plain", Field<string>(action, "newsgroup"));

			// With no service file, no form opens.
			Assert.Null(OpenInput(() => ZalraDorUtil.SplitThread(new List<Article> { articles[0] }), out title));
		}
	}
}

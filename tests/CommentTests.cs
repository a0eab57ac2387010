/*
 * Tests the thread comment window: the rating labels and per-author rating icons set up by Init,
 * the duplicate and per-author limit checks in the private CheckSendComment, the mapping of rating
 * combo indexes to scores, and sending with and without a chat nickname. Private members are
 * reached by reflection through CallPrivate. Message boxes are closed by a timer or by
 * Ui.ShownMessage so the UI thread can carry on. Each window test first constructs a ZalraDor
 * without showing it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.nntp.chat;
using NntpApp.nntp.zalrador;
using NntpApp.util.layout;
using Xunit;

namespace NntpApp.Tests {
	[Collection("UI")]
	public class CommentTests {
		/// <summary>
		/// Gets the thread from the anonymous search server and its comments from the anonymous
		/// edit server, so no account is needed.
		/// </summary>
		private static List<Comment> StubComments(long threadID, out Filegroup thread) {
			using (RpcClient rpc = new RpcClient(RpcClient.ServerType.SearchAnonymous))
				rpc.GetThreadFiles(threadID, out thread);
			using (RpcClient rpc = new RpcClient(RpcClient.ServerType.EditAnonymous))
				return rpc.GetComments(threadID);
		}

		private static Comment NewComment(string author, string text, int rating) {
			return new Comment { Author = author, Text = text, Rating = rating, Created = DateTime.Now };
		}

		[Fact]
		public void InitShowsTheStatisticsAndEachAuthorsRatingOnlyOnTheirLastRatedComment() {
			Filegroup thread;
			List<Comment> comments = StubComments(1001, out thread);
			Assert.Equal(3, comments.Count);
			// A fourth comment by an author who already commented, rated 50, so that author's icon
			// must move to this later comment.
			comments.Add(NewComment("trainspotter", "On second listen it is just fine.", 50));
			Ui.Run(() => {
				new NntpApp.forms.ZalraDor();
				ThreadCommentForm form = new ThreadCommentForm();
				form.Init(thread, comments, 0);
				form.Show();
				Assert.Equal("Comments: Night Train Orchestra - Live Sessions", form.Text);
				Assert.Equal("4/10 - bad", Ui.Find<Label>(form, "labelRatingValue").Text);
				Assert.Equal("8/10 - good", Ui.Find<Label>(form, "labelAudioValue").Text);
				Assert.Equal("", Ui.Find<Label>(form, "labelImageValue").Text);
				// For a thread of type 1025 the statistics hide the audio rating.
				Assert.False(new CommentStatistics(new Filegroup { ThreadType = 1025 }, comments).ShowRatingAudio);

				ChatMessageControl messages = Ui.Find<ChatMessageControl>(form, "chatMessageControl");
				Image[] ratingIcons = { NntpUtil.GetRatingIcon(0), NntpUtil.GetRatingIcon(50), NntpUtil.GetRatingIcon(100) };
				List<string> rated = new List<string>();
				// Each rating icon is followed by the element holding its author, so the loop
				// stops one short of the end to keep i + 1 in range.
				for (int i = 0; i < messages.elements.Count - 1; i++) {
					ElImage image = messages.elements[i] as ElImage;
					if (image != null && ratingIcons.Contains(image.Image))
						rated.Add(messages.elements[i + 1].ToTextStr);
				}
				// Each author appears once, in list order, and trainspotter is counted only for
				// the added comment.
				Assert.Equal(new[] { "nightowl", "musikfan", "trainspotter" }, rated);
				Assert.Contains("Great recording, clean audio all the way through.", messages.ToText());
				form.Close();
			});
		}

		/// <summary>
		/// GetMethod with NonPublic | Instance finds only non-public instance methods; an unknown
		/// name returns null, and the Invoke call then throws.
		/// </summary>
		private static object CallPrivate(object target, string method, params object[] args) {
			return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
		}

		/// <summary>
		/// Calls CheckSendComment and closes the message box it shows; returns the result and the
		/// box's title, or null when none was shown.
		/// </summary>
		private static bool CheckSend(ThreadCommentControl control, List<Comment> comments, Comment comment, out string shown) {
			// CheckSendComment runs on the UI thread, so the message box it opens can only be
			// closed from a timer tick. The tick closes the first open form that is neither the
			// comment window nor the main window, records its title and stops the timer.
			string title = null;
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += delegate {
				Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is ThreadCommentForm) && !(f is NntpApp.forms.ZalraDor));
				if (box != null) {
					title = box.Text;
					timer.Stop();
					box.Close();
				}
			};
			timer.Start();
			bool ok = (bool)CallPrivate(control, "CheckSendComment", comments, comment);
			timer.Stop();
			shown = title;
			return ok;
		}

		[Fact]
		public void CheckSendCommentRefusesDuplicatesAndASixthCommentByTheSameAuthor() {
			Ui.Run(() => {
				new NntpApp.forms.ZalraDor();
				ThreadCommentForm form = new ThreadCommentForm();
				form.Show();
				ThreadCommentControl control = Ui.All<ThreadCommentControl>(form).Single();
				List<Comment> comments = new List<Comment> { NewComment("me", "Nice ", 100), NewComment("other", "fine", -1) };
				string shown;

				// "Nice " and " nice" by the same author with the same rating 100 count as a
				// duplicate, so case and outer spaces are ignored, and the refusal shows a box
				// titled "Comment".
				Assert.False(CheckSend(control, comments, NewComment("me", " nice", 100), out shown));
				Assert.Equal("Comment", shown);
				// The same text with rating 50, or by another author on the next line, is
				// accepted, so a duplicate must match author, text and rating.
				Assert.True(CheckSend(control, comments, NewComment("me", "nice", 50), out shown));
				Assert.Null(shown);
				Assert.True(CheckSend(control, comments, NewComment("other", "Nice", 100), out shown));

				// "me" now has four comments, so a fifth is accepted; after "text 4" is added,
				// making five, a sixth is refused, while "other" may still post.
				comments.AddRange(Enumerable.Range(1, 3).Select(i => NewComment("me", "text " + i, -1)));
				Assert.True(CheckSend(control, comments, NewComment("me", "text 5", -1), out shown));
				comments.Add(NewComment("me", "text 4", 50));
				Assert.False(CheckSend(control, comments, NewComment("me", "text 5", -1), out shown));
				Assert.Equal("Comment", shown);
				Assert.True(CheckSend(control, comments, NewComment("other", "text 5", -1), out shown));
				form.Close();
			});
		}

		[Fact]
		public void RatingComboIndexesMapToScoresFromFiveDownToOne() {
			Ui.Run(() => {
				new NntpApp.forms.ZalraDor();
				using (ThreadCommentControl control = new ThreadCommentControl()) {
					ComboBox combo = Ui.Find<ComboBox>(control, "comboBoxImage");
					// Index 0 maps to 0, and indexes 1 to 5 map to scores 5 down to 1; no
					// selection (-1) also gives 0.
					Assert.Equal(6, combo.Items.Count);
					int[] expected = { 0, 5, 4, 3, 2, 1 };
					for (int i = 0; i < expected.Length; i++) {
						combo.SelectedIndex = i;
						Assert.Equal(expected[i], (int)CallPrivate(control, "GetComboRatingValue", combo));
					}
					combo.SelectedIndex = -1;
					Assert.Equal(0, (int)CallPrivate(control, "GetComboRatingValue", combo));
				}
			});
		}

		[Fact]
		public void SendingACommentAddsItToTheListAndClosesTheWindowBeforeTheRefusedSignIn() {
			// The nickname is saved and restored in finally. SetAccount(true) lets the send pass
			// the account check.
			string nickname = ChatUtil.GetNickname();
			ChatUtil.SetNickname("tester");
			DownloadSetup.SetAccount(true);
			try {
				Filegroup thread;
				List<Comment> comments = StubComments(1001, out thread);
				Ui.Run(() => {
					new NntpApp.forms.ZalraDor();
					ThreadCommentForm form = new ThreadCommentForm();
					form.Init(thread, comments, 0);
					form.Show();
					Ui.Find<TextBox>(form, "textBoxComment").Text = "Thanks for the upload";
					Ui.Find<RadioButton>(form, "radioButtonGood").Checked = true;
					// Index 2 maps to audio score 4, the Good radio button to rating 100, and the
					// untouched image combo leaves RatingImage at 0.
					Ui.Find<ComboBox>(form, "comboBoxAudio").SelectedIndex = 2;
					Button send = Ui.Find<Button>(form, "buttonSend");
					Assert.True(send.Enabled);
					send.PerformClick();
					// The window is disposed as soon as Send is clicked, before the stub refuses
					// the signed-in call.
					Assert.True(form.IsDisposed);
				});
				// Init was given this same list, so the sent comment is appended to it and the
				// count goes from 3 to 4.
				Comment sent = comments.Last();
				Assert.Equal(4, comments.Count);
				Assert.Equal("tester", sent.Author);
				Assert.Equal("Thanks for the upload", sent.Text);
				Assert.Equal(100, sent.Rating);
				Assert.Equal(4, sent.RatingAudio);
				Assert.Equal(0, sent.RatingImage);
				Assert.Equal(1001, sent.ThreadID);
			} finally {
				DownloadSetup.SetAccount(false);
				ChatUtil.SetNickname(nickname);
			}
		}
		[Fact]
		public void SendingWithoutANicknameOpensTheNicknameSettingAndKeepsWhatIsEntered() {
			string nickname = ChatUtil.GetNickname();
			ChatUtil.SetNickname("");
			DownloadSetup.SetAccount(true);
			try {
				Ui.Run(() => {
					new NntpApp.forms.ZalraDor();
					ThreadCommentForm form = new ThreadCommentForm();
					form.Init(new Filegroup { FilegroupID = 1001, Title = "t" }, new List<Comment>(), 0);
					form.Show();
					Ui.Find<TextBox>(form, "textBoxComment").Text = "Hello";
					// With no nickname, Send opens the nickname setting; the handler enters
					// "newnick" and accepts, and the comment window stays open.
					Assert.StartsWith("Nickname: ", Ui.ShownMessage(Ui.Find<Button>(form, "buttonSend").PerformClick, settings => {
						Ui.Find<TextBox>(settings, "textBoxNickname").Text = "newnick";
						settings.AcceptButton.PerformClick();
					}));
					Assert.False(form.IsDisposed);
					form.Close();
				});
				// The nickname entered in that dialog is kept and counts as valid after the window
				// has closed.
				Assert.Equal("newnick", ChatUtil.GetNickname());
				Assert.True(ChatUtil.IsValidNickname());
			} finally {
				DownloadSetup.SetAccount(false);
				ChatUtil.SetNickname(nickname);
			}
		}
	}
}

/*
 * Runs TaskDownload against the stub news server using files of stub threads. It covers a
 * successful download decoded into the download folder and recorded in history, refusals for a
 * disabled account or one at its limit, a file whose part the server lacks, and a paused queue.
 * Each test sets an account and a status through AccountStatusUpdater, waits for AppEvents with
 * WaitUntil after Run, and clears the account and removes its handlers in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.zalrador;
using NntpApp.task;
using Xunit;
using static NntpApp.Tests.DownloadSetup;

namespace NntpApp.Tests {
	[Collection("Downloads")]
	public class DownloadTests {
		/// <summary>
		/// Read once when the class loads; every test here writes into and checks this folder.
		/// </summary>
		private static readonly string folder = AppConfig.Instance.GetDownloadFolder();

		[Fact]
		public void SelectedFilesAreDownloadedDecodedAndListed() {
			Filegroup thread;
			List<Article> selection = ThreadFiles(1001, out thread);
			// The first file has three parts, so the download must join several articles into one
			// file.
			Assert.Equal(3, selection[0].CountParts());
			DownloadHistory.Instance.Init();
			List<string> downloaded = new List<string>();
			FileDownloadedHandler onFile = path => { lock (downloaded) downloaded.Add(path); };
			AppEvents.FileDownloaded += onFile;
			try {
				SetAccount(true);
				AccountStatusUpdater.Instance.SetStatus(AccountStatusEnum.OK, true);
				new TaskDownload(null, null, null, selection, false).Run();
				WaitUntil(() => { lock (downloaded) return downloaded.Count == 2; });
			} finally {
				AppEvents.FileDownloaded -= onFile;
				SetAccount(false);
			}

			string[] names = { "night_train_live_01.txt", "night_train_live_02.txt" };
			// Both files must arrive in this order, with no other events.
			Assert.Equal(new[] { Path.Combine(folder, names[0]), Path.Combine(folder, names[1]) }, downloaded);
			foreach (string name in names)
				Assert.Equal(StubFile(name), File.ReadAllBytes(Path.Combine(folder, name)));
			// A successful decode leaves no .tmp file behind.
			Assert.Empty(Directory.GetFiles(folder, "*.tmp"));
			// Assert.Subset takes the superset first, so every downloaded path must be among
			// history's new files.
			Assert.Subset(new HashSet<string>(DownloadHistory.Instance.GetNewFiles()), new HashSet<string>(downloaded));
		}

		[Fact]
		public void WithoutAValidAccountStatusTheDownloadFailsAndWritesNothing() {
			Filegroup thread;
			List<Article> selection = ThreadFiles(1002, out thread);
			// Disabled and DownloadLimit both produce this same error text.
			string expected = "ZalraDor cannot download: no account is set up, or the account is disabled or has reached its download limit.";
			try {
				SetAccount(true);
				AccountStatusUpdater.Instance.SetStatus(AccountStatusEnum.Disabled, false);
				Assert.Equal(expected, FailedDownload(selection));

				AccountStatusUpdater.Instance.SetStatus(AccountStatusEnum.DownloadLimit, false);
				Assert.Equal(expected, FailedDownload(selection));
			} finally {
				SetAccount(false);
			}
			// A refused download writes neither the final file nor its .tmp.
			Assert.False(File.Exists(Path.Combine(folder, "morning_birds_01.txt")));
			Assert.False(File.Exists(Path.Combine(folder, "morning_birds_01.txt.tmp")));
		}

		[Fact]
		public void AFileWithAPartNoServerHasFailsAndLeavesNothing() {
			// The second part's message ID is one the stub server does not hold, so fetching it
			// fails with the NNTP reply 430 (no such article).
			ZalraDorArticle file = new ZalraDorArticle { FileID = 2004, TotalParts = 2, Size = 1600, Subject = "morning_birds_02.txt", Newsgroup = "alt.binaries.sounds.mp3.demo" };
			file.InitMessageIDs(new List<ZalraDorPart> {
				new ZalraDorPart { PartNum = 1, MessageID = "part1of3.2004@stub.newsservice.example", Size = 800 },
				new ZalraDorPart { PartNum = 2, MessageID = "gone.2004@stub.newsservice.example", Size = 800 }
			});
			try {
				SetAccount(true);
				AccountStatusUpdater.Instance.SetStatus(AccountStatusEnum.OK, true);
				Assert.StartsWith("430 ", FailedDownload(new List<Article> { file }));
			} finally {
				SetAccount(false);
			}
			Assert.False(File.Exists(Path.Combine(folder, "morning_birds_02.txt")));
			Assert.False(File.Exists(Path.Combine(folder, "morning_birds_02.txt.tmp")));
		}

		/// <summary>
		/// Runs one task and waits, for at most WaitUntil's 30 seconds, until FailedDownload is
		/// raised for this task, then returns its ErrorText.
		/// </summary>
		private static string FailedDownload(List<Article> selection) {
			TaskDownload task = new TaskDownload(null, null, null, selection, false);
			TaskDownload failed = null;
			FailedDownloadHandler onFailed = t => failed = t;
			AppEvents.FailedDownload += onFailed;
			try {
				task.Run();
				WaitUntil(() => failed == task);
			} finally {
				AppEvents.FailedDownload -= onFailed;
			}
			return task.ErrorText;
		}

		[Fact]
		public void PauseHoldsTheQueue() {
			Filegroup thread;
			List<Article> selection = ThreadFiles(1006, out thread);
			string path = Path.Combine(folder, "tiny_linux_toolkit_2.1.sh");
			// The file is deleted first so the existence checks below do not see a copy from an
			// earlier run.
			File.Delete(path);
			AppEvents.SetPauseDownloads(true);
			try {
				SetAccount(true);
				AccountStatusUpdater.Instance.SetStatus(AccountStatusEnum.OK, true);
				TaskDownload task = new TaskDownload(null, null, null, selection, false);
				task.Run();
				// The fixed pause gives the queue time to start the task if pausing did not hold
				// it.
				Thread.Sleep(1500);
				Assert.Contains(task, TaskQueue.Instance.GetTasks());
				// DateStarted still at MinValue shows the task never started, and the size left
				// still counts the whole task.
				Assert.Equal(DateTime.MinValue, task.DateStarted);
				Assert.Equal(task.Size, DownloadProgress.GetSizeLeft());
				Assert.False(File.Exists(path));

				AppEvents.SetPauseDownloads(false);
				// Once the queue is resumed, the task must leave it with no error and reach 100
				// percent.
				WaitUntil(() => !TaskQueue.Instance.GetTasks().Contains(task));
				Assert.Null(task.ErrorText);
				Assert.Equal(100, task.Progress);
				Assert.Equal(StubFile("tiny_linux_toolkit_2.1.sh"), File.ReadAllBytes(path));
			} finally {
				AppEvents.SetPauseDownloads(false);
				SetAccount(false);
			}
		}
	}
}

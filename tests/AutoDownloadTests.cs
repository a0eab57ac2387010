using System.Collections.Generic;
using System.IO;
using NntpApp.nntp;
using NntpApp.nntp.autodl;
using NntpApp.nntp.zalrador;
using NntpApp.task;
using Xunit;
using static NntpApp.Tests.DownloadSetup;

namespace NntpApp.Tests {
	[Collection("Downloads")]
	public class AutoDownloadTests {
		[Fact]
		public void AddThreadDownloadsTheWholeThreadIntoItsFolder() {
			Filegroup thread;
			ThreadFiles(1003, out thread);
			List<string> downloaded = new List<string>();
			FileDownloadedHandler onFile = path => { lock (downloaded) downloaded.Add(path); };
			AppEvents.FileDownloaded += onFile;
			// The stub refuses signed-in calls, so the manager loads the thread's files and message
			// IDs while no account is set up; the paused queue holds the download until there is one.
			AppEvents.SetPauseDownloads(true);
			try {
				AutoDownloadManager.Instance.AddThread(thread, FailedStartAction.LoadAllFiles);
				WaitUntil(() => TaskQueue.Instance.GetTasks().Exists(t => t.QueueText == thread.Title));
				SetAccount(true);
				AccountStatusUpdater.Instance.SetStatus(AccountStatusEnum.OK, true);
				AppEvents.SetPauseDownloads(false);
				WaitUntil(() => { lock (downloaded) return downloaded.Count == 2; });
			} finally {
				AppEvents.FileDownloaded -= onFile;
				AppEvents.SetPauseDownloads(false);
				SetAccount(false);
			}

			string dir = Path.Combine(AppConfig.Instance.GetDownloadFolder(), "Night Train Orchestra - Studio Takes");
			foreach (string name in new[] { "night_train_studio_01.txt", "night_train_studio_02.txt" }) {
				Assert.Contains(Path.Combine(dir, name), downloaded);
				Assert.Equal(StubFile(name), File.ReadAllBytes(Path.Combine(dir, name)));
			}
		}
	}
}

/*
 * Downloads the files of one stub thread and checks the status statistics: bytes received, size
 * left and speed text. It then checks the text and progress shown while downloads are paused.
 */
using System.Collections.Generic;
using NntpApp.nntp;
using NntpApp.nntp.zalrador;
using NntpApp.task;
using Xunit;
using static NntpApp.Tests.DownloadSetup;

namespace NntpApp.Tests {
	[Collection("Downloads")]
	public class StatusTests {
		[Fact]
		public void StatusShowsTheBytesOfADownloadAndThePause() {
			ZalraDorStatus status = ZalraDorStatus.Instance;
			Filegroup thread;
			List<Article> files = ThreadFiles(1007, out thread);
			// The running byte total is read first, so earlier downloads do not disturb the
			// target.
			long before = SpeedLimitController.Instance.GetTotalBytes();
			TaskDownload task = new TaskDownload(null, null, null, files, false);
			try {
				SetAccount(true);
				AccountStatusUpdater.Instance.SetStatus(AccountStatusEnum.OK, true);
				task.Run();
				// The status is ready once the received bytes grow by both files: 3617 + 2840 =
				// 6457.
				WaitUntil(() => status.GetStatistics().BytesReceived == before + 3617 + 2840);
			} finally {
				SetAccount(false);
			}
			Assert.Null(task.ErrorText);
			ZalraDorStatus.Statistics stat = status.GetStatistics();
			Assert.Equal(0, stat.SizeLeft);
			Assert.Matches(@"^\d+ kbit/s \(\d+ kbyte/s\)$", stat.SpeedText);

			// Pausing changes the speed text and sets progress to -1; the finally block resumes
			// downloads for later tests.
			AppEvents.SetPauseDownloads(true);
			try {
				WaitUntil(() => status.GetStatistics().SpeedText == "Downloads paused");
				Assert.Equal(-1, status.GetStatistics().ProgressPercent);
			} finally {
				AppEvents.SetPauseDownloads(false);
			}
		}
	}
}

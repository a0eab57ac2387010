/*
 * Checks DownloadHistory's new-files list using paths in a fresh random temp folder, which Mine
 * filters out from the entries that other tests leave in the shared instance. Names that differ
 * only in case count once and keep the first spelling, a .TMP name is not listed, and Remove
 * matches regardless of case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NntpApp.forms;
using Xunit;

namespace NntpApp.Tests {
	public class DownloadHistoryTests {
		[Fact]
		public void NamesDifferingInCaseAreOneEntryAndTempFilesAreLeftOut() {
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			DownloadHistory history = DownloadHistory.Instance;
			history.AddFile(Path.Combine(dir, "Report.TXT"));
			history.AddFile(Path.Combine(dir, "report.txt"));
			history.AddFile(Path.Combine(dir, "report.txt.TMP"));
			history.AddFile(Path.Combine(dir, "notes.txt"));
			Assert.Equal(new[] { Path.Combine(dir, "Report.TXT"), Path.Combine(dir, "notes.txt") }, Mine(history, dir));

			history.Remove(Path.Combine(dir, "REPORT.txt"));
			Assert.Equal(new[] { Path.Combine(dir, "notes.txt") }, Mine(history, dir));
		}

		private static List<string> Mine(DownloadHistory history, string dir) {
			return history.GetNewFiles().FindAll(f => f.StartsWith(dir));
		}
	}
}

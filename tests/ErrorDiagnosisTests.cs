using System.Collections.Generic;
using System.Threading;
using NntpApp.nntp.zalrador;
using Xunit;
using static NntpApp.Tests.DownloadSetup;

namespace NntpApp.Tests {
	[Collection("Downloads")]
	public class ErrorDiagnosisTests {
		[Fact]
		public void DiagnosisTestsTheConnectionsAndEndsAtTheRefusedAccountStatus() {
			List<ErrorDiagnosisMessage> messages = new List<ErrorDiagnosisMessage>();
			ManualResetEvent finished = new ManualResetEvent(false);
			ErrorDiagnosis diagnosis = new ErrorDiagnosis();
			diagnosis.OnMessage += msg => messages.Add(msg);
			diagnosis.Finished += () => finished.Set();
			SetAccount(true);
			try {
				diagnosis.Start();
				Assert.True(finished.WaitOne(30000));
			} finally {
				SetAccount(false);
			}

			Assert.Collection(messages,
				m => Assert.Equal((ErrorType.Success, "The connection to search.zalrador.de on port 443 works."), (m.ErrorType, m.Text)),
				m => Assert.Equal((ErrorType.Success, "The connection to news.zalrador.de on port 119 works."), (m.ErrorType, m.Text)),
				m => Assert.Equal((ErrorType.Success, "The connection to www.zalrador.com on port 80 works."), (m.ErrorType, m.Text)),
				m => Assert.Equal((ErrorType.Warning, "ZalraDor 4.90 is available. Please update."), (m.ErrorType, m.Text)),
				m => Assert.Equal((ErrorType.Error, "The status of your ZalraDor account could not be checked: Login failed. Please check your login and password."), (m.ErrorType, m.Text)));
		}
	}
}

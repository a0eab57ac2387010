using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NntpApp.nntp;
using NntpApp.nntp.zalrador;
using Xunit;

namespace NntpApp.Tests {
	/// <summary>
	/// Tests that download, pause the queue or change the account run one at a time.
	/// </summary>
	[CollectionDefinition("Downloads")]
	public class DownloadCollection {
	}

	static class DownloadSetup {
		/// <summary>
		/// A file of the stub's data, as the news servers send it.
		/// </summary>
		public static byte[] StubFile(string name) {
			return File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/data/files", name));
		}

		/// <summary>
		/// A thread's files with their part message IDs, fetched without an account: the stub
		/// refuses every signed-in call.
		/// </summary>
		public static List<Article> ThreadFiles(long threadID, out Filegroup thread) {
			SetAccount(false);
			List<Article> articles;
			using (RpcClient rpc = new RpcClient(RpcClient.ServerType.SearchAnonymous))
				articles = rpc.GetThreadFiles(threadID, out thread);
			ZalraDorArticle.PrefetchZalraDorArticles(articles);
			return articles;
		}

		/// <summary>
		/// Also drops a sign-in refusal that an earlier check left for a main window to show.
		/// </summary>
		public static void SetAccount(bool configured) {
			AccountStatusUpdater.Instance.TakeLoginInvalid();
			AppConfig.Instance.SetString("Account.Login", configured ? "tester" : null);
			AppConfig.Instance.SetString("Account.Password", configured ? "secret" : null);
		}

		public static void WaitUntil(Func<bool> condition) {
			DateTime end = DateTime.Now.AddSeconds(30);
			while (!condition()) {
				Assert.True(DateTime.Now < end, "timed out");
				Thread.Sleep(50);
			}
		}
	}
}

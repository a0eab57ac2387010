using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NntpApp.nntp;
using NntpApp.nntp.zalrador;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NntpApp.Tests {
	/// <summary>
	/// Runs against the stub servers that test.sh starts (Servers.Address=127.0.0.1).
	/// </summary>
	public class RpcTests {
		[Fact]
		public void ThreadSearchFindsEveryMatchingThread() {
			ZalraDorSearchThread search = new ZalraDorSearchThread { SearchQuery = "night train", SearchCategory = "" };
			ManualResetEvent done = new ManualResetEvent(false);
			search.Start(delegate(ZalraDorSearchThread s, bool finished) {
				if (finished)
					done.Set();
			});
			Assert.True(done.WaitOne(20000));
			Assert.Null(search.Error);
			List<long> ids = search.FoundFilesgroups.ConvertAll(f => f.FilegroupID);
			ids.Sort();
			Assert.Equal(new long[] { 1001, 1003 }, ids);
			Assert.Equal("Night Train Orchestra - Live Sessions", search.FoundFilesgroups.Find(f => f.FilegroupID == 1001).Title);
		}

		[Fact]
		public void PresetGroupsComeByCategory() {
			using (RpcClient rpc = new RpcClient(RpcClient.ServerType.EditAnonymous)) {
				var groups = rpc.GetPresetGroups(new List<int> { 14, 15 }, 10);
				Assert.Equal(new[] { "alt.binaries.sounds.mp3.demo", "alt.binaries.sounds.lossless.demo" }, groups[14].ConvertAll(g => g.Name));
				Assert.Equal(2, groups[15].Count);
				Assert.Null(groups[16]);
			}
		}

		[Fact]
		public void ThreadFilesFetchTheirPartsSinglyAndInBatches() {
			Filegroup thread;
			List<Article> files;
			using (RpcClient rpc = new RpcClient(RpcClient.ServerType.SearchAnonymous))
				files = rpc.GetThreadFiles(1001, out thread);
			Assert.Equal("Night Train Orchestra - Live Sessions", thread.Title);
			Assert.Equal(new long[] { 2001, 2002 }, files.ConvertAll(a => ((ZalraDorArticle)a).FileID));
			ZalraDorArticle first = (ZalraDorArticle)files[0];
			Assert.Equal(3, first.CountParts());
			Assert.Equal("part2of3.2001@stub.newsservice.example", first.GetPart(2).MessageID);
			Assert.Null(first.GetPart(4));

			ZalraDorArticle second = (ZalraDorArticle)files[1];
			Assert.True(second.NeedsMessageIDs());
			ZalraDorArticle.PrefetchZalraDorArticles(files);
			Assert.False(second.NeedsMessageIDs());
			Assert.Equal("part3of3.2002@stub.newsservice.example", second.GetPart(3).MessageID);
		}

		[Fact]
		public void NfoFileIsSentAsStoredOrNotAtAll() {
			using (RpcClient rpc = new RpcClient(RpcClient.ServerType.EditAnonymous)) {
				Assert.Equal(File.ReadAllBytes(StubData("nfo/1001.nfo")), rpc.GetNfoFile(1001));
				Assert.Null(rpc.GetNfoFile(1002));
			}
		}

		[Fact]
		public void CommentsGiveOneVotePerAuthorInTheStatistics() {
			Filegroup thread;
			List<Comment> comments;
			using (RpcClient rpc = new RpcClient(RpcClient.ServerType.EditAnonymous)) {
				rpc.GetThreadFiles(1001, out thread);
				comments = rpc.GetComments(1001);
			}
			Assert.Equal(new[] { "trainspotter", "nightowl", "musikfan" }, comments.ConvertAll(c => c.Author));
			CommentStatistics stats = new CommentStatistics(thread, comments);
			Assert.Equal("6/10 - average", stats.Rating);
			Assert.Equal("8/10 - good", stats.RatingAudio);
			Assert.Null(stats.RatingImage);

			comments.Add(new Comment { Author = "nightowl", Rating = 100, RatingAudio = 5 });
			comments.Add(new Comment { Author = "lurker", Rating = 7 });
			stats = new CommentStatistics(thread, comments);
			Assert.Equal("7/10 - good", stats.Rating);
			Assert.Equal("8/10 - good", stats.RatingAudio);

			thread.ThreadType = 1025;
			Assert.False(new CommentStatistics(thread, comments).ShowRatingAudio);
		}

		[Fact]
		public void SignInIsRefusedAndNoAccountStopsBeforeConnecting() {
			Exception noAccount = Assert.Throws<Exception>(() => new RpcClient(RpcClient.ServerType.Edit));
			Assert.Contains("account", noAccount.Message);
			DownloadSetup.SetAccount(true);
			try {
				using (RpcClient rpc = new RpcClient(RpcClient.ServerType.Edit)) {
					RpcException e = Assert.Throws<RpcException>(() => rpc.DeleteThread(1001));
					Assert.Equal(RpcException.ErrLoginFailed, e.ErrorCode);
				}
			} finally {
				DownloadSetup.SetAccount(false);
			}
		}

		[Fact]
		public void TrialAccountRequestGetsTheServiceRefusal() {
			Assert.StartsWith("error-", ZalraDorTrialAccountUtil.CreateTestAccount("someone@example.org"));
		}

		[Fact]
		public void NewsServersLoadAndServeGroupsAndBodies() {
			List<NewsServer> servers = NewsServerList.Instance.GetList(false, false);
			Assert.Equal(new[] { "Stub News One", "Stub News Two" }, servers.ConvertAll(s => s.Name));
			Assert.Equal("news1.newsservice.example", servers[0].Addresses[0].Host);
			long before = NntpProtocol.GetBytesReceived(true, true);
			using (NntpProtocol nntp = new NntpProtocol(servers[0])) {
				nntp.SelectGroup("alt.binaries.sounds.mp3.demo", false);
				string body = System.Text.Encoding.ASCII.GetString(nntp.Body("part1of3.2001@stub.newsservice.example"));
				Assert.StartsWith("=ybegin part=1 ", body);
				Assert.Throws<IOException>(() => nntp.SelectGroup("alt.binaries.none", false));
			}
			Assert.True(NntpProtocol.GetBytesReceived(true, true) > before);
		}

		static string StubData(string file) {
			return Path.Combine(Path.GetDirectoryName(typeof(RpcTests).Assembly.Location), "../../../../stubs/data", file);
		}
	}
}

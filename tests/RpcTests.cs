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
		public void AFileLeftOutOfABatchFetchesItsPartsByItself() {
			Filegroup thread;
			List<Article> files;
			using (RpcClient rpc = new RpcClient(RpcClient.ServerType.SearchAnonymous))
				files = rpc.GetThreadFiles(1001, out thread);
			Assert.Equal(3, files[0].CountParts());
			Assert.Equal("part2of3.2001@stub.newsservice.example", files[0].GetPart(2).MessageID);
			Assert.Null(files[0].GetPart(4));

			// A fetch refused three times is not saved as a loaded list: read back, the file
			// fetches its parts again, and a second caller at the same time waits for them.
			MemoryStream saved = new MemoryStream();
			try {
				DownloadSetup.SetAccount(true);
				Assert.Null(files[1].GetPart(2));
				files[1].Serialize(new BinaryWriter(saved));
			} finally {
				DownloadSetup.SetAccount(false);
			}
			ZalraDorArticle reloaded = new ZalraDorArticle();
			saved.Position = 0;
			reloaded.Deserialize(new BinaryReader(saved), files[1].SerializeVersion());
			Article[] got = new Article[2];
			Barrier start = new Barrier(2);
			Thread other = new Thread(() => { start.SignalAndWait(); got[1] = reloaded.GetPart(2); });
			other.Start();
			start.SignalAndWait();
			got[0] = reloaded.GetPart(2);
			other.Join();
			Assert.Equal("part2of3.2002@stub.newsservice.example", got[0]?.MessageID);
			Assert.Equal("part2of3.2002@stub.newsservice.example", got[1]?.MessageID);
		}
	}
}

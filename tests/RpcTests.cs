using System.Collections.Generic;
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
		}
	}
}

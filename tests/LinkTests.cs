/*
 * Round-trips each kind of app link through its New... builder, ToString and ParseLink. It also
 * checks that each malformed or empty input gives null.
 */
using System.Collections.Generic;
using NntpApp.nntp;
using NntpApp.util;
using Xunit;

namespace NntpApp.Tests {
	public class LinkTests {
		[Fact]
		public void EachLinkKindSurvivesEncodeAndParse() {
			// The IDs go in unsorted, with 100 twice, and come back sorted with the duplicate
			// removed.
			ZalradorLink files = ZalradorLink.ParseLink(ZalradorLink.NewFileLink(new long[] { 150, 100, 103, 104, 105, 100 }, true).ToString());
			Assert.True(files.IsFileLink);
			Assert.True(files.StartDownload);
			Assert.Equal(new long[] { 100, 103, 104, 105, 150 }, files.IDs);

			string threadLink = ZalradorLink.NewThreadLink(4711, false).ToString();
			// The exact text of a thread link without thumbnails is pinned here.
			Assert.Equal("zalrador:?t=eth.", threadLink);
			ZalradorLink thread = ZalradorLink.ParseLink(threadLink);
			Assert.True(thread.IsThreadLink);
			Assert.False(thread.Thumbnails);
			Assert.Equal(4711, thread.ID);

			// A title holding "&" and spaces comes back unchanged, so values are escaped in the
			// link text.
			ZalradorLink thumbs = ZalradorLink.ParseLink(ZalradorLink.NewThumbnailThreadLink(12, "alt.binaries.pictures", "Summer & sea").ToString());
			Assert.True(thumbs.IsThreadLink && thumbs.Thumbnails);
			Assert.Equal("alt.binaries.pictures", thumbs.Newsgroup);
			Assert.Equal("Summer & sea", thumbs.Title);

			ZalradorLink searchFile = ZalradorLink.ParseLink(ZalradorLink.NewSearchFileLink("linux iso", "apps").ToString());
			Assert.True(searchFile.IsSearchFile);
			Assert.Equal("linux iso", searchFile.SearchText);
			Assert.Equal("apps", searchFile.SearchCategory);

			// Search text holding "=" and "?" survives, and so does an empty category.
			ZalradorLink searchThread = ZalradorLink.ParseLink(ZalradorLink.NewSearchThreadLink("a=b?", "").ToString());
			Assert.True(searchThread.IsSearchThread);
			Assert.Equal("a=b?", searchThread.SearchText);

			ZalradorLink searchImage = ZalradorLink.ParseLink(ZalradorLink.NewSearchImageLink("sunset").ToString());
			Assert.True(searchImage.IsSearchImage);
			Assert.Equal("sunset", searchImage.SearchText);

			ZalradorLink group = ZalradorLink.ParseLink(ZalradorLink.NewNewsgroupLink("alt.binaries.test").ToString());
			Assert.True(group.IsNewsgroup);
			Assert.Equal("alt.binaries.test", group.Newsgroup);

			ZalradorLink view = ZalradorLink.ParseLink(ZalradorLink.NewViewLink("transfers", new Map<string, string>()).ToString());
			Assert.True(view.IsView);
			Assert.Equal("transfers", view.View);
		}

		[Fact]
		public void LongRunsOfSmallGapsAndBadLinks() {
			// Forty consecutive IDs, 1000 to 1039, must round-trip exactly.
			List<long> ids = new List<long>();
			for (long id = 1000; id < 1040; id++)
				ids.Add(id);
			string link = ZalradorLink.NewFileLink(ids.ToArray(), false).ToString();
			Assert.Equal(ids.ToArray(), ZalradorLink.ParseLink(link).IDs);

			// An empty ID list builds no link. Each malformed string below parses to null: a
			// foreign scheme, an unknown key, and an incomplete search query.
			Assert.Null(ZalradorLink.NewFileLink(new long[0], false));
			Assert.Null(ZalradorLink.ParseLink("http://example.org/?t=eth."));
			Assert.Null(ZalradorLink.ParseLink("zalrador:?x=1"));
			Assert.Null(ZalradorLink.ParseLink("zalrador:?qt=f&q=abc"));
		}
	}
}

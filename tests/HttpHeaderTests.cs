/*
 * Header lookups ignore case, a tab-led line continues the previous value joined by one space, and
 * repeated names keep every value. ToString writes each name in its first spelling, leaves out the
 * request line and ends with a blank line.
 */
using obnetro.httpd;
using Xunit;

namespace NntpApp.Tests {
	public class HttpHeaderTests {
		[Fact]
		public void ParseJoinsContinuationsAndOutputKeepsFirstSpelling() {
			HttpHeader header = HttpHeader.Parse(new[] {
				"GET / HTTP/1.1",
				"Host: a:80",
				"X-Long: one",
				"\ttwo",
				"cookie: a=1",
				"Cookie: b=2"
			});
			Assert.Equal("a:80", header["HOST"]);
			Assert.Equal("one two", header.Get("x-long"));
			Assert.Equal(new[] { "a=1", "b=2" }, header.GetAll("Cookie"));

			header["Host"] = "b";
			header.Remove("X-Long");
			Assert.False(header.Contains("x-long"));
			Assert.Equal("Host: b\r\ncookie: a=1\r\ncookie: b=2\r\n\r\n", header.ToString());
		}
	}
}

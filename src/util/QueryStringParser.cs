using System.Text;
using System.Web;

namespace NntpApp.util
{
	public static class QueryStringParser
	{
		/// <summary>
		/// Splits "a=1&amp;b&amp;c=x%20y" into its parameters, decoding "+" and "%xx" with enc. A
		/// parameter without "=" gets the value "". A repeated name keeps its last value.
		/// </summary>
		public static Map<string, string> Parse(string query, Encoding enc) {
			Map<string, string> result = new Map<string, string>();
			foreach (string part in query.Split('&')) {
				if (part.Length == 0)
					continue;
				int idx = part.IndexOf('=');
				if (idx == -1)
					result[HttpUtility.UrlDecode(part, enc)] = "";
				else
					result[HttpUtility.UrlDecode(part.Substring(0, idx), enc)] = HttpUtility.UrlDecode(part.Substring(idx + 1), enc);
			}
			return result;
		}
	}
}

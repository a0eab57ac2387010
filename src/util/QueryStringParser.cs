using System.Text;
using System.Web;

namespace NntpApp.util
{
	public static class QueryStringParser
	{
		/// <summary>
		/// Splits "a=1&amp;b&amp;c=x%20y" into its parameters, decoding "+" and "%xx" with enc. A
		/// parameter without "=" gets the value "". A repeated name (e.g. ticked checkboxes) keeps
		/// all its values, joined by commas.
		/// </summary>
		public static Map<string, string> Parse(string query, Encoding enc) {
			Map<string, string> result = new Map<string, string>();
			foreach (string part in query.Split('&')) {
				if (part.Length == 0)
					continue;
				int idx = part.IndexOf('=');
				string name = HttpUtility.UrlDecode(idx == -1 ? part : part.Substring(0, idx), enc);
				string value = idx == -1 ? "" : HttpUtility.UrlDecode(part.Substring(idx + 1), enc);
				if (result.ContainsKey(name))
					value = result[name] + "," + value;
				result[name] = value;
			}
			return result;
		}
	}
}

namespace NntpApp.util
{
	public static class FindLinkUtil
	{
		/// <summary>
		/// Finds the first web address in text: a span starting with "http://", "https://" or
		/// "www." up to the next blank. Returns its href ("http://" put before a bare "www.") with
		/// its position, or null when text has none.
		/// </summary>
		public static string FindLink(string text, out int startIndex, out int length) {
			startIndex = -1;
			foreach (string start in new string[] { "http://", "https://", "www." }) {
				int idx = text.IndexOf(start, System.StringComparison.OrdinalIgnoreCase);
				if (idx != -1 && (startIndex == -1 || idx < startIndex))
					startIndex = idx;
			}
			length = 0;
			if (startIndex == -1)
				return null;
			int end = startIndex;
			while (end < text.Length && !char.IsWhiteSpace(text[end]))
				end++;
			length = end - startIndex;
			string link = text.Substring(startIndex, length);
			if (link.StartsWith("www.", System.StringComparison.OrdinalIgnoreCase))
				return "http://" + link;
			return link;
		}
	}
}

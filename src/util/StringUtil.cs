namespace NntpApp.util
{
	public static class StringUtil
	{
		/// <summary>
		/// True for null or "".
		/// </summary>
		public static bool IsEmpty(this string s) {
			return s == null || s.Length == 0;
		}

		public static bool IsNotEmpty(string s) {
			return !IsEmpty(s);
		}

		/// <summary>
		/// The number in s, or defaultValue when s is not an int.
		/// </summary>
		public static int ToInt(string s, int defaultValue) {
			int value;
			if (int.TryParse(s, out value))
				return value;
			return defaultValue;
		}

		/// <summary>
		/// The lines of s, split at CR LF or LF.
		/// </summary>
		public static string[] SplitLines(string s) {
			return s.Replace("\r\n", "\n").Split('\n');
		}

		public static string Merge(string[] parts, string separator) {
			return string.Join(separator, parts);
		}
	}
}

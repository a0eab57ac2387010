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
		/// The number in s, or defaultValue when s is not a long.
		/// </summary>
		public static long ToLong(string s, long defaultValue) {
			long value;
			if (long.TryParse(s, out value))
				return value;
			return defaultValue;
		}

		/// <summary>
		/// The lines of s, split at "\r\n", "\n" or "\r"; none for null.
		/// </summary>
		public static string[] SplitLines(string s) {
			if (s == null)
				return new string[0];
			return s.Replace("\r\n", "\n").Split('\n', '\r');
		}

		public static string Merge(string[] parts, string separator) {
			return string.Join(separator, parts);
		}
	}
}

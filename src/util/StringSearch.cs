using System;

namespace NntpApp.util
{
	/// <summary>
	/// A search for texts that contain every word of the search text, ignoring case.
	/// </summary>
	public class StringSearch
	{
		private string[] words;

		private StringSearch(string[] words) {
			this.words = words;
		}

		/// <summary>
		/// Null when the search text has no word.
		/// </summary>
		public static StringSearch Parse(string searchText) {
			string[] words = searchText.ToLower().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			return words.Length == 0 ? null : new StringSearch(words);
		}

		public bool Search(string text) {
			text = text.ToLower();
			foreach (string word in words) {
				if (text.IndexOf(word, StringComparison.Ordinal) == -1)
					return false;
			}
			return true;
		}
	}
}

using System.Text.RegularExpressions;

namespace NntpApp.nntp {
	/// <summary>
	/// Derives a readable thread title from an article subject.
	/// </summary>
	public static class SubjectToTitle {
		/// <summary>
		/// "[01/12] - "My Album.part01.rar" yEnc (1/50)" gives "My Album": the quoted file name
		/// without its extensions is used when there is one; part counters and the yEnc marker are
		/// dropped.
		/// </summary>
		public static string Convert(string subject) {
			string title = subject;
			Match file = Regex.Match(title, "\"([^\"]+)\"");
			if(file.Success)
				title = Regex.Replace(file.Groups[1].Value, @"(\.(part\d+|vol\d+\+\d+))?\.[A-Za-z0-9]{2,4}$", "");
			title = Regex.Replace(title, @"[\[\(]\d+\s*/\s*\d+[\]\)]", " ");
			title = Regex.Replace(title, @"\byEnc\b", " ", RegexOptions.IgnoreCase);
			title = Regex.Replace(title, @"\s+", " ").Trim(' ', '-');
			return title.Length > 0 ? title : subject.Trim();
		}
	}
}

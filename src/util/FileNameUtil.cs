namespace NntpApp.util
{
	public static class FileNameUtil
	{
		/// <summary>
		/// The part after the last "/" or "\", whichever system the path comes from.
		/// </summary>
		public static string GetFilenameWithoutFolder(string path) {
			int idx = path.LastIndexOfAny(new char[] { '/', '\\' });
			return path.Substring(idx + 1);
		}
	}
}

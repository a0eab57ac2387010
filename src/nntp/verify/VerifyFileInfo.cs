namespace NntpApp.nntp.verify {
	/// <summary>
	/// A file of a verify (par2 or sfv) set.
	/// </summary>
	public class VerifyFileInfo {
		public string Filename;
		public long Size;
	}
}

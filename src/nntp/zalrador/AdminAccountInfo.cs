/*
 * Plain data holder with public fields and no behavior. Nothing in the class checks or links its
 * values to each other, such as BytesDownloaded and BytesRemaining.
 */
namespace NntpApp.nntp.zalrador {
	/// <summary>
	/// A user account as the admin sees it.
	/// </summary>
	public class AdminAccountInfo {
		public string Login;
		public bool FoundDatabase;
		public bool AllowRenameFilegroups;
		public bool AllowThumbnails;
		public bool ChatBanned;
		public string Role;
		public string PPType;
		public string PP;
		public string OS;
		public string Version;
		public bool TrialExpired;
		public bool FoundRadius;
		public bool RadiusEnabled;
		public bool Flatrate;
		public long BytesDownloaded;
		public long BytesRemaining;
	}
}

using System;
using System.Collections.Generic;
using NntpApp.util;

namespace NntpApp.nntp.update {
	/// <summary>
	/// One released program version as the update server describes it, with its change notes per
	/// language.
	/// </summary>
	public class UpdateVersionInfo {
		public string Version;
		public ReleaseType ReleaseType;
		public string UpdateURL;
		public int SetupSize;
		public string UpdateOnlyIfOlder;
		public DateTime Created;
		public DateTime LastModified;
		public ProgramVariant Variant;

		private Map<string, string> changes = new Map<string, string>();

		public void SetChangesForLanguage(string language, string text) {
			changes[language] = text;
		}

		public string GetChangesForLanguage(string language) {
			return changes[language];
		}

		public IEnumerable<string> GetLanguages() {
			return changes.Keys;
		}

		/// <summary>
		/// Version is higher than the running program's version.
		/// </summary>
		public bool IsNewerThanCurrentVersion {
			get { return new System.Version(Version) > new System.Version(PlatformSpecific.Instance.GetProgramVersion()); }
		}
	}
}

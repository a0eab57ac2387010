using NntpApp.nntp.zalrador;

namespace NntpApp.nntp {
	/// <summary>
	/// Filter for the newsgroups of one preset category.
	/// </summary>
	public class NewsgroupFilterCategory : NewsgroupFilter {
		public PresetGroupCategory Category;

		public NewsgroupFilterCategory(PresetGroupCategory category, string name) {
			Category = category;
			Name = name;
		}
	}
}

namespace NntpApp.nntp.zalrador {
	public static class NewsgroupWizardUtil {
		/// <summary>
		/// The category of the subscribed list named like the preset category; a new one is
		/// created when there is none.
		/// </summary>
		public static NewsgroupList.Category GetOrCreateCategory(PresetGroupCategory cat) {
			lock(NewsgroupList.Subscribed) {
				foreach(NewsgroupList.Category c in NewsgroupList.Subscribed.Categories)
					if(c.Name == cat.Name)
						return c;
				NewsgroupList.Category created = new NewsgroupList.Category();
				created.Name = cat.Name;
				NewsgroupList.Subscribed.Categories.Add(created);
				return created;
			}
		}
	}
}

using System.Collections.Generic;
using System.IO;
using NntpApp.util;

namespace NntpApp.nntp {
	/// <summary>
	/// A list of newsgroups with user categories. Subscribed is kept in newsgroups.txt in the
	/// config folder: the group names one a line, then each category as a "[name]" line followed
	/// by the names of the groups filed under it.
	/// </summary>
	public class NewsgroupList {
		public static NewsgroupList Subscribed = Load(Path.Combine(Program.CfgPath, "newsgroups.txt"));
		/// <summary>
		/// All groups known to the program, kept in memory only; nothing on the desktop fills it yet.
		/// </summary>
		public static NewsgroupList AllGroups = new NewsgroupList();

		public List<Newsgroup> Groups = new List<Newsgroup>();
		public List<Category> Categories = new List<Category>();
		private string file;

		public class Category {
			public string Name;
			public List<string> GroupNames = new List<string>();
		}

		public Newsgroup Find(string name) {
			lock(this) {
				foreach(Newsgroup group in Groups)
					if(group.Name == name)
						return group;
			}
			return null;
		}

		public bool Contains(Newsgroup group) {
			return Find(group.Name) != null;
		}

		public void Add(Newsgroup group) {
			lock(this) {
				Groups.Add(group);
				Save();
			}
		}

		/// <summary>
		/// Removes the group, and its name from every category.
		/// </summary>
		public void Remove(Newsgroup group) {
			lock(this) {
				Groups.Remove(group);
				foreach(Category cat in Categories)
					cat.GroupNames.Remove(group.Name);
				Save();
			}
		}

		public void AddGroupToCategory(Category cat, string groupName) {
			lock(this) {
				if(!cat.GroupNames.Contains(groupName))
					cat.GroupNames.Add(groupName);
				Save();
			}
		}

		public Set<string> GetNewsgroupNamesAssignedToCategories() {
			Set<string> names = new Set<string>();
			lock(this) {
				foreach(Category cat in Categories)
					foreach(string name in cat.GroupNames)
						names.Add(name);
			}
			return names;
		}

		private static NewsgroupList Load(string file) {
			NewsgroupList list = new NewsgroupList();
			list.file = file;
			if(!File.Exists(file))
				return list;

			Category cat = null;
			foreach(string line in File.ReadAllLines(file)) {
				string name = line.Trim();
				if(name.Length == 0)
					continue;
				if(name.StartsWith("[") && name.EndsWith("]")) {
					cat = new Category();
					cat.Name = name.Substring(1, name.Length - 2);
					list.Categories.Add(cat);
				} else if(cat != null) {
					cat.GroupNames.Add(name);
				} else {
					list.Groups.Add(new Newsgroup(name));
				}
			}
			return list;
		}

		private void Save() {
			List<string> lines = new List<string>();
			foreach(Newsgroup group in Groups)
				lines.Add(group.Name);
			foreach(Category cat in Categories) {
				lines.Add("[" + cat.Name + "]");
				lines.AddRange(cat.GroupNames);
			}
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllLines(file, lines.ToArray());
		}
	}
}

using System.Collections.Generic;

namespace NntpApp.util
{
	/// <summary>
	/// Unordered collection without duplicates; Add returns false for an item already present.
	/// </summary>
	public class Set<T> : HashSet<T>
	{
		public Set() {
		}

		public Set(IEnumerable<T> items) : base(items) {
		}
	}
}

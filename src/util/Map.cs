using System.Collections.Generic;

namespace NntpApp.util
{
	/// <summary>
	/// Dictionary whose indexer reads default(V), i.e. null for reference types, for a missing key.
	/// </summary>
	public class Map<K, V> : Dictionary<K, V>
	{
		public new V this[K key] {
			get {
				V value;
				TryGetValue(key, out value);
				return value;
			}
			set { base[key] = value; }
		}
	}
}

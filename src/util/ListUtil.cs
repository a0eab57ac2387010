using System.Collections.Generic;

namespace NntpApp.util
{
	public static class ListUtil
	{
		/// <summary>
		/// The first count items, or all of them when the list is shorter.
		/// </summary>
		public static IEnumerable<T> First<T>(int count, List<T> list) {
			for (int i = 0; i < count && i < list.Count; i++)
				yield return list[i];
		}

		public static bool Contains<T>(T[] array, T item) {
			return System.Array.IndexOf(array, item) != -1;
		}

		/// <summary>
		/// True for null or an empty list.
		/// </summary>
		public static bool IsEmpty<T>(this List<T> list) {
			return list == null || list.Count == 0;
		}
	}
}

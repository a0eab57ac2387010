using System;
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
			return Array.IndexOf(array, item) != -1;
		}

		/// <summary>
		/// True for null or an empty list.
		/// </summary>
		public static bool IsEmpty<T>(this List<T> list) {
			return list == null || list.Count == 0;
		}
		/// <summary>
		/// The items in order, in lists of size items; the last list may be shorter.
		/// </summary>
		public static List<List<T>> Split<T>(List<T> list, int size) {
			List<List<T>> result = new List<List<T>>();
			for (int i = 0; i < list.Count; i += size)
				result.Add(list.GetRange(i, Math.Min(size, list.Count - i)));
			return result;
		}
	}
}

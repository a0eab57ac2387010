using System;
using System.Collections.Generic;

namespace NntpApp.util
{
	/// <summary>
	/// Ascending order by the key from Get, then by the key from GetSecondary for equal keys. A null key
	/// sorts before any other key.
	/// </summary>
	public abstract class DelegateComparer<T> : IComparer<T>
	{
		public abstract IComparable Get(T item);

		/// <summary>
		/// Secondary key; none by default.
		/// </summary>
		public virtual IComparable GetSecondary(T item) {
			return null;
		}

		public int Compare(T a, T b) {
			int result = CompareKeys(Get(a), Get(b));
			if (result == 0)
				result = CompareKeys(GetSecondary(a), GetSecondary(b));
			return result;
		}

		private static int CompareKeys(IComparable a, IComparable b) {
			if (a == null)
				return b == null ? 0 : -1;
			if (b == null)
				return 1;
			return a.CompareTo(b);
		}
	}
}

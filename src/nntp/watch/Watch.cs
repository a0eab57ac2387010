using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.nntp.watch
{
	/// <summary>Watch represents a saved search that gets executed periodically
	/// in order to search for new matches. A Watch has a unique auto-generated WatchID,
	/// is applied to a Category such as alt.binaries.multimedia, and has QueryStr
	/// containing one or multiple Google-style search words.
	/// If Enabled is true, this Watch will be executed periodically.
	/// Name may be the same as the query string, or an individualized name for this Watch.
	/// </summary>
	public class Watch
	{
		public long WatchID;
		public string Category, QueryStr;
		public bool Enabled;
		public string Name;
		/// <summary>MaxResults is the maximum number of results until this
		/// Watch stops looking deeper into the past. Usually (and by default) it is zero,
		/// which means unlimited.</summary>
		public int MaxResults;
		public DateTime ValidUntil;

		public override string ToString()
		{
			// Lists show Name; this returns null when no Name is set.
			return Name;
		}
	}
}

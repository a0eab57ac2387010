using System.Collections.Generic;
using NntpApp.nntp.zalrador;
using NntpApp.util;

namespace NntpApp.web
{
	/// <summary>
	/// What the web interface has fetched from the service and keeps while the program runs.
	/// </summary>
	public class WebCache
	{
		public static WebCache Instance { get; } = new WebCache();

		private Map<long, List<Comment>> comments = new Map<long, List<Comment>>();

		/// <summary>
		/// The comments of the filegroup, or null when not fetched yet.
		/// </summary>
		public List<Comment> GetFilegroupComments(long filegroupID) {
			lock (comments)
				return comments[filegroupID];
		}

		public void SetFilegroupComments(long filegroupID, List<Comment> list) {
			lock (comments)
				comments[filegroupID] = list;
		}
	}
}

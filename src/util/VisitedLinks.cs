namespace NntpApp.util
{
	/// <summary>
	/// The links the user has followed while the program runs, so they can be shown in another
	/// colour.
	/// </summary>
	public class VisitedLinks
	{
		public static readonly VisitedLinks Instance = new VisitedLinks();

		private Set<string> links = new Set<string>();

		private VisitedLinks() {
		}

		public void SetVisited(string link) {
			lock (links)
				links.Add(link);
		}

		public bool IsVisited(string link) {
			lock (links)
				return links.Contains(link);
		}
	}
}

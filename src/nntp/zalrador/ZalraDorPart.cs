namespace NntpApp.nntp.zalrador {
	/// <summary>
	/// Description of ZalraDorPart.
	/// </summary>
	public class ZalraDorPart {
		public ZalraDorPart() {
		}

		/// <summary>
		/// Plain data holder. Nothing here checks the values.
		/// </summary>
		public int		PartNum;
		public string	MessageID;
		public int		Size;
	}
}

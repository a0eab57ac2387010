namespace NntpApp.util.layout
{
	/// <summary>
	/// Indents the following lines by Left pixels and keeps Right pixels free at the right, until
	/// its ElMarginEnd. Margins add up.
	/// </summary>
	public class ElMargin : Element
	{
		internal int Left;
		internal int Right;

		public ElMargin(int margin) : this(margin, margin) {
		}

		public ElMargin(int left, int right) {
			Left = left;
			Right = right;
		}

		internal override void Place(LayoutControl.Flow flow) {
			flow.Left += Left;
			flow.Right += Right;
			if (flow.LineEmpty)
				flow.X = flow.Left;
		}
	}
}

namespace NntpApp.util.layout
{
	/// <summary>
	/// Ends the given margin for the lines that follow.
	/// </summary>
	public class ElMarginEnd : Element
	{
		private ElMargin margin;

		public ElMarginEnd(ElMargin margin) {
			this.margin = margin;
		}

		internal override void Place(LayoutControl.Flow flow) {
			flow.Left -= margin.Left;
			flow.Right -= margin.Right;
		}
	}
}

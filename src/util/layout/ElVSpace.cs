namespace NntpApp.util.layout
{
	/// <summary>
	/// Ends the line and leaves height pixels of space below it.
	/// </summary>
	public class ElVSpace : Element
	{
		private int height;

		public ElVSpace(int height) {
			this.height = height;
		}

		internal override void Place(LayoutControl.Flow flow) {
			flow.NewLine(0);
			flow.Y += height;
		}
	}
}

namespace NntpApp.util.layout
{
	/// <summary>
	/// One part of the content of a LayoutControl, placed in order from left to right and top to
	/// bottom.
	/// </summary>
	public abstract class Element
	{
		/// <summary>
		/// What this element contributes when the content is copied as text; null for nothing.
		/// </summary>
		public string ToTextStr { get; set; }

		internal abstract void Place(LayoutControl.Flow flow);
	}
}

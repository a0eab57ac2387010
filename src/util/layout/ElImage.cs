using System.Drawing;

namespace NntpApp.util.layout
{
	/// <summary>
	/// An image in the line, followed by spacing pixels of space.
	/// </summary>
	public class ElImage : Element
	{
		internal Image Image;
		private bool newLine;
		private int spacing;

		public VAlignEnum VAlign { get; set; }

		/// <summary>
		/// With newLine the line ends after the image.
		/// </summary>
		public ElImage(Image image, bool newLine, int spacing) {
			Image = image;
			this.newLine = newLine;
			this.spacing = spacing;
		}

		internal override void Place(LayoutControl.Flow flow) {
			if (!flow.LineEmpty && flow.X + Image.Width > flow.Limit)
				flow.Wrap();
			flow.Add(this, null, Image.Width, Image.Height);
			flow.X += spacing;
			if (newLine)
				flow.NewLine(0);
		}
	}
}

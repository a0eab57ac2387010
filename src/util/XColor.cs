namespace NntpApp.util
{
	/// <summary>
	/// An RGB colour, each part 0-255.
	/// </summary>
	public struct XColor
	{
		public int R;
		public int G;
		public int B;

		public static XColor FromArgb(int r, int g, int b) {
			XColor c;
			c.R = r;
			c.G = g;
			c.B = b;
			return c;
		}
	}
}

/*
 * Holds an RGB colour as three public int fields; the named colours are built once through
 * FromArgb.
 */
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

		public static readonly XColor Black = FromArgb(0, 0, 0);
		public static readonly XColor DarkBlue = FromArgb(0, 0, 139);
		public static readonly XColor DarkRed = FromArgb(139, 0, 0);
		public static readonly XColor DarkGreen = FromArgb(0, 100, 0);

		/// <summary>
		/// Stores the values as given, with no check against 0-255.
		/// </summary>
		public static XColor FromArgb(int r, int g, int b) {
			XColor c;
			c.R = r;
			c.G = g;
			c.B = b;
			return c;
		}
	}
}

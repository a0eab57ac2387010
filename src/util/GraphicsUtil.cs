using System;
using System.Drawing;

namespace NntpApp.util
{
	public static class GraphicsUtil
	{
		/// <summary>
		/// Width of text in pixels, rounded up.
		/// </summary>
		public static int MeasureString(Graphics g, Font font, string text) {
			return (int)Math.Ceiling(g.MeasureString(text, font).Width);
		}

		/// <summary>
		/// Packs a colour as 0xRRGGBB.
		/// </summary>
		public static int EncodeColor(XColor c) {
			return (c.R << 16) | (c.G << 8) | c.B;
		}

		public static XColor DecodeColor(int encoded) {
			return XColor.FromArgb((encoded >> 16) & 0xFF, (encoded >> 8) & 0xFF, encoded & 0xFF);
		}
	}
}

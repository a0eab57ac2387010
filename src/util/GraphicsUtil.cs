namespace NntpApp.util
{
	public static class GraphicsUtil
	{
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

using System.Drawing;

namespace NntpApp.util
{
	public static class ZalraDorColors
	{
		/// <summary>
		/// Background of the program's forms and panels.
		/// </summary>
		public static Color Control {
			get { return Color.FromArgb(236, 238, 244); }
		}
	}
}

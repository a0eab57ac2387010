/*
 * Loads each shared image once, the first time the class is used, from the assembly's embedded
 * images through ResourceData. Every window gets the same Image object, so disposing one would
 * affect every window that shows it.
 */
using System.Drawing;

namespace NntpApp.util
{
	/// <summary>
	/// Small images shared by several windows.
	/// </summary>
	public static class Images
	{
		public static readonly Image Newsgroup = Load("newsgroup.png");
		public static readonly Image CheckboxOn = Load("checkbox_on.png");
		public static readonly Image CheckboxOff = Load("checkbox_off.png");
		public static readonly Image BulletRed = Load("bullet_red.png");
		public static readonly Image BulletBlue = Load("bullet_blue.png");
		public static readonly Image BulletGreen = Load("bullet_green.png");
		public static readonly Image BulletYellow = Load("bullet_yellow.png");
		public static readonly Image FlagEN = Load("flag_en.png");
		public static readonly Image FlagDE = Load("flag_de.png");
		public static readonly Image FlagFR = Load("flag_fr.png");
		public static readonly Image FlagES = Load("flag_es.png");
		public static readonly Image NZB = Load("nzb.png");
		public static readonly Image Image = Load("image.png");
		public static readonly Image Search = Load("search.png");

		/// <summary>
		/// A name with no embedded file leaves its field null, because CreateImage returns null
		/// when the resource stream is missing.
		/// </summary>
		private static Image Load(string name) {
			return ResourceData.Instance.CreateImage(name);
		}
	}
}

using System.Drawing;
using System.IO;
using System.Reflection;

namespace NntpApp.util
{
	/// <summary>
	/// The images embedded from resources/images.
	/// </summary>
	public class ResourceData
	{
		public static readonly ResourceData Instance = new ResourceData();

		private ResourceData() {
		}

		/// <summary>
		/// A new image from resources/images/fileName, or null when there is no such file.
		/// </summary>
		public Image CreateImage(string fileName) {
			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("NntpApp.resources.images." + fileName)) {
				if (stream == null)
					return null;
				using (Image image = Image.FromStream(stream))
					return new Bitmap(image);
			}
		}
	}
}

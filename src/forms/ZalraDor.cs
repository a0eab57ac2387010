using System.Windows.Forms;

namespace NntpApp.forms {
	/// <summary>
	/// The main window.
	/// </summary>
	public class ZalraDor : Form {
		public static ZalraDor Instance;

		public ZalraDor() {
			Instance = this;
		}
	}
}

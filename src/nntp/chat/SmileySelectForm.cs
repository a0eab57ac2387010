/*
 * Shows one button per smiley image in a grid five columns wide. Each button's handler captures
 * its own code, raises SmileySelected with it, and then closes the form. Escape closes the form
 * without raising anything.
 */
using System.Drawing;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.util;

namespace NntpApp.nntp.chat {
	/// <summary>
	/// The smileys as buttons; a click raises SmileySelected with the smiley's code and closes the
	/// window.
	/// </summary>
	public class SmileySelectForm : Form {
		public delegate void SmileySelectedDlg(string code);

		public event SmileySelectedDlg SmileySelected;

		private static XResource resources = new XResource("Smiley Select");

		private const int Columns = 5;
		private const int Cell = 28;

		public SmileySelectForm() {
			Text = resources.Title;
			Icon = ZalraDor.AppIcon;
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			StartPosition = FormStartPosition.CenterScreen;
			ShowInTaskbar = false;
			int i = 0;
			foreach (Image image in Smiley.Instance.GetImages()) {
				string code = Smiley.Instance.GetCodeByImage(image);
				Button button = new Button();
				button.Name = "smiley" + (i + 1);
				button.Image = image;
				// Cell i sits at column i % 5 and row i / 5, inside a 4-pixel margin; i = 7 gives
				// x 60 and y 32.
				button.SetBounds(4 + (i % Columns) * Cell, 4 + (i / Columns) * Cell, Cell - 2, Cell - 2);
				button.Click += delegate {
					if (SmileySelected != null)
						SmileySelected(code);
					Close();
				};
				Controls.Add(button);
				i++;
			}
			// The row count rounds up: 12 smileys need (12 + 4) / 5 = 3 rows, which is a client
			// height of 92.
			ClientSize = new Size(8 + Columns * Cell, 8 + (i + Columns - 1) / Columns * Cell);
			KeyPreview = true;
			KeyDown += delegate(object sender, KeyEventArgs e) {
				if (e.KeyCode == Keys.Escape)
					Close();
			};
			WinUtil.InitColors(this);
		}
	}
}

using System;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.controls
{
	/// <summary>
	/// Previous and next buttons; the mouse's back and forward buttons over the controls given to
	/// AddHandler work as well.
	/// </summary>
	public class NavigationButton : UserControl, MouseXButtonListener
	{
		private static XResource resources = new XResource("Thumbnails");

		private Button buttonPrevious = new Button();
		private Button buttonNext = new Button();

		public event EventHandler PreviousClicked;
		public event EventHandler NextClicked;

		public NavigationButton() {
			buttonPrevious.Name = "buttonPrevious";
			buttonPrevious.Text = resources.GetString("previous");
			buttonPrevious.FlatStyle = FlatStyle.System;
			buttonPrevious.SetBounds(0, 0, 78, 23);
			buttonPrevious.Click += delegate { OnMouseXButton(true, false); };
			buttonNext.Name = "buttonNext";
			buttonNext.Text = resources.GetString("next");
			buttonNext.FlatStyle = FlatStyle.System;
			buttonNext.SetBounds(80, 0, 78, 23);
			buttonNext.Click += delegate { OnMouseXButton(false, true); };
			Controls.Add(buttonPrevious);
			Controls.Add(buttonNext);
		}

		/// <summary>
		/// The back button (X1) of the mouse over c goes to the previous page, the forward button
		/// (X2) to the next.
		/// </summary>
		public void AddHandler(Control c) {
			c.MouseUp += delegate(object sender, MouseEventArgs e) {
				if (e.Button == MouseButtons.XButton1 || e.Button == MouseButtons.XButton2)
					OnMouseXButton(e.Button == MouseButtons.XButton1, e.Button == MouseButtons.XButton2);
			};
		}

		/// <summary>
		/// A disabled button's direction does nothing.
		/// </summary>
		public void OnMouseXButton(bool isX1, bool isX2) {
			if (isX1 && buttonPrevious.Enabled && PreviousClicked != null)
				PreviousClicked(this, EventArgs.Empty);
			if (isX2 && buttonNext.Enabled && NextClicked != null)
				NextClicked(this, EventArgs.Empty);
		}

		public void SetPreviousEnabled(bool enabled) {
			buttonPrevious.Enabled = enabled;
		}

		public void SetNextEnabled(bool enabled) {
			buttonNext.Enabled = enabled;
		}
	}
}

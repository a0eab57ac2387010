/*
 * Shows a fixed-size window with a label, a one-line text box filled with a default, and OK and
 * Cancel buttons. OK passes the current text to the caller's delegate, and the window closes only
 * when that delegate returns true, so the caller can reject the input and leave the window open.
 * Cancel and Escape close it without calling the delegate.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.forms {
	/// <summary>
	/// Asks for one line of text; OK hands it to the action and closes the window when the action
	/// returns true.
	/// </summary>
	public class InputTextForm : Form {
		public delegate bool DoActionDelegate(string text);

		private static XResource resources = new XResource("Input Text");

		private DoActionDelegate action;

		protected Label label = new Label();
		protected TextBox textBox = new TextBox();
		protected Button buttonOK = new Button();
		protected Button buttonCancel = new Button();

		public InputTextForm(string title, string labelText, string defaultText, DoActionDelegate action) {
			this.action = action;
			Text = title;
			Icon = ZalraDor.AppIcon;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(420, 100);

			label.Name = "label";
			label.Text = labelText;
			label.SetBounds(10, 10, 400, 18);
			textBox.Name = "textBox";
			textBox.Text = defaultText;
			textBox.SetBounds(10, 30, 400, 20);
			buttonOK.Name = "buttonOK";
			buttonOK.Text = resources.OK;
			buttonOK.SetBounds(250, 64, 75, 25);
			buttonOK.Click += buttonOK_Click;
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Text = resources.Cancel;
			buttonCancel.SetBounds(335, 64, 75, 25);
			// Setting DialogResult alone does not close a window opened with Show, so the Click
			// handler also calls Close.
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Click += delegate { Close(); };
			Controls.AddRange(new Control[] { label, textBox, buttonOK, buttonCancel });
			// Enter in the text box presses OK, so that input also passes through the action's
			// check.
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			WinUtil.InitColors(this);
		}

		private void buttonOK_Click(object sender, EventArgs e) {
			// On false the window stays open with the typed text, so the user can correct it and
			// press OK again.
			if (action(textBox.Text))
				Close();
		}
	}
}

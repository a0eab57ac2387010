using System;
using System.Windows.Forms;

namespace NntpApp.controls
{
	/// <summary>
	/// A text box for a search; SearchTextChanged is raised on every change of the text.
	/// </summary>
	public class SearchTextControl : UserControl
	{
		private TextBox textBox = new TextBox();

		public event EventHandler SearchTextChanged;

		public SearchTextControl() {
			textBox.Dock = DockStyle.Fill;
			textBox.TextChanged += delegate {
				if (SearchTextChanged != null)
					SearchTextChanged(this, EventArgs.Empty);
			};
			Controls.Add(textBox);
		}

		public override string Text {
			get { return textBox.Text; }
			set { textBox.Text = value; }
		}

		public int SelectionStart {
			get { return textBox.SelectionStart; }
			set { textBox.SelectionStart = value; }
		}

		protected override void OnGotFocus(EventArgs e) {
			base.OnGotFocus(e);
			textBox.Focus();
		}
	}
}

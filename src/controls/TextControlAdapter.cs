namespace NntpApp.controls
{
	/// <summary>
	/// Lets another control type into a search box.
	/// </summary>
	public class TextControlAdapter
	{
		private SearchTextControl control;

		private TextControlAdapter(SearchTextControl control) {
			this.control = control;
		}

		public static TextControlAdapter New(SearchTextControl control) {
			return new TextControlAdapter(control);
		}

		/// <summary>
		/// Appends a typed character to the box's text, or removes the last one for backspace,
		/// and moves the focus to the box. Other control characters are ignored.
		/// </summary>
		internal void Type(char c) {
			string text = control.Text;
			if (c == '\b') {
				if (text.Length > 0)
					control.Text = text.Substring(0, text.Length - 1);
			} else if (!char.IsControl(c)) {
				control.Text = text + c;
			} else {
				return;
			}
			control.SelectionStart = control.Text.Length;
			control.Focus();
		}
	}
}

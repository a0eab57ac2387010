using NntpApp.forms;
using NntpApp.util;

namespace NntpApp.nntp.zalrador {
	/// <summary>
	/// Asks for a thread's new title; OK stays disabled while the text is no valid name.
	/// </summary>
	public class RenameThreadForm : InputTextForm {
		private static XResource resources = new XResource("Rename Thread");

		public RenameThreadForm(Filegroup thread)
			: base(resources.Title, resources["label"], thread.Title, delegate(string name) {
				ZalraDorThreadRename.Rename(thread, thread.Title, name);
				return true;
			}) {
			textBox.TextChanged += delegate { buttonOK.Enabled = ZalraDorThreadRename.IsValidName(textBox.Text); };
			buttonOK.Enabled = ZalraDorThreadRename.IsValidName(textBox.Text);
		}
	}
}

using System.Windows.Forms;

namespace NntpApp.forms {
	/// <summary>
	/// A search tab of the main window.
	/// </summary>
	public abstract class SearchPanel : UserControl {
		/// <summary>
		/// Runs the search for the text in the search box.
		/// </summary>
		public abstract void CmdStartSearch();

		/// <summary>
		/// The tab has been brought to the front.
		/// </summary>
		public abstract void CmdSelected();

		public abstract string GetSearchText();

		public abstract void SetSearchText(string text);

		/// <summary>
		/// The box that holds the search text.
		/// </summary>
		protected abstract Control SearchBox { get; }

		/// <summary>
		/// Return in the tab's search box runs the search.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData) {
			if (keyData != Keys.Return || !SearchBox.ContainsFocus)
				return base.ProcessDialogKey(keyData);
			CmdStartSearch();
			return true;
		}

		/// <summary>
		/// Records the search about to run: the tab shows its text as title.
		/// </summary>
		protected void SetSearch(string searchText) {
			ZalraDor.Instance.SetTabTitle(this, searchText);
		}
	}
}

/*
 * Lays out four fixed-size buttons side by side and forwards each click to the matching method of
 * an ArticleCommands object given later. The buttons start disabled, and only the handler added in
 * SetArticleCommands enables them, so a click reaches commands only after it is set and while
 * something is selected.
 */
using System.Windows.Forms;
using NntpApp.nntp.zalrador;
using NntpApp.util;

namespace NntpApp.controls
{
	/// <summary>
	/// Buttons for the thumbnails selected in a thumbnail view: their thread's thumbnails, the
	/// thread's files, download, delete.
	/// </summary>
	public class ImageButtonBar : UserControl
	{
		private static XResource resources = new XResource("Thumbnails");

		private Button buttonThread = new Button();
		private Button buttonFiles = new Button();
		private Button buttonDownload = new Button();
		private Button buttonDelete = new Button();
		private ArticleCommands commands;

		public ImageButtonBar() {
			int x = 0;
			foreach (Button b in new Button[] { buttonThread, buttonFiles, buttonDownload, buttonDelete }) {
				b.FlatStyle = FlatStyle.System;
				b.Enabled = false;
				// Each button is 120 pixels wide at a 124-pixel step, which leaves 4 pixels
				// between them: x is 0, 124, 248 and 372.
				b.SetBounds(x, 0, 120, 23);
				x += 124;
				Controls.Add(b);
			}
			buttonThread.Name = "buttonThread";
			buttonThread.Text = resources.GetString("thread_thumbnails");
			buttonThread.Click += delegate { commands.OpenThread(); };
			buttonFiles.Name = "buttonFiles";
			buttonFiles.Text = resources.GetString("thread_files");
			buttonFiles.Click += delegate { commands.ShowFiles(); };
			buttonDownload.Name = "buttonDownload";
			buttonDownload.Text = resources.GetString("download");
			buttonDownload.Click += delegate { commands.Download(); };
			buttonDelete.Name = "buttonDelete";
			buttonDelete.Text = resources.GetString("delete");
			buttonDelete.Click += delegate { commands.Delete(); };
		}

		/// <summary>
		/// The buttons act on these commands and are enabled while thumbnails are selected.
		/// </summary>
		public void SetArticleCommands(ArticleCommands commands) {
			this.commands = commands;
			// The state is recomputed from the current selection on every change, so deselecting
			// everything disables all four buttons again.
			commands.SelectionChanged += delegate {
				bool any = commands.Selected.Count > 0;
				buttonThread.Enabled = any;
				buttonFiles.Enabled = any;
				// Download also needs DownloadAllowed, read afresh at each selection change.
				buttonDownload.Enabled = any && ZalraDorPermission.DownloadAllowed;
				buttonDelete.Enabled = any;
			};
		}
	}
}

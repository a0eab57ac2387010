using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.nntp.chat;
using NntpApp.util;

namespace NntpApp.nntp.config {
	/// <summary>
	/// The settings dialog; each tab is one settings target.
	/// </summary>
	public class ConfigForm : Form {
		private static XResource resources = new XResource("Config");

		private TabControl tabs = new TabControl();
		private Button buttonOK = new Button();
		private Button buttonCancel = new Button();

		/// <summary>
		/// Shows the dialog at the tab of target and keeps what the user enters on OK.
		/// </summary>
		public static void DoShow(ConfigTarget target) {
			using (ConfigForm form = new ConfigForm()) {
				foreach (TabPage page in form.tabs.TabPages) {
					if (((IConfigTargetTab)page).GetConfigTarget() == target)
						form.tabs.SelectedTab = page;
				}
				form.ShowDialog(ZalraDor.Instance);
			}
		}

		public ConfigForm() {
			Text = resources.Title;
			Icon = ZalraDor.AppIcon;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(420, 180);
			tabs.SetBounds(8, 8, 404, 128);
			tabs.TabPages.Add(new NicknameTab());
			buttonOK.Text = resources.OK;
			buttonOK.SetBounds(256, 146, 75, 25);
			buttonOK.Click += buttonOK_Click;
			buttonCancel.Text = resources.Cancel;
			buttonCancel.SetBounds(337, 146, 75, 25);
			buttonCancel.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { tabs, buttonOK, buttonCancel });
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			WinUtil.InitColors(this);
		}

		private void buttonOK_Click(object sender, EventArgs e) {
			foreach (TabPage page in tabs.TabPages)
				((NicknameTab)page).Save();
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// The nickname shown with the user's chat messages and comments.
		/// </summary>
		private class NicknameTab : TabPage, IConfigTargetTab {
			private TextBox textBoxNickname = new TextBox();

			public NicknameTab() {
				Text = resources["tab_nickname"];
				Label label = new Label();
				label.Text = resources["labelNickname"];
				label.SetBounds(8, 12, 380, 18);
				textBoxNickname.Name = "textBoxNickname";
				textBoxNickname.MaxLength = 20;
				textBoxNickname.SetBounds(8, 34, 200, 20);
				textBoxNickname.Text = ChatUtil.GetNickname() ?? "";
				Controls.Add(label);
				Controls.Add(textBoxNickname);
			}

			public ConfigTarget GetConfigTarget() {
				return ConfigTarget.Nickname;
			}

			public void Save() {
				ChatUtil.SetNickname(textBoxNickname.Text.Trim());
			}
		}
	}
}

/*
 * Builds a fixed-size modal settings dialog with one tab for the chat nickname and one for the
 * service account. Each tab reads its current values from the settings when it is constructed.
 * DoShow opens the dialog on the tab whose GetConfigTarget matches the requested target. OK makes
 * both tabs write back through their Save methods, nickname first, and then closes the dialog;
 * Cancel closes it without saving anything.
 */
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
		private NicknameTab nicknameTab = new NicknameTab();
		private AccountTab accountTab = new AccountTab();
		private Button buttonOK = new Button();
		private Button buttonCancel = new Button();

		/// <summary>
		/// Shows the dialog at the tab of target and keeps what the user enters on OK.
		/// </summary>
		public static void DoShow(ConfigTarget target) {
			using (ConfigForm form = new ConfigForm()) {
				foreach (TabPage page in form.tabs.TabPages) {
					// The cast holds because only the two nested tabs are added. With no match,
					// the first tab stays selected.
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
			tabs.TabPages.Add(nicknameTab);
			tabs.TabPages.Add(accountTab);
			buttonOK.Text = resources.OK;
			buttonOK.SetBounds(256, 146, 75, 25);
			buttonOK.Click += buttonOK_Click;
			buttonCancel.Text = resources.Cancel;
			buttonCancel.SetBounds(337, 146, 75, 25);
			// This DialogResult alone closes the modal dialog, and no Save runs.
			buttonCancel.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { tabs, buttonOK, buttonCancel });
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			WinUtil.InitColors(this);
		}

		private void buttonOK_Click(object sender, EventArgs e) {
			nicknameTab.Save();
			accountTab.Save();
			// Setting DialogResult closes the modal dialog, which happens only after both tabs
			// have saved.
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
				label.SetBounds(8, 8, 380, 32);
				textBoxNickname.Name = "textBoxNickname";
				// This matches the 20-character upper bound that ChatUtil.IsValidNickname checks;
				// the lower bound and the no-space rule are not enforced here.
				textBoxNickname.MaxLength = 20;
				textBoxNickname.SetBounds(8, 44, 200, 20);
				textBoxNickname.Text = ChatUtil.GetNickname() ?? "";
				Controls.Add(label);
				Controls.Add(textBoxNickname);
			}

			public ConfigTarget GetConfigTarget() {
				return ConfigTarget.Nickname;
			}

			public void Save() {
				// An empty box stores an empty string, which GetNickname reads back as no
				// nickname.
				ChatUtil.SetNickname(textBoxNickname.Text.Trim());
			}
		}

		/// <summary>
		/// The login and the password of the service account; a changed account is checked at once.
		/// </summary>
		private class AccountTab : TabPage, IConfigTargetTab {
			private TextBox textBoxLogin = new TextBox();
			private TextBox textBoxPassword = new TextBox();

			public AccountTab() {
				Text = resources["tab_account"];
				AddField("labelLogin", textBoxLogin, AppConfig.Instance.GetLogin(), 12);
				AddField("labelPassword", textBoxPassword, AppConfig.Instance.GetPassword(), 40);
				textBoxPassword.UseSystemPasswordChar = true;
			}

			private void AddField(string key, TextBox box, string value, int y) {
				Label label = new Label();
				label.Text = resources[key];
				label.SetBounds(8, y + 3, 100, 18);
				// The box name is derived from the label key, so labelLogin gives textBoxLogin.
				box.Name = key.Replace("label", "textBox");
				box.SetBounds(112, y, 200, 20);
				box.Text = value;
				Controls.Add(label);
				Controls.Add(box);
			}

			public ConfigTarget GetConfigTarget() {
				return ConfigTarget.Account;
			}

			public void Save() {
				string login = textBoxLogin.Text.Trim();
				// The login is compared trimmed and the password as typed. When neither differs,
				// nothing is written and no account check runs.
				if (login == AppConfig.Instance.GetLogin() && textBoxPassword.Text == AppConfig.Instance.GetPassword())
					return;
				AppConfig.Instance.SetString("Account.Login", login);
				AppConfig.Instance.SetString("Account.Password", textBoxPassword.Text);
				AppConfig.Instance.Save();
				// Wakes the account status thread, so the new login is checked at once instead of
				// after its ten-minute wait.
				zalrador.AccountStatusUpdater.Instance.CheckNow();
			}
		}
	}
}

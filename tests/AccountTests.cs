/*
 * Opens the settings dialog from the main window's Tools menu and uses a timer to fill in the
 * login and password and accept. It then checks that config.txt holds the account, that the
 * refused sign-in brings up the invalid-account window and an account status text, and that
 * entering empty fields resets that status to null. SetAccount(false) runs before and in finally,
 * so no account outlives the test.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.nntp.config;
using NntpApp.nntp.zalrador;
using Xunit;
using static NntpApp.Tests.DownloadSetup;

namespace NntpApp.Tests {
	[Collection("UI")]
	public class AccountTests {
		[Fact]
		public void AnAccountEnteredInTheSettingsIsSavedCheckedAtOnceAndItsRefusalShownUntilItIsCleared() {
			Ui.Run(() => {
				SetAccount(false);
				ZalraDorStatus.Instance.SetAccountStatus(null);
				ZalraDor main = new ZalraDor();
				main.Show();
				// The login has spaces around it, while the check on config.txt expects "tester",
				// so the saved login is trimmed.
				string login = " tester ", password = "secret";
				// The dialog is filled from timer ticks because config.txt is read right after
				// PerformClick returns, and by then the dialog must already have been accepted.
				Timer timer = new Timer { Interval = 200 };
				timer.Tick += delegate {
					ConfigForm form = Application.OpenForms.OfType<ConfigForm>().FirstOrDefault();
					if (form != null) {
						Ui.Find<TextBox>(form, "textBoxLogin").Text = login;
						Ui.Find<TextBox>(form, "textBoxPassword").Text = password;
						form.AcceptButton.PerformClick();
					}
				};
				timer.Start();
				try {
					ToolStripMenuItem tools = Ui.All<MenuStrip>(main).First().Items.Cast<ToolStripMenuItem>().First(i => i.Text == "&Tools");
					ToolStripItem settings = tools.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "&Settings...");
					settings.PerformClick();
					string config = File.ReadAllText(Path.Combine(Program.CfgPath, "config.txt")).Replace("\r", "");
					Assert.Contains("Account.Login=tester\n", config);
					Assert.Contains("Account.Password=secret\n", config);
					Assert.True(Ui.WaitFor(() => Application.OpenForms.OfType<InfoAccountInvalidForm>().Any()));
					Application.OpenForms.OfType<InfoAccountInvalidForm>().Single().Close();
					Assert.True(Ui.WaitFor(() => ZalraDorStatus.Instance.GetStatistics().AccountStatus == "Login failed. Please check your login and password."));

					// The tick handler reads these captured variables, so the second click on
					// Settings enters two empty strings.
					login = password = "";
					settings.PerformClick();
					Assert.True(Ui.WaitFor(() => ZalraDorStatus.Instance.GetStatistics().AccountStatus == null));
				} finally {
					timer.Stop();
					SetAccount(false);
				}
				main.Close();
			});
		}
	}
}

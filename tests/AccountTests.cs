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
		public void AnAccountEnteredInTheSettingsIsSavedCheckedAtOnceAndItsRefusalShown() {
			Ui.Run(() => {
				SetAccount(false);
				ZalraDorStatus.Instance.SetAccountStatus(null);
				ZalraDor main = new ZalraDor();
				main.Show();
				Timer timer = new Timer { Interval = 200 };
				timer.Tick += delegate {
					ConfigForm form = Application.OpenForms.OfType<ConfigForm>().FirstOrDefault();
					if (form != null) {
						timer.Stop();
						Ui.Find<TextBox>(form, "textBoxLogin").Text = " tester ";
						Ui.Find<TextBox>(form, "textBoxPassword").Text = "secret";
						form.AcceptButton.PerformClick();
					}
				};
				timer.Start();
				try {
					ToolStripMenuItem tools = Ui.All<MenuStrip>(main).First().Items.Cast<ToolStripMenuItem>().First(i => i.Text == "&Tools");
					tools.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "&Settings...").PerformClick();
					string config = File.ReadAllText(Path.Combine(Program.CfgPath, "config.txt")).Replace("\r", "");
					Assert.Contains("Account.Login=tester\n", config);
					Assert.Contains("Account.Password=secret\n", config);
					Assert.True(Ui.WaitFor(() => Application.OpenForms.OfType<InfoAccountInvalidForm>().Any()));
					Application.OpenForms.OfType<InfoAccountInvalidForm>().Single().Close();
					Assert.True(Ui.WaitFor(() => ZalraDorStatus.Instance.GetStatistics().AccountStatus == "Login failed. Please check your login and password."));
				} finally {
					SetAccount(false);
				}
				main.Close();
			});
		}
	}
}

using System.Linq;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.nntp.zalrador;
using Xunit;

namespace NntpApp.Tests {
	[Collection("UI")]
	public class TrialAccountTests {
		[Fact]
		public void CreateStaysDisabledForInvalidAddressesAndTheRefusalIsShown() {
			Ui.Run(() => {
				ZalraDor main = new ZalraDor();
				main.Show();
				using (ZalraDorTrialAccountForm form = new ZalraDorTrialAccountForm()) {
					form.Show();
					TextBox mail = Ui.Find<TextBox>(form, "textBoxEMail");
					Button create = Ui.Find<Button>(form, "buttonOK");
					Assert.False(create.Enabled);
					foreach (string bad in new[] { "user", "user@example", "us er@example.org", "a@b@example.org", "" }) {
						mail.Text = bad;
						Assert.False(create.Enabled, bad);
					}
					mail.Text = "user@example.org";
					Assert.True(create.Enabled);

					string shown = null;
					Timer timer = new Timer { Interval = 200 };
					timer.Tick += delegate {
						Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != main && f != form);
						if (box != null) {
							shown = string.Join("|", Ui.All<Control>(box).Select(c => c.Text)) + "|" + box.Text;
							timer.Stop();
							box.Close();
						}
					};
					timer.Start();
					create.PerformClick();
					Assert.EndsWith("|Trial account refused", shown);
					Assert.True(create.Enabled);
					Assert.True(form.Visible);
				}
				main.Close();
			});
		}
	}
}

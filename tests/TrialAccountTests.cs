/*
 * Checks the trial account form: Create stays disabled until the address is valid. A refusal from
 * the stub is shown in a message box, and the form stays open with Create enabled again.
 */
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
					// The field starts empty, so Create starts disabled.
					Assert.False(create.Enabled);
					// Each of these is rejected: no "@", no dot after "@", a space, two "@" signs,
					// and empty text.
					foreach (string bad in new[] { "user", "user@example", "us er@example.org", "a@b@example.org", "" }) {
						mail.Text = bad;
						Assert.False(create.Enabled, bad);
					}
					mail.Text = "user@example.org";
					Assert.True(create.Enabled);

					// The refusal comes back as a message box whose title and text are joined by
					// ": ".
					Assert.StartsWith("Trial account refused: ", Ui.ShownMessage(create.PerformClick));
					Assert.True(create.Enabled);
					Assert.True(form.Visible);
				}
				main.Close();
			});
		}
	}
}

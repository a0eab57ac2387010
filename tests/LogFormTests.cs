/*
 * Opens the server log window from the Tools menu and checks its button states. Connect disables
 * itself and enables Disconnect; when the connection is refused, the buttons switch back.
 */
using System.Linq;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.nntp.zalrador;
using Xunit;

namespace NntpApp.Tests {
	[Collection("UI")]
	public class LogFormTests {
		[Fact]
		public void ServerLogMenuOpensTheLogFormWhoseRefusedConnectionResetsTheButtons() {
			Ui.Run(() => {
				ZalraDor main = new ZalraDor();
				main.Show();
				ToolStripMenuItem tools = Ui.All<MenuStrip>(main).First().Items.Cast<ToolStripItem>().OfType<ToolStripMenuItem>().First(i => i.Text == "&Tools");
				tools.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "Server &log...").PerformClick();
				ZalraDorLogForm form = Application.OpenForms.OfType<ZalraDorLogForm>().Single();
				Button connect = Ui.Find<Button>(form, "buttonConnect");
				Button disconnect = Ui.Find<Button>(form, "buttonDisconnect");
				// The buttons flip as soon as Connect is clicked, before any answer arrives.
				connect.PerformClick();
				Assert.False(connect.Enabled);
				Assert.True(disconnect.Enabled);
				// The refusal arrives later, so the test pumps messages for up to 15 seconds until
				// both buttons are reset.
				Assert.True(Ui.WaitFor(() => connect.Enabled && !disconnect.Enabled));
				form.Close();
				main.Close();
			});
		}
	}
}

/*
 * Lists the stub news servers in the provider form. Double clicks on a row toggle a server's
 * enabled state, and the form's refresh timer stops once the form is disposed.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.zalrador;
using Xunit;

namespace NntpApp.Tests {
	[Collection("UI")]
	public class ProviderInfoTests {
		[Fact]
		public void ProvidersListsTheServersAndADoubleClickTogglesOne() {
			Ui.Run(() => {
				new ZalraDor();
				ProviderInfoForm form = new ProviderInfoForm();
				using (form) {
					form.Show();
					TableNewsServer table = Ui.Find<TableNewsServer>(form, "table");
					// Reload fetches the server list, which arrives asynchronously.
					Ui.Find<Button>(form, "buttonReload").PerformClick();
					Assert.True(Ui.WaitFor(() => table.Items.Count == 2));
					Assert.Equal(new[] { "Stub News One", "Stub News Two" }, table.Items.Select(s => s.Name).OrderBy(n => n));
					// Items[0] is the first row shown, which the clicks two pixels below the
					// header hit.
					NewsServer server = table.Items[0];
					Assert.Contains(Ui.All<Label>(form), l => l.Text == "Speedparam: 100%");

					// Each double click flips the server's state in the shared NewsServerList:
					// first off, then on again.
					Ui.Click(table, 60, table.HeaderHeight + 2, 2);
					Assert.False(NewsServerList.Instance.IsEnabled(server.ID));
					Ui.Click(table, 60, table.HeaderHeight + 2, 2);
					Assert.True(NewsServerList.Instance.IsEnabled(server.ID));
				}
				// The refresh timer stops with the form.
				Assert.False(((System.Timers.Timer)typeof(ProviderInfoForm).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Enabled);
			});
		}
	}
}

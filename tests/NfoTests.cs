/*
 * Opens .nfo text in the viewer and checks how bytes are converted to text. Tabs, control
 * characters, line ends and links are handled. Clicking a group link opens that newsgroup, and a
 * middle-button release closes the viewer.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.zalrador;
using NntpApp.util.layout;
using Xunit;

namespace NntpApp.Tests {
	[Collection("UI")]
	public class NfoTests {
		[Fact]
		public void OpeningAnNfoFileShowsItsArtItsGroupLinkOpensTheGroupAndAMiddleClickClosesIt() {
			Ui.Run(() => {
				ZalraDor main = new ZalraDor();
				main.Show();
				string path = Path.GetTempFileName();
				byte[] art = { 0xC9, 0xCD, 0xBB };
				// The file mixes "\r\n" and "\n" line ends and holds both a group name and a web
				// address.
				File.WriteAllBytes(path, art.Concat(Encoding.ASCII.GetBytes(" Demo\r\nGroup: alt.binaries.sounds.mp3.demo\nWeb: http://www.example.com/demo\n")).ToArray());
				ZalraDorNfo.OpenNfoFile(path);
				Assert.True(Ui.WaitFor(() => Application.OpenForms.OfType<ThreadNfoForm>().Any()));
				ThreadNfoForm nfo = Application.OpenForms.OfType<ThreadNfoForm>().First();
				// The viewer's title is the file name without its folder.
				Assert.Equal(Path.GetFileName(path), nfo.Text);
				LayoutControl layout = Ui.Find<LayoutControl>(nfo, "layoutControl");
				// In the laid-out text, "\r\n" has become "\n" and the leading art bytes have been
				// converted.
				Assert.StartsWith("\u2554\u2550\u2557 Demo\nGroup: ", layout.ToText());

				// The group name is a piece of its own; the click lands 2 pixels inside it.
				LayoutControl.Piece link = layout.pieces.First(p => p.Text == "alt.binaries.sounds.mp3.demo");
				Ui.Click(layout, (int)link.Bounds.X + 2, (int)link.Bounds.Y + 2, 1);
				Table<Filegroup> table = null;
				// The group opens as a tab in the main window and fills asynchronously, so the
				// test waits for threads.
				Assert.True(Ui.WaitFor(() => (table = Ui.All<Table<Filegroup>>(main).FirstOrDefault()) != null && table.Items.Count > 0));
				Assert.Equal("alt.binaries.sounds.mp3.demo", table.Parent.Text);
				Assert.Equal(new[] { "Morning Birds - Field Recordings", "Night Train Orchestra - Live Sessions" }, table.Items.Select(t => t.Title).OrderBy(t => t));
				// A middle click closes the viewer on its release, not on its press.
				Ui.Call(layout, "OnMouseDown", new MouseEventArgs(MouseButtons.Middle, 1, 5, 5, 0));
				Assert.False(nfo.IsDisposed);
				Ui.Call(layout, "OnMouseUp", new MouseEventArgs(MouseButtons.Middle, 1, 5, 5, 0));
				Assert.True(nfo.IsDisposed);
				main.Close();
				File.Delete(path);
			});
		}

		[Fact]
		public void NfoViewerExpandsTabsDropsControlCharactersAndLinksHttpAndGroups() {
			Ui.Run(() => {
				new ZalraDor();
				string text = "Name:\tDemo\r\nSee http://a.example/x\there\nin alt.binaries.demo.\x07\n\t.";
				using (ThreadNfoForm form = new ThreadNfoForm("t", text)) {
					LayoutControl layout = Ui.Find<LayoutControl>(form, "layoutControl");
					Assert.Equal("Name:   Demo\nSee http://a.example/x  here\nin alt.binaries.demo.\n        .", layout.ToText());
					List<ElLink> links = layout.elements.OfType<ElLink>().ToList();
					// Each link keeps its target in Param, and the group link keeps its trailing
					// period.
					Assert.Equal(new[] { "http://a.example/x", "alt.binaries.demo." }, links.Select(l => (string)l.Param));
				}
			});
		}

		[Fact]
		public void NfoBytesPickCodePage437ForArtWordsAndLatin1ForText() {
			byte[] data = { 0xC9, 0xCD, 0xBB, (byte)' ', (byte)'C', (byte)'a', (byte)'f', 0xE9, (byte)'\r', (byte)'\n',
				(byte)'a', 0xB0, (byte)'\t', (byte)'-', 0xB0, (byte)'a' };
			// The same byte 0xB0 converts differently: inside a word after "a" it is read as
			// Latin-1, after "-" as code page 437.
			Assert.Equal("\u2554\u2550\u2557 Caf\u00e9\r\na\u00b0\t-\u2591a", ZalraDorNfo.ConvertNfoToString(data));
		}
	}
}

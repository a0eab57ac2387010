/*
 * Opens the error diagnosis window and waits for its OK button to become enabled. It then checks
 * the five "- " lines of its layout: the first three name the search, news and web hosts. The
 * bullets run three green, one yellow and one red, ending at the refused account. Clicking OK must
 * dispose the form.
 */
using System.Linq;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.nntp.zalrador;
using NntpApp.util;
using NntpApp.util.layout;
using Xunit;

namespace NntpApp.Tests {
	[Collection("UI")]
	public class ErrorDiagnosisFormTests {
		[Fact]
		public void DiagnosisListsEachCheckWithItsBulletAndStopsAtTheRefusedAccount() {
			Ui.Run(() => {
				new ZalraDor();
				ErrorDiagnosisForm form = new ErrorDiagnosisForm();
				form.Show();
				Button ok = Ui.Find<Button>(form, "buttonOK");
				Assert.True(Ui.WaitFor(() => ok.Enabled));
				LayoutControl layout = Ui.Find<LayoutControl>(form, "layoutControl");
				string[] texts = layout.elements.OfType<ElText>().Select(e => e.ToTextStr).Where(t => t.StartsWith("- ")).ToArray();
				Assert.Equal(5, texts.Length);
				Assert.Contains("search.zalrador.de", texts[0]);
				Assert.Contains("news.zalrador.de", texts[1]);
				Assert.Contains("www.zalrador.com", texts[2]);
				Assert.Equal(new[] { Images.BulletGreen, Images.BulletGreen, Images.BulletGreen, Images.BulletYellow, Images.BulletRed },
					layout.elements.OfType<ElImage>().Select(i => i.Image));
				ok.PerformClick();
				Assert.True(form.IsDisposed);
			});
		}
	}
}

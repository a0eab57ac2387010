namespace NntpApp.web
{
	/// <summary>
	/// Finished HTML, printed as it is (a string given to WebContext.Set is escaped instead).
	/// </summary>
	public class WebHtml : WebElement
	{
		private string html;

		public WebHtml(string html) {
			this.html = html;
		}

		public override void Print(WebContext ctx) {
			ctx.Write(html);
		}
	}
}

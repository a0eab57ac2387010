using System.Collections.Generic;
using System.Text;
using obnetro.httpd;
using NntpApp.util;

namespace NntpApp.web
{
	/// <summary>
	/// One request of the web interface: its request and response, the page output (kept until
	/// Flush, so a redirect or error page can drop it), the template variables and the texts.
	/// </summary>
	public class WebContext
	{
		public HttpRequest Request { get; set; }
		public HttpResponse Response { get; set; }

		private StringBuilder output = new StringBuilder();
		private Map<string, object> vars = new Map<string, object>();

		public void Write(string html) {
			output.Append(html);
		}

		public void ClearOutput() {
			output.Length = 0;
		}

		/// <summary>
		/// Sends the page, in UTF-8 without a byte order mark; the response headers go out first.
		/// </summary>
		public void Flush() {
			Response.Writer.Write(output.ToString());
			output.Length = 0;
		}

		public Template GetTemplate(string name) {
			return Template.Load(name);
		}

		/// <summary>
		/// The text key of section in resources/lang/en.txt, or key when there is none.
		/// </summary>
		public string GetResource(string section, string key) {
			return new XResource(section).GetString(key);
		}

		/// <summary>
		/// Sets a template variable: a string is printed HTML-escaped, a WebElement prints itself.
		/// </summary>
		public void Set(string name, object value) {
			vars[name] = value;
		}

		public bool IsSet(string name) {
			return vars.ContainsKey(name);
		}

		public object Get(string name) {
			return vars[name];
		}

		public bool IsParam(string name) {
			return Request.Params.Get(name) != null;
		}

		/// <summary>
		/// The parameter's value, or null.
		/// </summary>
		public string GetParam(string name) {
			return Request.Params.Get(name);
		}

		public string[] GetParamList(string name) {
			return Request.Params.GetList(name).ToArray();
		}

		/// <summary>
		/// The parameter's values that are numbers.
		/// </summary>
		public List<int> GetParamIntList(string name) {
			List<int> list = new List<int>();
			foreach (string value in Request.Params.GetList(name)) {
				int i;
				if (int.TryParse(value, out i))
					list.Add(i);
			}
			return list;
		}
	}
}

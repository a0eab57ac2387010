using System.Collections.Generic;
using NntpApp.util;

namespace obnetro.httpd
{
	/// <summary>
	/// A request's parameters. A name given several times (e.g. ticked checkboxes) holds all its
	/// values joined by commas, as QueryStringParser joins them.
	/// </summary>
	public class HttpParams
	{
		private Map<string, string> values;

		public HttpParams() {
			values = new Map<string, string>();
		}

		public HttpParams(Map<string, string> map) {
			values = map;
		}

		public void Set(string name, string value) {
			values[name] = value;
		}

		/// <summary>
		/// The value of name, or null when the request has none.
		/// </summary>
		public string Get(string name) {
			return values[name];
		}

		/// <summary>
		/// Every value of name; empty when the request has none.
		/// </summary>
		public List<string> GetList(string name) {
			string value = values[name];
			if (StringUtil.IsEmpty(value))
				return new List<string>();
			return new List<string>(value.Split(','));
		}
	}
}

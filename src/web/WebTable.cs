using System;
using System.Collections.Generic;
using NntpApp.util;

namespace NntpApp.web
{
	/// <summary>
	/// A table with a row per item; the subclass adds the columns before it prints. A cell
	/// function returns HTML, escaped by itself.
	/// </summary>
	public class WebTable<T> : WebElement
	{
		private List<T> items;
		private List<string> headers = new List<string>();
		private List<Func<T, string>> cells = new List<Func<T, string>>();

		public WebTable(List<T> items) {
			this.items = items;
		}

		protected void AddColumn(string header, Func<T, string> cell) {
			headers.Add("<th>" + HttpUtil.Escape(header) + "</th>");
			cells.Add(cell);
		}

		/// <param name="icon">the name of an image in resources/web/res/images/, or null</param>
		protected void AddColumnImage(string header, string width, Func<T, string> icon) {
			headers.Add("<th style=\"width:" + HttpUtil.Escape(width) + "\">" + HttpUtil.Escape(header) + "</th>");
			cells.Add(delegate(T item) {
				string name = icon(item);
				return name == null ? "" : "<img src=\"/res/images/" + HttpUtil.Escape(name) + "\" alt=\"\">";
			});
		}

		/// <summary>
		/// A checkbox named ID in each row; value gives its value and its HTML id.
		/// </summary>
		protected void AddColumnCheckbox(string header, Func<T, string> value) {
			headers.Add("<th>" + HttpUtil.Escape(header) + "</th>");
			cells.Add(delegate(T item) {
				string v = HttpUtil.Escape(value(item));
				return "<input type=\"checkbox\" name=\"ID\" id=\"" + v + "\" value=\"" + v + "\">";
			});
		}

		public override void Print(WebContext ctx) {
			ctx.Write("<table class=\"list\">\n<tr>" + string.Join("", headers.ToArray()) + "</tr>\n");
			foreach (T item in items) {
				ctx.Write("<tr>");
				foreach (Func<T, string> cell in cells)
					ctx.Write("<td>" + cell(item) + "</td>");
				ctx.Write("</tr>\n");
			}
			ctx.Write("</table>\n");
		}
	}
}

using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using NntpApp.util;

namespace NntpApp.web
{
	/// <summary>
	/// A page template, resources/web/&lt;name&gt;.html embedded in the program. A line
	/// "&lt;!-- block Name --&gt;" starts a block, which runs to the next such line. In a block,
	/// {variable} is replaced when the block prints by the value WebContext.Set gave it; a
	/// variable never set stays as written.
	/// </summary>
	public class Template
	{
		private static Map<string, Template> cache = new Map<string, Template>();
		private static readonly Regex blockLine = new Regex(@"^\s*<!-- block (\w+) -->\s*$");
		private static readonly Regex variable = new Regex(@"\{(\w+)\}");

		private Map<string, Block> blocks = new Map<string, Block>();

		public static Template Load(string name) {
			lock (cache) {
				Template tpl = cache[name];
				if (tpl == null) {
					tpl = new Template(ReadResource(name + ".html"));
					cache[name] = tpl;
				}
				return tpl;
			}
		}

		/// <summary>
		/// The embedded file resources/web/&lt;file&gt;, or null when there is none.
		/// </summary>
		public static Stream OpenResource(string file) {
			Assembly assembly = typeof(Template).Assembly;
			foreach (string n in assembly.GetManifestResourceNames()) {
				if (n.EndsWith(".resources.web." + file))
					return assembly.GetManifestResourceStream(n);
			}
			return null;
		}

		private static string ReadResource(string file) {
			Stream stream = OpenResource(file);
			if (stream == null)
				throw new FileNotFoundException("No template " + file);
			using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
				return reader.ReadToEnd();
		}

		private Template(string text) {
			StringBuilder block = null;
			foreach (string line in StringUtil.SplitLines(text)) {
				Match m = blockLine.Match(line);
				if (m.Success) {
					block = new StringBuilder();
					blocks[m.Groups[1].Value] = new Block(block);
				} else if (block != null) {
					block.Append(line).Append("\n");
				}
			}
		}

		public WebElement Get(string block) {
			Block b = blocks[block];
			if (b == null)
				throw new FileNotFoundException("No block " + block + " in template");
			return b;
		}

		public void Include(WebContext ctx, string block) {
			Get(block).Print(ctx);
		}

		private class Block : WebElement
		{
			private StringBuilder text;

			public Block(StringBuilder text) {
				this.text = text;
			}

			public override void Print(WebContext ctx) {
				string s = text.ToString();
				int pos = 0;
				foreach (Match m in variable.Matches(s)) {
					string name = m.Groups[1].Value;
					if (!ctx.IsSet(name))
						continue;
					ctx.Write(s.Substring(pos, m.Index - pos));
					pos = m.Index + m.Length;
					object value = ctx.Get(name);
					if (value is WebElement)
						((WebElement)value).Print(ctx);
					else if (value != null)
						ctx.Write(HttpUtil.Escape(value.ToString()));
				}
				ctx.Write(s.Substring(pos));
			}
		}
	}
}

using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using NntpApp.nntp;

namespace NntpApp.util
{
	/// <summary>
	/// One section of the language texts in resources/lang/en.txt: "[Section]" lines start a
	/// section, "key=value" lines follow.
	/// </summary>
	public class XResource
	{
		private const string AppName = "ZalraDor";

		private static Map<string, Map<string, string>> sections = Load();

		private Map<string, string> texts;

		public XResource(string section) {
			texts = sections[section];
			if (texts == null)
				texts = new Map<string, string>();
		}

		private static Map<string, Map<string, string>> Load() {
			Map<string, Map<string, string>> result = new Map<string, Map<string, string>>();
			Assembly assembly = typeof(XResource).Assembly;
			string name = null;
			foreach (string n in assembly.GetManifestResourceNames()) {
				if (n.EndsWith("lang.en.txt"))
					name = n;
			}
			Map<string, string> section = null;
			using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(name), Encoding.UTF8)) {
				string line;
				while ((line = reader.ReadLine()) != null) {
					if (line.StartsWith("[") && line.EndsWith("]")) {
						section = new Map<string, string>();
						result[line.Substring(1, line.Length - 2)] = section;
						continue;
					}
					int idx = line.IndexOf('=');
					if (idx != -1 && section != null)
						section[line.Substring(0, idx)] = line.Substring(idx + 1);
				}
			}
			return result;
		}

		/// <summary>
		/// The text for key, or null when the section has none.
		/// </summary>
		public string this[string key] {
			get { return texts[key]; }
		}

		/// <summary>
		/// The text for key with {0}, {1}... replaced by args, or null when the section has none.
		/// </summary>
		public string this[string key, params object[] args] {
			get {
				string text = texts[key];
				return text == null ? null : string.Format(text, args);
			}
		}

		/// <summary>
		/// The text for key, or the key itself when the section has none.
		/// </summary>
		public string GetString(string key) {
			string text = texts[key];
			return text == null ? key : text;
		}

		public string GetStringNull(string key) {
			return texts[key];
		}

		public string Title {
			get { return texts["Title"]; }
		}

		public string OK {
			get { return texts["OK"]; }
		}

		public string Cancel {
			get { return texts["Cancel"]; }
		}

		/// <summary>
		/// Sets each control's Text to the text keyed by the control's Name, where there is one.
		/// </summary>
		public void Translate(params Control[] controls) {
			foreach (Control c in controls) {
				string text = texts[c.Name];
				if (text != null)
					c.Text = text;
			}
		}

		/// <summary>
		/// Puts the partner's program name, when the server has sent one, in place of "ZalraDor".
		/// </summary>
		public string TranslateAppName(string text, bool flag) {
			string name = AppConfig.Instance.GetPartnerWindowTitle();
			if (StringUtil.IsEmpty(name))
				return text;
			return text.Replace(AppName, name);
		}
	}
}

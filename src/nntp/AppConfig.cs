using System;
using System.Collections.Generic;
using System.IO;
using NntpApp.nntp.proxy;
using NntpApp.util;

namespace NntpApp.nntp
{
	/// <summary>
	/// The user's settings, kept as "key=value" lines in config.txt in the config folder. Setters
	/// change the values in memory; Save writes the file.
	/// </summary>
	public class AppConfig
	{
		public static readonly AppConfig Instance = new AppConfig();

		private Map<string, string> values = new Map<string, string>();

		public ProxyConfig ProxyConfig = new ProxyConfig();

		private AppConfig() {
			if (File.Exists(FileName)) {
				foreach (string line in File.ReadAllLines(FileName)) {
					int idx = line.IndexOf('=');
					if (idx != -1)
						values[line.Substring(0, idx)] = line.Substring(idx + 1);
				}
			}
			ProxyConfig.ProxyType = (ProxyType)Enum.Parse(typeof(ProxyType), GetString("Proxy.Type", "NoProxy"));
			ProxyConfig.ProxyServer = GetString("Proxy.Server", null);
		}

		private static string FileName {
			get { return Path.Combine(Program.CfgPath, "config.txt"); }
		}

		public void Save() {
			List<string> lines = new List<string>();
			lock (values) {
				foreach (KeyValuePair<string, string> pair in values)
					lines.Add(pair.Key + "=" + pair.Value);
			}
			File.WriteAllLines(FileName, lines.ToArray());
		}

		/// <summary>
		/// The value of key, or defaultValue when it is not set.
		/// </summary>
		public string GetString(string key, string defaultValue) {
			lock (values) {
				string value = values[key];
				return value == null ? defaultValue : value;
			}
		}

		/// <summary>
		/// A null value removes the key.
		/// </summary>
		public void SetString(string key, string value) {
			lock (values) {
				if (value == null)
					values.Remove(key);
				else
					values[key] = value;
			}
		}

		public bool GetBool(string key, bool defaultValue) {
			string value = GetString(key, null);
			return value == null ? defaultValue : value == "true";
		}

		public void SetBool(string key, bool value) {
			SetString(key, value ? "true" : "false");
		}

		private int GetInt(string key, int defaultValue) {
			return StringUtil.ToInt(GetString(key, null), defaultValue);
		}

		/// <summary>
		/// True when both Account.Login and Account.Password are set.
		/// </summary>
		public bool IsAccountConfigured() {
			return StringUtil.IsNotEmpty(GetLogin()) && StringUtil.IsNotEmpty(GetPassword());
		}

		public string GetLogin() {
			return GetString("Account.Login", "");
		}

		public string GetPassword() {
			return GetString("Account.Password", "");
		}

		public bool IsTrialAccount() {
			return GetBool("Account.Trial", false);
		}

		public bool IsTrialExpired() {
			return GetBool("Account.TrialExpired", false);
		}

		public void SetTrialExpired(bool expired) {
			SetBool("Account.TrialExpired", expired);
		}

		/// <summary>
		/// The account's role the server sent, e.g. "user" or "freezone_admin"; null before the
		/// first account status.
		/// </summary>
		public string GetMode() {
			return GetString("Account.Mode", null);
		}

		public void SetMode(string mode) {
			SetString("Account.Mode", mode);
		}

		/// <summary>
		/// The account has a flatrate package.
		/// </summary>
		public bool GetFlatrateEnabled() {
			return GetBool("Flatrate.Enabled", false);
		}

		public void SetFlatrateEnabled(bool enabled) {
			SetBool("Flatrate.Enabled", enabled);
		}

		public string GetPartnerLinkTitle() {
			return GetString("Partner.LinkTitle", null);
		}

		public void SetPartnerLinkTitle(string title) {
			SetString("Partner.LinkTitle", title);
		}

		public string GetPartnerLinkURL() {
			return GetString("Partner.LinkURL", null);
		}

		public void SetPartnerLinkURL(string url) {
			SetString("Partner.LinkURL", url);
		}

		public string GetPartnerWindowTitle() {
			return GetString("Partner.WindowTitle", null);
		}

		public void SetPartnerWindowTitle(string title) {
			SetString("Partner.WindowTitle", title);
		}

		public bool GetChatRegisterNickname() {
			return GetBool("Chat.RegisterNickname", false);
		}

		public bool GetChatAdminInvisible() {
			return GetBool("Chat.AdminInvisible", false);
		}

		/// <summary>
		/// Colour of the user's own chat messages and comments (0xRRGGBB), black by default.
		/// </summary>
		public XColor GetChatColor() {
			return GraphicsUtil.DecodeColor(GetInt("Chat.Color", 0));
		}

		/// <summary>
		/// Show chat messages in the colours their writers chose.
		/// </summary>
		public bool GetUseChatColors() {
			return GetBool("Chat.UseColors", true);
		}

		public bool GetInstallBetaVersions() {
			return GetBool("Update.InstallBeta", false);
		}

		/// <summary>
		/// The folder downloads are written to: Download.Folder, else Downloads in the config folder.
		/// </summary>
		public string GetDownloadFolder() {
			return GetString("Download.Folder", Path.Combine(Program.CfgPath, "Downloads"));
		}

		/// <summary>
		/// The user has switched flatrate on.
		/// </summary>
		public bool GetFlatrateActivated() {
			return GetBool("Flatrate.Activated", false);
		}

		public bool GetFlatrateOptional() {
			return GetBool("Flatrate.Optional", false);
		}

		/// <summary>
		/// The number of news server connections the user set (Nntp.Connections).
		/// </summary>
		public int GetNntpConnections() {
			return GetInt("Nntp.Connections", 4);
		}

		/// <summary>
		/// Hide erotic newsgroups and files.
		/// </summary>
		public bool GetFilterErotic() {
			return GetBool("Filter.Erotic", true);
		}
	}
}

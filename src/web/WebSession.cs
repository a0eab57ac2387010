using System;
using System.Security.Cryptography;
using obnetro.httpd;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.web
{
	/// <summary>
	/// Sign-in to the web interface: the password is the setting Webserver.Password (none set:
	/// nobody gets in); a signed-in browser carries a session cookie, valid until the program ends.
	/// </summary>
	public static class WebSession
	{
		private const string CookieName = "zalrador_session";
		private static Set<string> sessions = new Set<string>();

		/// <summary>
		/// True when the request carries the cookie of a session.
		/// </summary>
		public static bool CheckLogin(HttpRequest req, HttpResponse res) {
			string id = GetCookie(req);
			lock (sessions)
				return id != null && sessions.Contains(id);
		}

		/// <summary>
		/// Starts a session and puts its cookie on res when password is right.
		/// </summary>
		public static bool Login(HttpResponse res, string password) {
			string expected = AppConfig.Instance.GetString("Webserver.Password", "");
			if (StringUtil.IsEmpty(expected) || password != expected)
				return false;
			byte[] random = new byte[16];
			using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
				rng.GetBytes(random);
			string id = BitConverter.ToString(random).Replace("-", "");
			lock (sessions)
				sessions.Add(id);
			res.Header.Add("Set-Cookie", CookieName + "=" + id + "; Path=/; HttpOnly");
			return true;
		}

		private static string GetCookie(HttpRequest req) {
			string cookies = req.Header == null ? null : req.Header.Get("Cookie");
			if (cookies == null)
				return null;
			foreach (string cookie in cookies.Split(';')) {
				string c = cookie.Trim();
				if (c.StartsWith(CookieName + "="))
					return c.Substring(CookieName.Length + 1);
			}
			return null;
		}
	}
}

/*
 * Requests a trial account from a partner-configured URL and reduces the HTML reply to a plain
 * message. It also records in the registry that a trial was requested, and supplies a cached,
 * encoded-for-logging MAC address. CreateTestAccount builds the URL from the partner ID, the
 * e-mail, a hash and the language, then sends it by GET or POST.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using Microsoft.Win32;
using NntpApp.util;

namespace NntpApp.nntp.zalrador {

    public class ZalraDorTrialAccountUtil {

        private static Encoding RequestEncoding = Encoding.UTF8;
        private static Encoding ResponseEncoding = Encoding.UTF8;

        private ZalraDorTrialAccountUtil() { }

        /// <summary>
        /// Returns whatever text the server put before the first "&lt;/td&gt;", with "&lt;br&gt;"
        /// as line breaks; an empty or null reply yields "".
        /// </summary>
        public static string CreateTestAccount(string email) {
            string result = SendHttpRequest(GetURL(email));
            string errorMessage = GetErrorMessage(result);
            return errorMessage;
        }

        private static string SendHttpRequest(string url) {
            HttpClient http = new HttpClient();
            http.SetEncoding(ResponseEncoding);
            // A leading "!" selects POST: everything after the first "?" becomes the body and the
            // part before it the address, so "!h/p?a=1" posts "a=1" to "h/p". Without "?" the body
            // is empty.
            if (url.StartsWith("!")) {
                url = url.Substring(1);
                string param = "";
                int p = url.IndexOf('?');
                if (p != -1) {
                    param = url.Substring(p + 1);
                    url = url.Substring(0, p);
                }
                return http.GetStringByPost(url, param);
            }else {
                return http.GetString(url);
            }
        }

        private static string GetErrorMessage(string result) {
            if (StringUtil.IsEmpty(result)) {
                result = "";
            }
            result = result.Trim();
            int idx = result.IndexOf("</td>");
            if (idx != -1) {
                result = result.Substring(0, idx).Trim();
            }
            result = result.Replace("<br>", "\n");
            return result;
        }

        /// <summary>
        /// "#" in the partner URL becomes the encoded partner ID, or "" if there is none.
        /// Parameters start with "&amp;", so the partner URL must already contain a query.
        /// </summary>
        private static string GetURL(string email) {
            string url = Partner.GetTestAccountURL();
            string pid = Settings.PartnerID;
            url = url.Replace("#", URLEncoding.Encode(pid != null ? pid : ""));
            StringBuilder sb = new StringBuilder();
            sb.Append(url);
            sb.Append("&");
            sb.Append("email=");
            sb.Append(URLEncoding.Encode(email));
            sb.Append("&version=");
            sb.Append(URLEncoding.Encode("4.81"));
            sb.Append("&verify=");
            // verify is the MD5 hex of the e-mail followed by a fixed suffix.
            sb.Append(URLEncoding.Encode(GetMD5(email + "VERIFY_SALT_PLACEHOLDER")));
            sb.Append("&language=");
            sb.Append(URLEncoding.Encode(Settings.Language));
            return sb.ToString();
        }

        /// <summary>
        /// Writes each byte as two hex digits, high nibble first, so 0x3A gives "3A" after
        /// upper-casing; 16 bytes give 32 characters.
        /// </summary>
        private static string GetMD5(string str) {
            MD5 md5 = MD5.Create();
            byte[] bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++) {
                sb.Append(Convert.ToString(bytes[i] >> 4 & 0xf, 16));
                sb.Append(Convert.ToString(bytes[i] & 0xf, 16));
            }
            return sb.ToString().ToUpper();
        }

        /// <summary>
        /// Prueft, ob schon Daten fuers Trial angelegt worden sind.
        /// </summary>
        public static bool CreatedAccount() {
            RegistryKey regKey = null;
            try {
                regKey = Registry.ClassesRoot.OpenSubKey(".nx"+"5");
                return regKey != null && StringUtil.IsNotEmpty((string)regKey.GetValue(null /* Default Value of Key */));
            } catch (Exception) {
                return false;
            } finally {
                if (regKey != null) {
                    regKey.Close();
                    regKey = null;
                }
            }
        }

        /// <summary>
        /// Write errors are ignored, in which case CreatedAccount keeps returning false.
        /// </summary>
        public static void SetCreatedAccount() {
            RegistryKey regKey = null;
            try {
                regKey = Registry.ClassesRoot.CreateSubKey(".nx"+"5");
                regKey.SetValue(null /* Default Value of Key */, "42");
            } catch (Exception) {
            } finally {
                if (regKey != null) {
                    regKey.Close();
                    regKey = null;
                }
            }
        }

        // cache mac-address
        static string macAddress = null;

        /// <summary>
        /// Computed once and cached in a static field; an exception or null result becomes "". Only
        /// the encoded form is logged.
        /// </summary>
        public static string GetMacAddress() {
            if (macAddress != null) {
                return macAddress;
            }
            string result = "";
            try {
                result = PlatformSpecific.Instance.GetMacAddress();
            }
            catch {}
            if (result == null) {
                result = "";
            }
            AppLog.Log("Account: " + EncodeMac(result));
            macAddress = result;
            return result;
        }

        /// <summary>
        /// Each character is XORed with a running value (5, 10, 16, ... growing by one more each
        /// step) and with 42. The low and high nibbles are then written as letters from 'C' to 'R',
        /// so each character gives two letters and empty input gives "-".
        /// </summary>
        private static string EncodeMac(string addr) {
            if (StringUtil.IsEmpty(addr)) {
                return "-";
            }
            StringBuilder sb = new StringBuilder();
            int salt = 1;
            int saltStep = 4;
            foreach (char c in addr) {
                salt += saltStep++;
                int i = (c ^ salt ^ 42);
                char a = (char) ('C' + (i & 0xf));
                char b = (char) ('C' + ((i >> 4) & 0xf));
                sb.Append(a);
                sb.Append(b);
            }
            return sb.ToString();
        }

    }

}

using System;

namespace NntpApp.util
{
	public static class URLEncoding
	{
		/// <summary>
		/// Percent-encodes the UTF-8 bytes of every character except letters, digits and "-_.~".
		/// </summary>
		public static string Encode(string s) {
			return Uri.EscapeDataString(s);
		}
	}
}

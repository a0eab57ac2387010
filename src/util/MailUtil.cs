using System.Text.RegularExpressions;

namespace NntpApp.util
{
	public static class MailUtil
	{
		/// <summary>
		/// True for "name@domain.tld": one "@", no spaces, and a dot in the domain.
		/// </summary>
		public static bool IsValidAddress(string email) {
			return Regex.IsMatch(email, @"^[^@\s]+@[^@\s.]+(\.[^@\s.]+)+$");
		}
	}
}

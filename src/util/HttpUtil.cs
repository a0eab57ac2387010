using System.IO;
using System.Text;
using System.Web;

namespace NntpApp.util
{
	public static class HttpUtil
	{
		/// <summary>
		/// Text made safe for HTML: &amp;, &lt;, &gt; and quotes become entities.
		/// </summary>
		public static string Escape(string text) {
			return HttpUtility.HtmlEncode(text);
		}

		/// <summary>
		/// Reads up to the next LF and returns the line without CR LF; at the end of the stream it
		/// returns what was read, "" when nothing was.
		/// </summary>
		public static string ReadLine(Stream stream) {
			MemoryStream line = new MemoryStream();
			int b;
			while ((b = stream.ReadByte()) != -1 && b != '\n')
				line.WriteByte((byte)b);
			byte[] data = line.ToArray();
			int length = data.Length;
			if (length > 0 && data[length - 1] == '\r')
				length--;
			return Encoding.UTF8.GetString(data, 0, length);
		}
	}
}

using System;
using System.Globalization;
using System.IO;
using System.Text;
using NntpApp.util;

namespace NntpApp.yenc
{
	/// <summary>
	/// Decodes one yEnc-encoded article body (=ybegin, optional =ypart, data lines, =yend) and
	/// checks its size and CRC against the =yend line.
	/// </summary>
	public static class YEncDecoder
	{
		private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

		/// <summary>
		/// The decoded data of the body; name is the file name of the =ybegin line. Throws
		/// InvalidDataException when the body is not yEnc or its size or CRC is wrong.
		/// </summary>
		public static byte[] Decode(byte[] body, out string name) {
			name = null;
			string end = null;
			MemoryStream data = new MemoryStream();
			int pos = 0;
			while (pos < body.Length && end == null) {
				int eol = Array.IndexOf(body, (byte)'\n', pos);
				if (eol == -1)
					eol = body.Length;
				int len = eol - pos;
				if (len > 0 && body[eol - 1] == '\r')
					len--;
				if (len >= 2 && body[pos] == '=' && body[pos + 1] == 'y') {
					string line = Latin1.GetString(body, pos, len);
					if (line.StartsWith("=ybegin "))
						name = GetName(line);
					else if (line.StartsWith("=yend"))
						end = line;
				} else if (name != null) {
					DecodeLine(body, pos, len, data);
				}
				pos = eol + 1;
			}
			if (name == null || end == null)
				throw new InvalidDataException("No yEnc data");

			byte[] result = data.ToArray();
			long size = long.Parse(GetValue(end, "size"), CultureInfo.InvariantCulture);
			if (size != result.Length)
				throw new InvalidDataException("yEnc size " + result.Length + " instead of " + size);
			string crc = GetValue(end, "pcrc32") ?? GetValue(end, "crc32");
			if (crc != null && uint.Parse(crc, NumberStyles.HexNumber) != (uint)CRC32.GetCRC(result, 0, result.Length))
				throw new InvalidDataException("yEnc CRC error in " + name);
			return result;
		}

		private static void DecodeLine(byte[] body, int start, int len, MemoryStream data) {
			for (int i = start; i < start + len; i++) {
				int b = body[i];
				if (b == '=' && i + 1 < start + len) {
					i++;
					b = body[i] - 64;
				}
				data.WriteByte((byte)(b - 42));
			}
		}

		/// <summary>name= is the last field and runs to the end of the line.</summary>
		private static string GetName(string line) {
			int idx = line.IndexOf(" name=");
			return idx == -1 ? null : line.Substring(idx + 6).Trim();
		}

		private static string GetValue(string line, string key) {
			foreach (string field in line.Split(' ')) {
				if (field.StartsWith(key + "="))
					return field.Substring(key.Length + 1);
			}
			return null;
		}
	}
}

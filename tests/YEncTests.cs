/*
 * Builds a two-line yEnc part in memory and checks that YEncDecoder returns the name from =ybegin
 * and the bytes 0 to 255 in order. The same part with a changed pcrc32 must throw
 * InvalidDataException.
 */
using System.IO;
using System.Text;
using NntpApp.yenc;
using Xunit;

namespace NntpApp.Tests {
	public class YEncTests {
		/// <summary>
		/// A yEnc part of the bytes 0 to 255, whose CRC-32 is 29058c73; NUL, LF, CR and '=' come
		/// out escaped.
		/// </summary>
		private static byte[] Part(string crc) {
			MemoryStream body = new MemoryStream();
			Write(body, "=ybegin part=1 total=1 line=128 size=256 name=all bytes.bin");
			Write(body, "=ypart begin=1 end=256");
			for (int line = 0; line < 2; line++) {
				for (int i = line * 128; i < line * 128 + 128; i++) {
					// Each byte is shifted by 42, and the four critical results get '=' plus 64
					// more, e.g. i = 214 gives 0 and is written as "=@".
					byte b = (byte)(i + 42);
					if (b == 0 || b == 10 || b == 13 || b == 61) {
						body.WriteByte((byte)'=');
						b = (byte)(b + 64);
					}
					body.WriteByte(b);
				}
				Write(body, "");
			}
			Write(body, "=yend size=256 part=1 pcrc32=" + crc);
			return body.ToArray();
		}

		private static void Write(MemoryStream body, string line) {
			byte[] bytes = Encoding.ASCII.GetBytes(line + "\r\n");
			body.Write(bytes, 0, bytes.Length);
		}

		[Fact]
		public void APartIsDecodedAndAWrongCrcIsRefused() {
			string name;
			byte[] data = YEncDecoder.Decode(Part("29058c73"), out name);
			Assert.Equal("all bytes.bin", name);
			Assert.Equal(256, data.Length);
			for (int i = 0; i < 256; i++)
				Assert.Equal(i, data[i]);

			Assert.Throws<InvalidDataException>(() => YEncDecoder.Decode(Part("29058c74"), out name));
		}
	}
}

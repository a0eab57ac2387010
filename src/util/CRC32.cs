/*
 * Computes the reflected CRC-32 from a 256-entry table that is built once, when the class loads.
 * GetCRC and GetFileCRC both start from all ones, fold in one byte per table lookup and invert the
 * result at the end.
 */
using System.IO;

namespace NntpApp.util
{
	/// <summary>
	/// The CRC-32 of zip and SFV files (polynomial 0xEDB88320).
	/// </summary>
	public static class CRC32
	{
		private static uint[] table = CreateTable();

		private static uint[] CreateTable() {
			uint[] t = new uint[256];
			for (uint i = 0; i < 256; i++) {
				uint c = i;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				t[i] = c;
			}
			return t;
		}

		public static int GetCRC(byte[] data, int offset, int count) {
			uint crc = 0xFFFFFFFF;
			for (int i = offset; i < offset + count; i++)
				crc = table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			// The final uint is cast to int, so any CRC with the top bit set comes back negative.
			return (int)(crc ^ 0xFFFFFFFF);
		}

		public static int GetFileCRC(string path) {
			uint crc = 0xFFFFFFFF;
			byte[] buffer = new byte[65536];
			using (FileStream fs = File.OpenRead(path)) {
				int n;
				while ((n = fs.Read(buffer, 0, buffer.Length)) > 0) {
					for (int i = 0; i < n; i++)
						crc = table[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
				}
			}
			return (int)(crc ^ 0xFFFFFFFF);
		}
	}
}

/*
 * Reads a whole file into one byte array through File.ReadAllBytes.
 */
using System.IO;

namespace NntpApp.util
{
	public static class FileUtil
	{
		public static byte[] GetFileAsByteArray(string path) {
			return File.ReadAllBytes(path);
		}
	}
}

using System;
using System.IO;

namespace NntpApp.util
{
	public static class SerializeUtil
	{
		/// <summary>
		/// Eight bytes that keep the date's ticks and kind.
		/// </summary>
		public static void WriteDate(BinaryWriter w, DateTime d) {
			w.Write(d.ToBinary());
		}

		public static DateTime ReadDate(BinaryReader r) {
			return DateTime.FromBinary(r.ReadInt64());
		}
	}
}

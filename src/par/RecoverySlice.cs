/*
 * Holds a slice's file, exponent, and its data offset and length.
 */
using NntpApp.util;

namespace NntpApp.par
{
	public class RecoverySlice
	{
		public string Par2File;
		public int Exponent;
		public long DataOffset;
		public long DataLength;
	}
}

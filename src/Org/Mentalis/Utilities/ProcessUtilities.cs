/*
 * Declares byte-packed, sequential structs matching native token-privilege layouts;
 * TOKEN_PRIVILEGES holds a count plus one inline LUID_AND_ATTRIBUTES entry wrapping a LUID.
 */
using System.Runtime.InteropServices;

namespace Org.Mentalis.Utilities {
	#region Externals

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct LUID {
		public int LowPart;
		public int HighPart;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct LUID_AND_ATTRIBUTES {
		public LUID pLuid;
		public int Attributes;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct TOKEN_PRIVILEGES {
		public int PrivilegeCount;
		public LUID_AND_ATTRIBUTES Privileges;
	}
	#endregion Externals
}

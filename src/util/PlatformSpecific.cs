using System;
using System.Net.NetworkInformation;

namespace NntpApp.util
{
	/// <summary>
	/// Facts about the program build and the system it runs on.
	/// </summary>
	public class PlatformSpecific
	{
		public static readonly PlatformSpecific Instance = new PlatformSpecific();

		private PlatformSpecific() {
		}

		/// <summary>
		/// The name of the program variant, e.g. "Windows" or "Linux".
		/// </summary>
		public string Name {
			get { return GetProgramVariant().ToString(); }
		}

		public string GetProgramVersion() {
			return "4.81";
		}

		public ProgramVariant GetProgramVariant() {
			switch (Environment.OSVersion.Platform) {
				case PlatformID.Unix: return ProgramVariant.Linux;
				case PlatformID.MacOSX: return ProgramVariant.OSX_Universal;
				default: return ProgramVariant.Windows;
			}
		}

		/// <summary>
		/// The hardware address of the first working network interface that is not loopback, as
		/// hex digits, or null when there is none.
		/// </summary>
		public string GetMacAddress() {
			foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces()) {
				if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback || ni.OperationalStatus != OperationalStatus.Up)
					continue;
				string mac = ni.GetPhysicalAddress().ToString();
				if (mac.Length > 0)
					return mac;
			}
			return null;
		}
	}
}

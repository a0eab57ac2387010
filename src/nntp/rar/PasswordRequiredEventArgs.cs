using System;

namespace NntpApp.nntp.rar {
	/// <summary>
	/// The archive is encrypted and needs a password.
	/// </summary>
	public class PasswordRequiredEventArgs : EventArgs {
	}
}

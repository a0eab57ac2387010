namespace Org.Mentalis.Multimedia {
	/// <summary>
	/// Indicates the status of the Player.
	/// </summary>
	public enum StatusInfo {
		/// <summary>
		/// The player is playing back a media file.
		/// </summary>
		Playing,
		/// <summary>
		/// The player is paused.
		/// </summary>
		Paused,
		/// <summary>
		/// The player is stopped.
		/// </summary>
		Stopped,
		/// <summary>
		/// The status of the player is unknown.
		/// </summary>
		Unknown
	}
}

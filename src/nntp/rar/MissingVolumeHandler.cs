namespace NntpApp.nntp.rar
{
	/// <summary>
	/// Represents the method that will handle the MissingVolume event of a RarExtractStream object.
	/// </summary>
	public delegate void MissingVolumeHandler(object sender, MissingVolumeEventArgs e);
}

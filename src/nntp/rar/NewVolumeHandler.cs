namespace NntpApp.nntp.rar
{
	/// <summary>
	/// Represents the method that will handle the NewVolume event of a RarExtractStream object.
	/// </summary>
	public delegate void NewVolumeHandler(object sender, NewVolumeEventArgs e);
}

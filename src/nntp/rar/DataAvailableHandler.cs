namespace NntpApp.nntp.rar
{
	/// <summary>
	/// Represents the method that will handle the DataAvailable event of a RarExtractStream object.
	/// </summary>
	public delegate void DataAvailableHandler(object sender, DataAvailableEventArgs e);
}

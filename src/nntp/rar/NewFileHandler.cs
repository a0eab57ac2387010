namespace NntpApp.nntp.rar
{
	/// <summary>
	/// Represents the method that will handle the NewFile event of a RarExtractStream object.
	/// </summary>
	public delegate void NewFileHandler(object sender, NewFileEventArgs e);
}

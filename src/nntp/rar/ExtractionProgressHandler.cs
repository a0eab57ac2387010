namespace NntpApp.nntp.rar
{
	/// <summary>
	/// Represents the method that will handle the ExtractionProgress event of a RarExtractStream object.
	/// </summary>
	public delegate void ExtractionProgressHandler(object sender, ExtractionProgressEventArgs e);
}

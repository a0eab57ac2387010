namespace NntpApp.nntp.rar
{
	/// <summary>
	/// Represents the method that will handle the PasswordRequired event of a RarExtractStream object.
	/// </summary>
	public delegate void PasswordRequiredHandler(object sender, PasswordRequiredEventArgs e);
}

namespace NntpApp.util
{
	/// <summary>
	/// Values are written into files, so numbers must not change; numbering starts at 1, not 0.
	/// </summary>
	public enum ProgramVariant
	{
		// values are written into file, so don't change orderings!
		Windows=1, Linux=2, OSX_Universal=3, OSX_i386=4, OSX_PPC=5
	}
}

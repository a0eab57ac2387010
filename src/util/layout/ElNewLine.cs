namespace NntpApp.util.layout
{
	/// <summary>
	/// Ends the line; on a line with nothing on it, it leaves an empty line.
	/// </summary>
	public class ElNewLine : Element
	{
		internal override void Place(LayoutControl.Flow flow) {
			flow.NewLine(flow.Font.Height);
		}
	}
}

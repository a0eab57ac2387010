/*
 * Declares an enum of five styles: three image placements, Link and Config.
 */
namespace NntpApp.controls
{
	public enum XToolbarStyle
	{
		ImageTop,
		ImageLeft,
		ImageRight,
		Link,
		Config
	}
}

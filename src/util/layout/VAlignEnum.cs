/*
 * Declares three vertical alignments; Top is the implicit default value 0.
 */
namespace NntpApp.util.layout
{
	public enum VAlignEnum
	{
		Top, Middle, Bottom
	}
}

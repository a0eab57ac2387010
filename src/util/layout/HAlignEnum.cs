/*
 * Declares three horizontal alignments; Left is the implicit default value 0.
 */
using System.Windows.Forms;

namespace NntpApp.util.layout
{
	public enum HAlignEnum
	{
		Left, Center, Right
	}

}

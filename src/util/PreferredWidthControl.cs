/*
 * Declares an interface whose single method returns a preferred width as an integer.
 */
using System.Windows.Forms;

namespace NntpApp.util
{
	public interface PreferredWidthControl
	{
		int GetPreferredWidth();
	}
}

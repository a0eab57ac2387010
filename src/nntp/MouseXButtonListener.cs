/*
 * Declares an interface with one callback reporting flags for the X1 and X2 mouse buttons.
 */
using System.Windows.Forms;

namespace NntpApp.nntp
{
	public interface MouseXButtonListener
	{
		void OnMouseXButton(bool isX1, bool isX2);
	}
}

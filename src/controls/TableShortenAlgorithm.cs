/*
 * Declares a delegate that takes a Graphics, Font, pixel width and text, and returns a string.
 */
using System.Drawing;

namespace NntpApp.controls
{
	public delegate string TableShortenAlgorithm(Graphics g, Font font, int width, string text);
}

using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp;

namespace NntpApp.util
{
	public static class WinUtil
	{
		/// <summary>
		/// Gives a form or user control the program's background colour.
		/// </summary>
		public static void InitColors(Control c) {
			c.BackColor = ZalraDorColors.Control;
		}

		/// <summary>
		/// Shows or clears the wait cursor on the control. May be called from any thread; a
		/// control that is gone or has no window yet is left alone.
		/// </summary>
		public static void SetBusy(Control c, bool busy) {
			if (c.IsDisposed || !c.IsHandleCreated)
				return;
			if (c.InvokeRequired) {
				c.BeginInvoke(new MethodInvoker(delegate { SetBusy(c, busy); }));
				return;
			}
			c.Cursor = busy ? Cursors.WaitCursor : Cursors.Default;
		}

		/// <summary>
		/// Widens each button whose text does not fit; a button anchored right keeps its right edge.
		/// </summary>
		public static void FixButtons(Graphics g, params Button[] buttons) {
			foreach (Button b in buttons) {
				int width = GraphicsUtil.MeasureString(g, b.Font, b.Text) + 16;
				if (width <= b.Width)
					continue;
				if ((b.Anchor & AnchorStyles.Right) != 0)
					b.Left -= width - b.Width;
				b.Width = width;
			}
		}

		/// <summary>
		/// Puts OK on the row of Cancel, 6 pixels to its left.
		/// </summary>
		public static void FixOKCancel(Control owner, Button ok, Button cancel) {
			if (cancel == null)
				return;
			ok.Top = cancel.Top;
			ok.Left = cancel.Left - 6 - ok.Width;
		}

		/// <summary>
		/// Lays the controls out from left to right, starting where the first one is; a number
		/// between them is a gap in pixels. A label gets the width of its text, a
		/// PreferredWidthControl the width it asks for.
		/// </summary>
		public static void FixLayout(Graphics g, params object[] items) {
			int x = -1;
			foreach (object item in items) {
				if (item is int) {
					x += (int)item;
					continue;
				}
				Control c = (Control)item;
				if (x == -1)
					x = c.Left;
				if (c is PreferredWidthControl)
					c.Width = ((PreferredWidthControl)c).GetPreferredWidth();
				else if (c is Label && !(c is LinkLabel) && c.Text.Length > 0)
					c.Width = GraphicsUtil.MeasureString(g, c.Font, c.Text) + 4;
				c.Left = x;
				x += c.Width;
			}
		}

		/// <summary>
		/// Cuts the box's text after maxLines lines; with keepCaret the caret stays where it was,
		/// else it goes to the end.
		/// </summary>
		public static void LimitTextBoxLines(TextBox box, int maxLines, bool keepCaret) {
			string[] lines = box.Text.Split('\n');
			if (lines.Length <= maxLines)
				return;
			int caret = box.SelectionStart;
			box.Text = string.Join("\n", lines, 0, maxLines).TrimEnd('\r');
			box.Select(keepCaret ? Math.Min(caret, box.Text.Length) : box.Text.Length, 0);
		}

		/// <summary>
		/// Opens a web address or mailto: link with the system's program for it.
		/// </summary>
		public static void OpenURL(string url) {
			Open(url);
		}

		public static void OpenFile(string path) {
			Open(path);
		}

		private static void Open(string target) {
			try {
				Process.Start(new ProcessStartInfo(target) { UseShellExecute = true });
			} catch (Exception e) {
				AppLog.Log("Open " + target, e);
			}
		}
	}
}

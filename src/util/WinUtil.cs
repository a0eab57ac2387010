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

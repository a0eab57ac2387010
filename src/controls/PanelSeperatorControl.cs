using System;
using System.Drawing;
using System.Windows.Forms;

namespace NntpApp.controls
{
	/// <summary>
	/// The bar above a panel, by which it is dragged to another height, with a close box at its
	/// right end that raises ClickClose. Mouse events outside the box go to the event handlers.
	/// </summary>
	public class PanelSeperatorControl : Control
	{
		private const int BoxSize = 9;

		private bool doPaint = true;

		public event EventHandler ClickClose;

		public PanelSeperatorControl() {
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw, true);
		}

		/// <summary>
		/// False leaves the bar blank.
		/// </summary>
		public bool DoPaint {
			get { return doPaint; }
			set { doPaint = value; Invalidate(); }
		}

		private Rectangle CloseBox {
			get { return new Rectangle(Width - BoxSize - 4, (Height - BoxSize) / 2, BoxSize, BoxSize); }
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			if (!doPaint)
				return;
			Graphics g = e.Graphics;
			g.DrawLine(SystemPens.ControlDark, 0, 0, Width, 0);
			int y = Height / 2;
			for (int x = Width / 2 - 12; x <= Width / 2 + 12; x += 4)
				g.FillRectangle(SystemBrushes.ControlDark, x, y - 1, 2, 2);
			Rectangle box = CloseBox;
			g.DrawRectangle(SystemPens.ControlDark, box);
			g.DrawLine(SystemPens.ControlText, box.Left + 2, box.Top + 2, box.Right - 2, box.Bottom - 2);
			g.DrawLine(SystemPens.ControlText, box.Left + 2, box.Bottom - 2, box.Right - 2, box.Top + 2);
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			Cursor = doPaint && CloseBox.Contains(e.Location) ? Cursors.Default : Cursors.SizeNS;
			base.OnMouseMove(e);
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			if (e.Button == MouseButtons.Left && CloseBox.Contains(e.Location)) {
				if (ClickClose != null)
					ClickClose(this, EventArgs.Empty);
				return;
			}
			base.OnMouseDown(e);
		}
	}
}

/*
 * AddItem collects items, each paint lays them out again from their image and text sizes, and they
 * are drawn left to right. hot holds the item under the pointer, which gets a frame, and a left
 * click runs that item's handler. While the control is disabled, images are drawn grayed, text
 * uses GrayText and no frame is drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NntpApp.controls
{
	/// <summary>
	/// A row of items, each an image with an optional text to its right, that run their handler
	/// when clicked.
	/// </summary>
	public class XToolbar : Control
	{
		private class Item
		{
			public string Text;
			public Image Image;
			public EventHandler OnClick;
			public Rectangle Bounds;
		}

		private List<Item> items = new List<Item>();
		private Item hot;

		/// <summary>
		/// Pixels between an item's content and its highlight frame.
		/// </summary>
		public int BoundsSpacing = 2;
		public int ItemSpacing = 10;
		public int MarginLeft, MarginRight, MarginTop, MarginBottom;

		public XToolbar() {
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw, true);
		}

		public void AddItem(string text, Image image, EventHandler onClick) {
			Item item = new Item();
			item.Text = text;
			item.Image = image;
			item.OnClick = onClick;
			items.Add(item);
			Invalidate();
		}

		private void Arrange(Graphics g) {
			// The first item starts BoundsSpacing inside the left margin so that its frame,
			// widened by BoundsSpacing, begins at MarginLeft.
			int x = MarginLeft + BoundsSpacing;
			foreach (Item item in items) {
				int w = item.Image != null ? item.Image.Width : 0;
				int h = item.Image != null ? item.Image.Height : 0;
				if (item.Text != null) {
					Size size = TextRenderer.MeasureText(g, item.Text, Font);
					// A 4-pixel gap separates image and text only when there is an image, and
					// OnPaint advances by the same 4 after the image.
					w += (w > 0 ? 4 : 0) + size.Width;
					h = Math.Max(h, size.Height);
				}
				// Bounds cover only the content, while the frame and the hit area are these bounds
				// widened by BoundsSpacing.
				item.Bounds = new Rectangle(x, MarginTop + BoundsSpacing, w, h);
				// Each item takes its width plus BoundsSpacing on both sides and then ItemSpacing.
				// With the defaults, a 16-pixel image alone advances x by 16 + 4 + 10 = 30.
				x += w + 2 * BoundsSpacing + ItemSpacing;
			}
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			Arrange(e.Graphics);
			foreach (Item item in items) {
				Rectangle r = item.Bounds;
				if (item == hot && Enabled) {
					Rectangle frame = Rectangle.Inflate(r, BoundsSpacing, BoundsSpacing);
					// DrawRectangle draws one pixel past the width and height, so this shrink
					// keeps the outline inside the inflated area.
					frame.Width--;
					frame.Height--;
					e.Graphics.DrawRectangle(SystemPens.ControlDark, frame);
				}
				int x = r.X;
				if (item.Image != null) {
					// Images are centred vertically in the item's height, which can be taller than
					// the image when the text is taller.
					if (Enabled)
						e.Graphics.DrawImage(item.Image, x, r.Y + (r.Height - item.Image.Height) / 2, item.Image.Width, item.Image.Height);
					else
						ControlPaint.DrawImageDisabled(e.Graphics, item.Image, x, r.Y + (r.Height - item.Image.Height) / 2, BackColor);
					x += item.Image.Width + 4;
				}
				if (item.Text != null)
					TextRenderer.DrawText(e.Graphics, item.Text, Font, new Point(x, r.Y), Enabled ? ForeColor : SystemColors.GrayText);
			}
		}

		private Item ItemAt(Point p) {
			foreach (Item item in items) {
				// The hit test uses the framed area, so the spacing around the content also counts
				// as part of the item.
				if (Rectangle.Inflate(item.Bounds, BoundsSpacing, BoundsSpacing).Contains(p))
					return item;
			}
			return null;
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			Item item = ItemAt(e.Location);
			if (item != hot) {
				hot = item;
				Invalidate();
			}
		}

		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave(e);
			hot = null;
			Invalidate();
		}

		protected override void OnMouseClick(MouseEventArgs e) {
			base.OnMouseClick(e);
			Item item = ItemAt(e.Location);
			// An item without a handler still highlights, but clicking it does nothing.
			if (item != null && e.Button == MouseButtons.Left && item.OnClick != null)
				item.OnClick(this, EventArgs.Empty);
		}
	}
}

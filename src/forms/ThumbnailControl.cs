/*
 * Draws a list of thumbnails itself as a grid of 160 x 150 cells, with as many columns as fit the
 * width. It scrolls vertically through AutoScrollMinSize. AddThumbnails decodes each thumbnail's
 * bytes into a Bitmap kept in images, and ClearThumbnails disposes those bitmaps. thumbnails keeps
 * the display order and selected holds the chosen entries. Mouse handling edits selected, then
 * notifies the ArticleCommands object, which reads a copy of the selection through its delegate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.thumbnail;

namespace NntpApp.forms {
	/// <summary>
	/// Thumbnails as a scrolling grid of their images with the file names below. A click selects
	/// one, Ctrl+click adds or removes one, a double click opens the thumbnails of its thread.
	/// </summary>
	public class ThumbnailControl : ScrollableControl {
		private const int CellWidth = 160;
		private const int CellHeight = 150;
		/// <summary>
		/// Top part of each cell kept for the image; the file name is drawn below it.
		/// </summary>
		private const int ImageHeight = 124;

		private List<Thumbnail> thumbnails = new List<Thumbnail>();
		private Dictionary<Thumbnail, Image> images = new Dictionary<Thumbnail, Image>();
		private List<Thumbnail> selected = new List<Thumbnail>();
		private ArticleCommands commands;

		public ThumbnailControl() {
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			BackColor = SystemColors.Window;
			// The delegate returns a copy, so later clicks do not change a list the commands
			// already hold.
			commands = new ArticleCommands(this, delegate { return new List<Thumbnail>(selected); });
		}

		/// <summary>
		/// The commands for the selected thumbnails.
		/// </summary>
		public ArticleCommands ArticleCommands {
			get { return commands; }
		}

		public void ClearThumbnails() {
			// The bitmaps were created by AddThumbnails, so they are disposed here before the
			// references are dropped.
			foreach (Image image in images.Values)
				image.Dispose();
			images.Clear();
			thumbnails.Clear();
			selected.Clear();
			UpdateScrollSize();
			commands.FireSelectionChanged();
			Invalidate();
		}

		/// <summary>
		/// A thumbnail without a readable image shows as an empty frame.
		/// </summary>
		public void AddThumbnails(List<Thumbnail> list) {
			foreach (Thumbnail th in list) {
				thumbnails.Add(th);
				if (th.Content == null)
					continue;
				try {
					// Image.FromStream needs its stream for the image's lifetime; copying into a
					// new Bitmap removes that tie so the stream can go.
					using (Image image = Image.FromStream(new MemoryStream(th.Content)))
						images[th] = new Bitmap(image);
				} catch (Exception e) {
					// A broken image is only logged. The thumbnail stays in the list and draws as
					// an empty frame.
					AppLog.Log("Thumbnail " + th.FileName, e);
				}
			}
			UpdateScrollSize();
			Invalidate();
		}

		private int Columns {
			// Never fewer than one column, even when narrower than a cell; a width of 500 gives 3
			// columns.
			get { return Math.Max(1, ClientSize.Width / CellWidth); }
		}

		private void UpdateScrollSize() {
			// Rounds up, so 7 thumbnails in 3 columns need 3 rows, 450 pixels tall. A width of 1
			// means no horizontal scrolling.
			int rows = (thumbnails.Count + Columns - 1) / Columns;
			AutoScrollMinSize = new Size(1, rows * CellHeight);
		}

		protected override void OnResize(EventArgs e) {
			base.OnResize(e);
			// A width change alters the column count and so the row count.
			UpdateScrollSize();
		}

		private Rectangle CellBounds(int index) {
			// AutoScrollPosition is zero or negative, so adding it moves cells up as the view
			// scrolls. Index 4 in 3 columns is column 1, row 1, at (160, 150) before scrolling.
			return new Rectangle(index % Columns * CellWidth + AutoScrollPosition.X,
				index / Columns * CellHeight + AutoScrollPosition.Y, CellWidth, CellHeight);
		}

		private int IndexAt(Point p) {
			for (int i = 0; i < thumbnails.Count; i++) {
				if (CellBounds(i).Contains(p))
					return i;
			}
			return -1;
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			for (int i = 0; i < thumbnails.Count; i++) {
				Rectangle cell = CellBounds(i);
				if (!cell.IntersectsWith(e.ClipRectangle))
					continue;
				Thumbnail th = thumbnails[i];
				bool isSelected = selected.Contains(th);
				Rectangle inner = Rectangle.Inflate(cell, -4, -4);
				if (isSelected)
					e.Graphics.FillRectangle(SystemBrushes.Highlight, inner);
				Rectangle imageArea = new Rectangle(inner.X + 2, inner.Y + 2, inner.Width - 4, ImageHeight - 8);
				Image image;
				if (images.TryGetValue(th, out image)) {
					// Shrinks to fit but never enlarges. In the 148 x 116 image area, a 296 x 232
					// image gets scale 0.5 and draws as 148 x 116, centred.
					float scale = Math.Min(1f, Math.Min((float)imageArea.Width / image.Width, (float)imageArea.Height / image.Height));
					int w = (int)(image.Width * scale), h = (int)(image.Height * scale);
					e.Graphics.DrawImage(image, imageArea.X + (imageArea.Width - w) / 2, imageArea.Y + (imageArea.Height - h) / 2, w, h);
				} else {
					e.Graphics.DrawRectangle(SystemPens.ControlDark, imageArea.X, imageArea.Y, imageArea.Width - 1, imageArea.Height - 1);
				}
				// The text starts 120 pixels below the inner top and is 142 - 124 + 4 = 22 pixels
				// high.
				Rectangle textArea = new Rectangle(inner.X, inner.Y + ImageHeight - 4, inner.Width, inner.Bottom - inner.Y - ImageHeight + 4);
				TextRenderer.DrawText(e.Graphics, th.FileName, Font, textArea, isSelected ? SystemColors.HighlightText : ForeColor,
					TextFormatFlags.HorizontalCenter | TextFormatFlags.Top | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			Focus();
			if (e.Button != MouseButtons.Left)
				return;
			int index = IndexAt(e.Location);
			// Ctrl+click on empty space changes nothing; on a thumbnail it toggles that thumbnail
			// in or out.
			if ((ModifierKeys & Keys.Control) != 0) {
				if (index == -1)
					return;
				if (!selected.Remove(thumbnails[index]))
					selected.Add(thumbnails[index]);
			} else {
				// A plain click replaces the selection, and on empty space clears it.
				selected.Clear();
				if (index != -1)
					selected.Add(thumbnails[index]);
			}
			commands.FireSelectionChanged();
			Invalidate();
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e) {
			base.OnMouseDoubleClick(e);
			// OnMouseDown runs first for the same click, so a plain double click has already made
			// this thumbnail the selection.
			if (e.Button == MouseButtons.Left && IndexAt(e.Location) != -1)
				commands.OpenThread();
		}
	}
}

/*
 * SetupPages builds the items, each paint lays them out again and draws them, and mouse moves keep
 * the link under the pointer in hot. A left click on a link calls the delegate given to SetupPages
 * with that link's page. Items with a null Link, meaning the current page and the "..."
 * separators, are drawn in ColorText and ignore the mouse. The visited colour comes from
 * VisitedLinks, checked by link string at each paint.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.controls
{
	/// <summary>
	/// A row of page links: the current page as plain text, the others as links that the mouse
	/// highlights and that show in another colour once visited.
	/// </summary>
	public class LinkListControl : Control
	{
		public delegate void LinkClickedDlg(object param);

		private static readonly Color ColorVisited = Color.Purple;

		private class Item
		{
			public string Text;
			public int Page;
			public string Link;
			public Rectangle Bounds;
		}

		private List<Item> items = new List<Item>();
		private Item hot;
		private LinkClickedDlg onClick;

		public Color ColorMouseOver = Color.Red;
		public Color ColorNormal = Color.Blue;
		public Color ColorText = Color.Black;
		public Font FontText;
		public int HSpace = 5;

		public LinkListControl() {
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw, true);
		}

		public void Clear() {
			items.Clear();
			hot = null;
			Invalidate();
		}

		/// <summary>
		/// Shows at most maxLinks pages around currentPage, and the first and the last page
		/// behind "..." when they fall outside. A click calls onClick with the page number; the
		/// link of page n is linkPrefix + n.
		/// </summary>
		public void SetupPages(int currentPage, int numPages, int maxLinks, LinkClickedDlg onClick, string linkPrefix) {
			this.onClick = onClick;
			items.Clear();
			hot = null;
			// The window is centred on currentPage and then moved back if it would run past
			// numPages. For example, with currentPage 9, numPages 10 and maxLinks 5, first is 7,
			// last becomes 10, then first becomes 6, so pages 6 to 10 show.
			int first = Math.Max(1, currentPage - maxLinks / 2);
			int last = Math.Min(numPages, first + maxLinks - 1);
			first = Math.Max(1, last - maxLinks + 1);
			// Page 1 goes before the window, and "..." is added only when at least one page lies
			// between it and first.
			if (first > 1) {
				AddPage(1, linkPrefix, currentPage);
				if (first > 2)
					items.Add(new Item() { Text = "..." });
			}
			for (int page = first; page <= last; page++)
				AddPage(page, linkPrefix, currentPage);
			// The last page is handled the same way: "..." appears only when a page is skipped
			// between last and numPages.
			if (last < numPages) {
				if (last < numPages - 1)
					items.Add(new Item() { Text = "..." });
				AddPage(numPages, linkPrefix, currentPage);
			}
			Invalidate();
		}

		private void AddPage(int page, string linkPrefix, int currentPage) {
			// The current page gets no link, so it is drawn as text and cannot be hovered or
			// clicked.
			items.Add(new Item() { Text = page.ToString(), Page = page, Link = page == currentPage ? null : linkPrefix + page });
		}

		private Font GetFont(Item item) {
			// FontText, when set, applies only to items without a link, and links always use the
			// control's Font.
			return item.Link == null && FontText != null ? FontText : Font;
		}

		private void Arrange(Graphics g) {
			int x = 0;
			foreach (Item item in items) {
				Size size = TextRenderer.MeasureText(g, item.Text, GetFont(item), Size.Empty, TextFormatFlags.NoPadding);
				// Bounds are computed again at every paint, with each item centred vertically, so
				// they follow changes of font and height.
				item.Bounds = new Rectangle(x, (Height - size.Height) / 2, size.Width, size.Height);
				x += size.Width + HSpace;
			}
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			Arrange(e.Graphics);
			foreach (Item item in items) {
				Color color = ColorText;
				if (item.Link != null)
					color = item == hot ? ColorMouseOver : VisitedLinks.Instance.IsVisited(item.Link) ? ColorVisited : ColorNormal;
				TextRenderer.DrawText(e.Graphics, item.Text, GetFont(item), item.Bounds.Location, color, TextFormatFlags.NoPadding);
			}
		}

		private Item LinkAt(Point p) {
			foreach (Item item in items) {
				if (item.Link != null && item.Bounds.Contains(p))
					return item;
			}
			return null;
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			Item item = LinkAt(e.Location);
			// Only a change of hovered link repaints and swaps the cursor, which avoids a redraw
			// on every pixel of movement.
			if (item != hot) {
				hot = item;
				Cursor = item != null ? Cursors.Hand : Cursors.Default;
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
			Item item = LinkAt(e.Location);
			// LinkAt finds only items added by SetupPages, which stores onClick in the same call.
			if (item != null && e.Button == MouseButtons.Left)
				onClick(item.Page);
		}
	}
}

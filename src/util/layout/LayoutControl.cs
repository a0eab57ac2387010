using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace NntpApp.util.layout
{
	/// <summary>
	/// Shows a list of elements (text, links, images, margins) flowed into lines of the control's
	/// width, scrolling when they are taller. Ctrl+C copies the content as text.
	/// </summary>
	public class LayoutControl : ScrollableControl
	{
		private static readonly StringFormat Format = NewFormat();

		internal List<Element> elements = new List<Element>();
		internal List<Piece> pieces = new List<Piece>();

		/// <summary>
		/// An element, or one word or run of spaces of it, at its place.
		/// </summary>
		internal class Piece
		{
			public Element Element;
			public string Text;
			public RectangleF Bounds;
		}

		/// <summary>
		/// The state while elements are placed: position, margins and the pieces of the open line.
		/// </summary>
		internal class Flow
		{
			public float X, MaxX;
			public int Y, Left, Right, Width;
			public bool AfterWrap;
			public Font Font;
			private Graphics g;
			private List<Piece> pieces;
			private List<Piece> line = new List<Piece>();
			private int lineHeight;

			public Flow(Graphics g, Font font, int width, List<Piece> pieces) {
				this.g = g;
				Font = font;
				Width = width;
				this.pieces = pieces;
			}

			public int Limit {
				get { return Width - Right; }
			}

			public bool LineEmpty {
				get { return line.Count == 0; }
			}

			/// <summary>
			/// Width in pixels with fractions, so that text measured in parts lines up like text
			/// measured at once (NFO art).
			/// </summary>
			public float Measure(string text, Font font) {
				return g.MeasureString(text, font, PointF.Empty, Format).Width;
			}

			public void Add(Element el, string text, float width, int height) {
				Piece p = new Piece();
				p.Element = el;
				p.Text = text;
				p.Bounds = new RectangleF(X, Y, width, height);
				line.Add(p);
				X += width;
				lineHeight = Math.Max(lineHeight, height);
				AfterWrap = false;
			}

			/// <summary>
			/// Ends the line; a line with nothing on it is emptyHeight high.
			/// </summary>
			public void NewLine(int emptyHeight) {
				int height = line.Count == 0 ? emptyHeight : lineHeight;
				foreach (Piece p in line) {
					ElImage image = p.Element as ElImage;
					if (image != null && image.VAlign == VAlignEnum.Middle)
						p.Bounds.Y += (height - p.Bounds.Height) / 2;
					else if (image != null && image.VAlign == VAlignEnum.Bottom)
						p.Bounds.Y += height - p.Bounds.Height;
					MaxX = Math.Max(MaxX, p.Bounds.Right);
					pieces.Add(p);
				}
				line.Clear();
				Y += height;
				X = Left;
				lineHeight = 0;
				AfterWrap = false;
			}

			public void Wrap() {
				NewLine(0);
				AfterWrap = true;
			}
		}

		private static StringFormat NewFormat() {
			StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone();
			format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
			return format;
		}

		public LayoutControl() {
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			TabStop = true;
		}

		/// <summary>
		/// Appends elements to the content and lays it out again.
		/// </summary>
		public void AddElements(List<Element> elements) {
			this.elements.AddRange(elements);
			Relayout();
		}

		private void Relayout() {
			List<Piece> placed = new List<Piece>();
			int width = ClientSize.Width;
			Flow flow;
			using (Bitmap b = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(b)) {
				flow = new Flow(g, Font, width, placed);
				foreach (Element el in elements)
					el.Place(flow);
				flow.NewLine(0);
			}
			pieces = placed;
			AutoScrollMinSize = new Size(flow.MaxX > width ? (int)Math.Ceiling(flow.MaxX) : 0, flow.Y);
			Invalidate();
		}

		/// <summary>
		/// The content as text, from each element's ToTextStr.
		/// </summary>
		internal string ToText() {
			StringBuilder sb = new StringBuilder();
			foreach (Element el in elements)
				sb.Append(el.ToTextStr);
			return sb.ToString();
		}

		protected override void OnResize(EventArgs e) {
			base.OnResize(e);
			if (elements.Count > 0)
				Relayout();
		}

		protected override void OnFontChanged(EventArgs e) {
			base.OnFontChanged(e);
			if (elements.Count > 0)
				Relayout();
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			Point offset = AutoScrollPosition;
			foreach (Piece p in pieces) {
				RectangleF r = p.Bounds;
				r.Offset(offset);
				if (!r.IntersectsWith(e.ClipRectangle))
					continue;
				ElText text = p.Element as ElText;
				if (text != null) {
					using (Brush brush = new SolidBrush(text.GetColor(ForeColor)))
						e.Graphics.DrawString(p.Text, text.Font, brush, r.Location, Format);
				} else
					e.Graphics.DrawImage(((ElImage)p.Element).Image, r);
			}
		}

		private ElLink LinkAt(Point location) {
			location.Offset(-AutoScrollPosition.X, -AutoScrollPosition.Y);
			foreach (Piece p in pieces) {
				if (p.Element is ElLink && p.Bounds.Contains(location))
					return (ElLink)p.Element;
			}
			return null;
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			Focus();
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			if (LinkAt(e.Location) != null)
				Cursor = Cursors.Hand;
			else
				ResetCursor();
		}

		protected override void OnMouseClick(MouseEventArgs e) {
			base.OnMouseClick(e);
			ElLink link = LinkAt(e.Location);
			if (e.Button == MouseButtons.Left && link != null)
				link.OnClicked();
		}

		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			if (e.Control && e.KeyCode == Keys.C) {
				string text = ToText();
				if (text.Length > 0)
					Clipboard.SetText(text);
			}
		}
	}
}

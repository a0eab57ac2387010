using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.controls
{
	/// <summary>
	/// A list of items in columns under a header. Each column shows images and a text got from the
	/// item. A click on a sortable header raises Sort, which sorts the list; clicks on rows raise
	/// ClickItem and DoubleClickItem with the id of the column hit.
	/// </summary>
	public class Table<T> : Control
	{
		public delegate void SortEventHandler(List<T> list, string column, bool down);
		public delegate void ClickItemHandler(T item, int index, string column);
		public delegate Image ImageDlg(T item);
		public delegate string TextDlg(T item);
		public delegate TextStyle TextStyleDlg(T item);

		public event SortEventHandler Sort;
		public event ClickItemHandler ClickItem;
		public event ClickItemHandler DoubleClickItem;

		private const TextFormatFlags Flags = TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis
			| TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine;

		/// <summary>
		/// A cell's text with its colour (Color.Empty for the table's) and alignment: -1 left,
		/// 0 centred, 1 right.
		/// </summary>
		public class TextStyle
		{
			public string Text;
			public Color Color = Color.Empty;
			public int Align = -1;

			public TextStyle(string text) {
				Text = text;
			}
		}

		public class Column
		{
			public string ID;
			public string Title;
			public int Width;
			/// <summary>
			/// Upper bound for a width read by LoadConfig; 0 for none.
			/// </summary>
			public int MaxWidth;
			public bool ShowSortArrow = true;
			public bool CanSort = true;
			/// <summary>
			/// Whether LoadConfig may put the column at another place.
			/// </summary>
			public bool CanMove = true;

			internal List<ImageDlg> images = new List<ImageDlg>();
			internal List<int> imageWidths = new List<int>();
			internal TextDlg text;
			internal TextStyleDlg textStyle;

			public void AddImage(ImageDlg getImage, int width) {
				images.Add(getImage);
				imageWidths.Add(width);
			}

			public void AddText(TextDlg getText) {
				text = getText;
			}

			public void AddTextStyle(TextStyleDlg getTextStyle) {
				textStyle = getTextStyle;
			}

			internal TextStyle GetTextStyle(T item) {
				if (textStyle != null)
					return textStyle(item);
				if (text != null)
					return new TextStyle(text(item));
				return null;
			}
		}

		private List<Column> columns = new List<Column>();
		private List<T> items = new List<T>();
		private VScrollBar scrollBar = new VScrollBar();
		private int selected = -1;
		private List<int> marked = new List<int>();
		private string sortColumn;
		private bool sortDown;
		private bool scrollBarAlwaysVisible;

		public int HeaderHeight = 18;
		public int ItemHeight = 16;
		public bool CanChangeSelection = true;
		public SelectionMode SelectionMode = SelectionMode.One;

		/// <summary>
		/// Keys typed in the table go to this text box.
		/// </summary>
		public TextControlAdapter RedirectInputToTextbox;

		public Table() {
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			scrollBar.Dock = DockStyle.Right;
			scrollBar.Visible = false;
			scrollBar.ValueChanged += delegate { Invalidate(); };
			Controls.Add(scrollBar);
		}

		public bool ScrollBarAlwaysVisible {
			get { return scrollBarAlwaysVisible; }
			set { scrollBarAlwaysVisible = value; UpdateScrollBar(); }
		}

		/// <summary>
		/// The list shown; the table keeps this list object, and Sort handlers sort it in place.
		/// </summary>
		public List<T> Items {
			get { return items; }
			set {
				items = value;
				if (selected >= items.Count)
					selected = -1;
				marked.Clear();
				if (selected != -1)
					marked.Add(selected);
				UpdateScrollBar();
				Invalidate();
			}
		}

		public Column AddColumn(string id, string title, int width) {
			Column col = new Column();
			col.ID = id;
			col.Title = title;
			col.Width = width;
			columns.Add(col);
			return col;
		}

		/// <summary>
		/// Marks the column the list is sorted by, for the arrow and the next header click.
		/// </summary>
		public void SetSort(string column, bool down) {
			sortColumn = column;
			sortDown = down;
			Invalidate();
		}

		/// <summary>
		/// Column titles from the texts keyed by the column ids, where the section has them.
		/// </summary>
		public void Localize(XResource resources) {
			foreach (Column col in columns) {
				string title = resources[col.ID];
				if (title != null)
					col.Title = title;
			}
		}

		/// <summary>
		/// Applies the layout kept in config.txt under "Table.name": "id:width" entries separated
		/// by commas, in the order the columns are shown.
		/// </summary>
		public void LoadConfig(string name) {
			string value = AppConfig.Instance.GetString("Table." + name, null);
			if (value == null)
				return;
			int place = 0;
			foreach (string entry in value.Split(',')) {
				string[] parts = entry.Split(':');
				Column col = columns.Find(c => c.ID == parts[0]);
				if (col == null || parts.Length != 2)
					continue;
				int width = StringUtil.ToInt(parts[1], col.Width);
				col.Width = col.MaxWidth > 0 ? Math.Min(width, col.MaxWidth) : width;
				while (place < columns.Count && !columns[place].CanMove)
					place++;
				if (col.CanMove && place < columns.Count) {
					columns.Remove(col);
					columns.Insert(place, col);
					place++;
				}
			}
			Invalidate();
		}

		/// <summary>
		/// The selected items in list order; with SelectionMode MultiSimple or MultiExtended a
		/// click with Ctrl adds or removes a row and one with Shift selects the rows up to it.
		/// </summary>
		public List<T> SelectedItems {
			get {
				List<T> list = new List<T>();
				for (int i = 0; i < items.Count; i++) {
					if (marked.Contains(i))
						list.Add(items[i]);
				}
				return list;
			}
		}

		public void SetNoSelection() {
			selected = -1;
			marked.Clear();
			Invalidate();
		}

		/// <summary>
		/// Scrolls so that the row at index is the top row.
		/// </summary>
		public void ScrollTo(int index) {
			scrollBar.Value = Math.Max(0, Math.Min(index, scrollBar.Maximum));
		}

		private int VisibleRows {
			get { return Math.Max(1, (ClientSize.Height - HeaderHeight) / ItemHeight); }
		}

		private void UpdateScrollBar() {
			int rows = VisibleRows;
			scrollBar.Maximum = Math.Max(0, items.Count - 1);
			scrollBar.LargeChange = rows;
			scrollBar.Visible = scrollBarAlwaysVisible || items.Count > rows;
			scrollBar.Enabled = items.Count > rows;
			if (scrollBar.Value > Math.Max(0, items.Count - rows))
				scrollBar.Value = Math.Max(0, items.Count - rows);
		}

		protected override void OnResize(EventArgs e) {
			base.OnResize(e);
			UpdateScrollBar();
		}

		protected override void OnPaint(PaintEventArgs e) {
			Graphics g = e.Graphics;
			g.Clear(BackColor);
			int x = 0;
			foreach (Column col in columns) {
				Rectangle r = new Rectangle(x, 0, col.Width, HeaderHeight);
				ControlPaint.DrawButton(g, r, ButtonState.Normal);
				Rectangle text = new Rectangle(x + 3, 0, col.Width - 6, HeaderHeight);
				if (col.ID == sortColumn && col.ShowSortArrow) {
					int ax = r.Right - 12, ay = HeaderHeight / 2;
					Point[] arrow = sortDown
						? new Point[] { new Point(ax, ay - 2), new Point(ax + 7, ay - 2), new Point(ax + 3, ay + 2) }
						: new Point[] { new Point(ax, ay + 2), new Point(ax + 7, ay + 2), new Point(ax + 3, ay - 2) };
					g.FillPolygon(SystemBrushes.ControlDarkDark, arrow);
					text.Width -= 12;
				}
				TextRenderer.DrawText(g, col.Title, Font, text, ForeColor, Flags);
				x += col.Width;
			}
			int top = scrollBar.Value;
			for (int i = top; i < items.Count && i < top + VisibleRows + 1; i++) {
				int y = HeaderHeight + (i - top) * ItemHeight;
				bool isSelected = marked.Contains(i);
				if (isSelected)
					g.FillRectangle(SystemBrushes.Highlight, 0, y, x, ItemHeight);
				int cx = 0;
				foreach (Column col in columns) {
					DrawCell(g, col, items[i], new Rectangle(cx, y, col.Width, ItemHeight), isSelected);
					cx += col.Width;
				}
			}
		}

		private void DrawCell(Graphics g, Column col, T item, Rectangle r, bool isSelected) {
			int x = r.X + 2;
			for (int i = 0; i < col.images.Count; i++) {
				Image image = col.images[i](item);
				if (image != null)
					g.DrawImage(image, x + (col.imageWidths[i] - image.Width) / 2, r.Y + (r.Height - image.Height) / 2, image.Width, image.Height);
				x += col.imageWidths[i];
			}
			TextStyle style = col.GetTextStyle(item);
			if (style == null || style.Text == null)
				return;
			Color color = isSelected ? SystemColors.HighlightText : style.Color.IsEmpty ? ForeColor : style.Color;
			TextFormatFlags align = style.Align < 0 ? TextFormatFlags.Left : style.Align == 0 ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Right;
			TextRenderer.DrawText(g, style.Text, Font, new Rectangle(x, r.Y, r.Right - x - 2, r.Height), color, Flags | align);
		}

		private Column ColumnAt(int x) {
			int left = 0;
			foreach (Column col in columns) {
				if (x >= left && x < left + col.Width)
					return col;
				left += col.Width;
			}
			return null;
		}

		private int RowAt(int y) {
			if (y < HeaderHeight)
				return -1;
			int index = (y - HeaderHeight) / ItemHeight + scrollBar.Value;
			return index < items.Count ? index : -1;
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			Focus();
			Column col = ColumnAt(e.X);
			if (e.Button == MouseButtons.Right && CanChangeSelection && RowAt(e.Y) != -1 && !marked.Contains(RowAt(e.Y)))
				Select(RowAt(e.Y));
			if (e.Button != MouseButtons.Left || col == null)
				return;
			if (e.Y < HeaderHeight) {
				if (e.Clicks == 1 && col.CanSort)
					ClickHeader(col);
				return;
			}
			int index = RowAt(e.Y);
			if (index == -1)
				return;
			if (CanChangeSelection && SelectionMode != SelectionMode.None)
				Select(index);
			if (e.Clicks == 1 && ClickItem != null)
				ClickItem(items[index], index, col.ID);
		}

		private void Select(int index) {
			bool multi = SelectionMode == SelectionMode.MultiSimple || SelectionMode == SelectionMode.MultiExtended;
			if (multi && (ModifierKeys & Keys.Control) != 0) {
				if (!marked.Remove(index))
					marked.Add(index);
			} else if (multi && (ModifierKeys & Keys.Shift) != 0 && selected != -1) {
				marked.Clear();
				for (int i = Math.Min(selected, index); i <= Math.Max(selected, index); i++)
					marked.Add(i);
				index = selected;
			} else {
				marked.Clear();
				marked.Add(index);
			}
			selected = index;
			Invalidate();
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e) {
			base.OnMouseDoubleClick(e);
			Column col = ColumnAt(e.X);
			int index = RowAt(e.Y);
			if (e.Button == MouseButtons.Left && col != null && index != -1 && DoubleClickItem != null)
				DoubleClickItem(items[index], index, col.ID);
		}

		/// <summary>
		/// A click on the sorted column turns the order round; on another column it sorts down.
		/// </summary>
		private void ClickHeader(Column col) {
			sortDown = col.ID == sortColumn ? !sortDown : true;
			sortColumn = col.ID;
			if (Sort != null)
				Sort(items, sortColumn, sortDown);
			Invalidate();
		}

		protected override void OnMouseWheel(MouseEventArgs e) {
			base.OnMouseWheel(e);
			ScrollTo(scrollBar.Value - e.Delta / 40);
		}

		protected override void OnKeyPress(KeyPressEventArgs e) {
			base.OnKeyPress(e);
			if (RedirectInputToTextbox != null)
				RedirectInputToTextbox.Type(e.KeyChar);
		}
	}
}

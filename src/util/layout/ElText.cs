using System.Drawing;

namespace NntpApp.util.layout
{
	/// <summary>
	/// Text wrapped at spaces to the width left between the margins; '\n' breaks the line and runs
	/// of spaces are kept except at the start of a wrapped line.
	/// </summary>
	public class ElText : Element
	{
		public delegate void ClickedDlg(string text, object param);

		internal string Text;
		internal Font Font;

		/// <summary>
		/// Pixels added below each line of this text.
		/// </summary>
		public int LineSpacing { get; set; }

		public ElText(Font font, string text) {
			Font = font;
			Text = text;
			LineSpacing = 2;
			ToTextStr = text;
		}

		internal virtual Color GetColor(Color foreColor) {
			return foreColor;
		}

		internal override void Place(LayoutControl.Flow flow) {
			int height = Font.Height + LineSpacing;
			int i = 0;
			while (i < Text.Length) {
				char c = Text[i];
				if (c == '\n') {
					flow.NewLine(height);
					i++;
					continue;
				}
				int j = i;
				if (c == ' ') {
					while (j < Text.Length && Text[j] == ' ')
						j++;
					if (!flow.AfterWrap)
						flow.Add(this, Text.Substring(i, j - i), flow.Measure(Text.Substring(i, j - i), Font), height);
				} else {
					while (j < Text.Length && Text[j] != ' ' && Text[j] != '\n')
						j++;
					string word = Text.Substring(i, j - i);
					float width = flow.Measure(word, Font);
					if (!flow.LineEmpty && flow.X + width > flow.Limit)
						flow.Wrap();
					flow.Add(this, word, width, height);
				}
				i = j;
			}
		}
	}
}

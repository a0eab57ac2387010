/*
 * Lays text out in a LayoutControl and checks where the words land. Words wrap inside a margin,
 * the margin ends before a new line, and a wider control lays the text out again.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using NntpApp.util.layout;
using Xunit;

namespace NntpApp.Tests {
	[Collection("UI")]
	public class LayoutTests {
		[Fact]
		public void TextWrapsAtSpacesIntoLinesOfTheWidthInsideTheMargins() {
			Ui.Run(() => {
				using (LayoutControl layout = new LayoutControl()) {
					layout.Size = new Size(150, 300);
					// The left inset is 10 and the right inset is 20, so in a 150 wide control the
					// text must stay between x 10 and x 130.
					ElMargin margin = new ElMargin(10, 20);
					layout.AddElements(new List<Element> {
						margin,
						new ElText(layout.Font, "one two three four five six seven eight nine ten eleven twelve"),
						new ElMarginEnd(margin),
						new ElNewLine(),
						new ElText(layout.Font, "last")
					});
					List<LayoutControl.Piece> words = layout.pieces.Where(p => p.Text.Trim().Length > 0).ToList();
					Assert.Equal(13, words.Count);
					List<float> lines = words.Select(p => p.Bounds.Y).Distinct().ToList();
					Assert.True(lines.Count >= 4);
					foreach (LayoutControl.Piece p in words.Take(12)) {
						// Every wrapped word fits inside the margin. Every line it sits on starts
						// with a piece at x 10, so the wrap breaks the text into lines rather than
						// clipping it.
						Assert.True(p.Bounds.X >= 10 && p.Bounds.Right <= 130, p.Text);
						Assert.Contains(layout.pieces, q => q.Bounds.Y == p.Bounds.Y && q.Bounds.X == 10);
					}
					Assert.DoesNotContain(layout.pieces, p => p.Text.Trim().Length == 0 && p.Bounds.X == 10);
					// The margin is closed before the new line, so "last" starts at the left edge.
					// The scroll height ends at its bottom.
					Assert.Equal(0f, words[12].Bounds.X);
					Assert.Equal(words[12].Bounds.Bottom, (float)layout.AutoScrollMinSize.Height);

					// At 2000 wide, the twelve words fit on one line and "last" sits on a second
					// line.
					layout.Width = 2000;
					Assert.Equal(2, layout.pieces.Where(p => p.Text.Trim().Length > 0).Select(p => p.Bounds.Y).Distinct().Count());
				}
			});
		}
	}
}

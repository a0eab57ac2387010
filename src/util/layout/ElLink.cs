using System.Drawing;

namespace NntpApp.util.layout
{
	/// <summary>
	/// Text that raises Clicked with its Param when clicked.
	/// </summary>
	public class ElLink : ElText
	{
		public object Param { get; set; }

		public event ClickedDlg Clicked;

		public ElLink(Font font, string text) : base(font, text) {
		}

		internal override Color GetColor(Color foreColor) {
			return Color.DarkBlue;
		}

		internal void OnClicked() {
			if (Clicked != null)
				Clicked(Text, Param);
		}
	}
}

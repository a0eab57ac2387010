/*
 * Shows the disclaimer as rich text in a strip that the user can drag to resize or close.
 * Paragraphs come from the "Disclaimer" resources, with the partner name substituted. Each
 * paragraph is parsed by a chain of splitters, from line breaks to links to bold text to plain
 * text, all built on Find. The strip does not resize itself. It raises FrameSizeChanged and leaves
 * the actual sizing to whoever subscribes. A left drag on the frame or its separator reports size
 * deltas; another mouse button, a double click or the separator's close click reports a close.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

using NntpApp.nntp;
using NntpApp.util;
using NntpApp.nntp.zalrador;
using NntpApp.util.layout;



namespace NntpApp.forms
{
    public class ZalraDorDisclaimerFrame : UserControl
    {
        static XResource resources = new XResource("Disclaimer");

        /// <summary>
        /// When relative is true, value is a pixel change in height (positive means grow). When it
        /// is false, value is 0, and the frame is asking to be closed.
        /// </summary>
        public delegate void SizeChangedHandler(bool relative, int value);
        public event SizeChangedHandler FrameSizeChanged;

        private NntpApp.controls.PanelSeperatorControl panelSeperatorControl;
        private NntpApp.util.layout.LayoutControl layoutControl;

        public ZalraDorDisclaimerFrame()
        {
            InitializeComponent();
            InitDisclaimerText();
            WinUtil.InitColors(this);
            panelSeperatorControl.BackColor = ZalraDorColors.Control;
        }

        /// <summary>
        /// Reads paragraph ids "1" to "10", falling back to "old_" plus the same number. A number
        /// with neither string is skipped, so gaps in the numbering are allowed.
        /// </summary>
        private void InitDisclaimerText()
        {
            List<Element> els = new List<Element>();
            els.Add(new ElVSpace(5));
            els.Add(new ElMargin(8));
            for (int i = 1; i <= 10; i++)
            {
                string id = Convert.ToString(i);
                string str = resources.GetStringNull(id);
                if (str == null)
                {
                    str = resources.GetStringNull("old_" + i);
                    if (str == null)
                        continue;
                }

                str = RewriteDisclaimer(str);

                AddWithLineBreaks(els, str);
            }

            layoutControl.AddElements(els);
        }

        /// <summary>
        /// Replaces every case-sensitive "ZalraDor" with the partner string, and only when that
        /// string is non-null.
        /// </summary>
        private string RewriteDisclaimer(string str)
        {
            if (str == null)
                return null;
            string partner = Partner.GetRewriteDisclaimer();
            if (partner != null)
                str = str.Replace("ZalraDor", partner);

            return str;
        }

        /// <summary>
        /// Parsing order matters: the text is split on &lt;br&gt; first, each piece on {…} links,
        /// then on &lt;b&gt;…&lt;/b&gt;. So a link may contain neither &lt;br&gt; nor a complete
        /// bold pair.
        /// </summary>
        private void AddWithLineBreaks(List<Element> els, string str)
        {
            string strPre;
            string strFound;
            while (Find("<br>", null, ref str, out strPre, out strFound))
            {
                AddWithLinks(els, strPre);
                ElNewLine el = new ElNewLine();
                // When the control is converted to text, each break becomes a blank line.
                el.ToTextStr = "\r\n\r\n";
                els.Add(el);
            }
            AddWithLinks(els, str);
        }

        private void AddWithLinks(List<Element> els, string str)
        {
            string strPre;
            string strFound;
            // Braces are removed from the link text. For "mail {a@b} now", the pieces are "mail",
            // the link "a@b" and "now".
            while (Find("{", "}", ref str, out strPre, out strFound))
            {
                // An empty trim array makes TrimEnd and TrimStart remove whitespace, so the
                // spacing around a link comes only from its " link " ToTextStr.
                AddWithBold(els, strPre.TrimEnd(new char[] { }));
                AddLink(els, strFound);
                str = str.TrimStart(new char[] { });
            }
            AddWithBold(els, str);
        }

        private void AddWithBold(List<Element> els, string str)
        {
            string strPre;
            string strFound;
            while (Find("<b>", "</b>", ref str, out strPre, out strFound))
            {
                AddPlainText(els, strPre);
                // The tags are dropped, and the enclosed text becomes its own element in the
                // control's font, bold.
                els.Add(new ElText(new Font(layoutControl.Font, FontStyle.Bold), strFound));
            }
            AddPlainText(els, str);
        }

        private void AddPlainText(List<Element> els, string str)
        {
            if (str.Length > 0)
                els.Add(new ElText(layoutControl.Font, str));
        }

        private void AddLink(List<Element> els, string link)
        {
            ElLink el = new ElLink(layoutControl.Font, link);
            el.Clicked += new ElText.ClickedDlg(elLink_Clicked);
            el.Param = link;
            // Pads the link with spaces in text output, replacing the whitespace trimmed from its
            // neighbours.
            el.ToTextStr = " " + link + " ";
            els.Add(el);
        }

        private void elLink_Clicked(string text, object param)
        {
            // Only an address containing '@' does anything when clicked; any other link text is
            // ignored.
            if (text.IndexOf('@') != -1)
            {
                WinUtil.OpenURL("mailto:" + text);
            }
        }

        /// <summary>
        /// Cuts the first tagged span off the front of str and returns true. With tagEnd null, it
        /// splits only at tagStart and strFound stays null. With "&lt;b&gt;"/"&lt;/b&gt;" and
        /// "x&lt;b&gt;y&lt;/b&gt;z", strPre is "x", strFound is "y", and str becomes "z".
        /// </summary>
        private bool Find(string tagStart, string tagEnd, ref string str, out string strPre, out string strFound)
        {
            strPre = null;
            strFound = null;
            int startIndex = str.IndexOf(tagStart);
            if (startIndex == -1)
                return false;
            if (tagEnd == null)
            {
                strPre = str.Substring(0, startIndex);
                str = str.Substring(startIndex + tagStart.Length);
                return true;
            }
            int endIndex = str.IndexOf(tagEnd, startIndex + 1);
            // An unmatched opening tag returns false and leaves str unchanged, so the rest of the
            // text, tag included, is added as ordinary text.
            if (endIndex == -1)
                return false;

            strPre = str.Substring(0, startIndex);
            strFound = str.Substring(startIndex + tagStart.Length, endIndex - (startIndex + tagStart.Length));
            str = str.Substring(endIndex + tagEnd.Length);

            return true;
        }


        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.panelSeperatorControl = new NntpApp.controls.PanelSeperatorControl();
            this.layoutControl = new NntpApp.util.layout.LayoutControl();
            this.SuspendLayout();
            // 
            // panelSeperatorControl
            // 
            this.panelSeperatorControl.Cursor = System.Windows.Forms.Cursors.SizeNS;
            this.panelSeperatorControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelSeperatorControl.DoPaint = true;
            this.panelSeperatorControl.Location = new System.Drawing.Point(0, 0);
            this.panelSeperatorControl.Name = "panelSeperatorControl";
            this.panelSeperatorControl.Size = new System.Drawing.Size(800, 12);
            this.panelSeperatorControl.TabIndex = 1;
            this.panelSeperatorControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelSeperatorControl_MouseDown);
            this.panelSeperatorControl.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelSeperatorControl_MouseMove);
            this.panelSeperatorControl.ClickClose += new System.EventHandler(this.panelSeperatorControl_ClickClose);
            this.panelSeperatorControl.MouseLeave += new System.EventHandler(this.panelSeperatorControl_MouseLeave);
            this.panelSeperatorControl.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelSeperatorControl_MouseUp);
            // 
            // layoutControl
            // 
            this.layoutControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.layoutControl.AutoScroll = true;
            this.layoutControl.AutoScrollMargin = new System.Drawing.Size(5, 5);
            this.layoutControl.AutoScrollMinSize = new System.Drawing.Size(0, 10);
            this.layoutControl.BackColor = System.Drawing.SystemColors.Control;
            this.layoutControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.layoutControl.Location = new System.Drawing.Point(3, 12);
            this.layoutControl.Name = "layoutControl";
            this.layoutControl.Size = new System.Drawing.Size(797, 238);
            this.layoutControl.TabIndex = 2;
            this.layoutControl.DoubleClick += new System.EventHandler(this.layoutControl_DoubleClick);
            // 
            // ZalraDorDisclaimerFrame
            // 
            this.Controls.Add(this.layoutControl);
            this.Controls.Add(this.panelSeperatorControl);
            this.Name = "ZalraDorDisclaimerFrame";
            this.Size = new System.Drawing.Size(800, 250);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ZalraDorDisclaimerFrame_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ZalraDorDisclaimerFrame_MouseMove);
            this.Resize += new System.EventHandler(this.ZalraDorDisclaimerFrame_Resize);
            this.MouseLeave += new System.EventHandler(this.ZalraDorDisclaimerFrame_MouseLeave);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ZalraDorDisclaimerFrame_MouseUp);
            this.ResumeLayout(false);

        }
        #endregion

        #endregion

        #region Panel moving

        /// <summary>
        /// moving is true between a left press and a left release. lastY is the screen Y of the
        /// last reported position, and each move is measured from it.
        /// </summary>
        bool moving;
        int lastY;

        private void panelSeperatorControl_ClickClose(object sender, EventArgs e)
        {
            ClosePanel();
        }

        private void ClosePanel()
        {
            if (FrameSizeChanged != null)
                FrameSizeChanged(false, 0);
        }

        private void ZalraDorDisclaimerFrame_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            _MouseDown(e);
        }

        private void ZalraDorDisclaimerFrame_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            _MouseUp(e);
        }


        private void ZalraDorDisclaimerFrame_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            _MouseMove(e);
        }

        private void ZalraDorDisclaimerFrame_MouseLeave(object sender, System.EventArgs e)
        {
            _MouseLeave();
        }

        private void zalraDorDisclaimer1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            _MouseDown(e);
        }

        private void zalraDorDisclaimer1_MouseLeave(object sender, System.EventArgs e)
        {
            _MouseLeave();
        }

        private void panelSeperatorControl_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            _MouseDown(e);
        }

        private void panelSeperatorControl_MouseLeave(object sender, System.EventArgs e)
        {
            _MouseLeave();
        }

        private void panelSeperatorControl_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            _MouseUp(e);
        }

        private void panelSeperatorControl_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            _MouseMove(e);
        }

        private void zalraDorDisclaimer1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            _MouseMove(e);
        }

        private void zalraDorDisclaimer1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            _MouseUp(e);
        }

        void _MouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (!moving)
                {
                    moving = true;
                    // Screen coordinates are used, so the measurement does not shift when the
                    // frame itself moves or resizes during the drag.
                    lastY = Control.MousePosition.Y;
                }
            }
            else
            {
                // Any other mouse button asks for the frame to be closed.
                ClosePanel();
            }
        }

        void _MouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && moving)
            {
                moving = false;
            }
        }

        void _MouseLeave()
        {
        }

        void _MouseEnter()
        {
        }

        void _MouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            if (moving)
            {
                int newY = Control.MousePosition.Y;

                // Dragging upward from Y 500 to 490 reports +10, so the frame grows; dragging down
                // reports a negative value.
                int relMinusSize = lastY - newY;
                lastY = newY;

                if (FrameSizeChanged != null)
                    FrameSizeChanged(true, relMinusSize);
            }
        }

        private void ZalraDorDisclaimerFrame_Resize(object sender, System.EventArgs e)
        {
            // Below 15 pixels of height the separator stops painting, since the frame is collapsed
            // to about its 12-pixel strip.
            this.panelSeperatorControl.DoPaint = this.Height < 15 ? false : true;
        }

        private void zalraDorDisclaimer1_DoubleClick(object sender, System.EventArgs e)
        {
            ClosePanel();
        }

        private void layoutControl_DoubleClick(object sender, System.EventArgs e)
        {
            // A double click on the text closes the frame, just as the separator's close click
            // does.
            ClosePanel();
        }


        #endregion
    }
}

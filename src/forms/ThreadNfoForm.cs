/*
 * Shows a post's text in a scrollable viewer where web links and newsgroup names are clickable.
 * The constructor first normalizes the raw text with CleanupText. InitText then splits it into
 * plain runs and link runs, using FindLink to find where a link starts and FindEnd to find where
 * it stops, and hands the resulting elements to the LayoutControl. Clicking a link goes through
 * el_Clicked to OpenLink, which either opens the newsgroup in the app or hands the URL to WinUtil.
 * Escape, a left double click or a middle click closes the form, and closing it disposes it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using NntpApp.util.layout;
using NntpApp.util;
using System.Collections.Generic;
using NntpApp.nntp;


namespace NntpApp.forms
{
    public class ThreadNfoForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// A link that exactly equals one of these entries is left out of the list InitText
        /// gathers; it is still shown and can still be clicked.
        /// </summary>
        static string[] IgnoredLinks = new string[] {
            "http://fly.to/coolbeans",
            "http://go.to/postassistant",
            "http://mp3bookhelper.sourceforge.net/",
            "http://www.nfo-viewer.example/comp/NFOFrameset.html",
        };

        /// <summary>
        /// Borrowed from layoutControl, so Dispose leaves it alone; only fontTextUnderline is
        /// created here and disposed here.
        /// </summary>
        private Font fontText;
        private Font fontTextUnderline;
        private NntpApp.util.layout.LayoutControl layoutControl;
        private System.ComponentModel.Container components = null;

        public ThreadNfoForm(string title, string text)
        {
            // Must run first, because fontText is read from layoutControl.Font, which
            // InitializeComponent sets to the fixed-width font.
            InitializeComponent();
            this.Text = title;
            // Tabs are expanded and control characters dropped before scanning, so the whitespace
            // that ends a link is always a space or '\n'.
            text = CleanupText(text);

            layoutControl.Focus();
            fontText = layoutControl.Font;
            fontTextUnderline = new Font(fontText, FontStyle.Underline);

            InitText(text);
            layoutControl.KeyDown += new KeyEventHandler(layoutControl_KeyDown);

            this.Icon = ZalraDor.Instance.Icon;
            WinUtil.InitColors(this);
        }

        void InitText(string text)
        {
            List<string> links = new List<string>();

            List<Element> els = new List<Element>();
            els.Add(new ElMargin(15));
            els.Add(new ElVSpace(15));
            int idx = 0;

            for (;;)
            {
                int idxLink = FindLink(text, idx);

                if (idxLink == -1)
                {
                    // The tail after the last link, or the whole text when it has no link at all.
                    if (idx < text.Length)
                        AddText(els, text.Substring(idx));
                    break;
                }

                // Empty when a link starts exactly at idx, for example at the very start of the
                // text; AddText skips it.
                AddText(els, text.Substring(idx, idxLink - idx));

                int linkEnd = FindEnd(text, idxLink);

                string link = text.Substring(idxLink, linkEnd - idxLink);
                if (!IsIgnoredLink(link))
                    links.Add(link);

                AddLink(els, link);
                // Always greater than idxLink because the match starts with a non-space character,
                // so each pass moves forward and the loop ends.
                idx = linkEnd;
            }

            layoutControl.AddElements(els);
        }

        void AddText(List<Element> els, string txt)
        {
            if (txt.Length > 0)
            {
                ElText el = new ElText(fontText, txt);
                el.LineSpacing = 0;
                els.Add(el);
            }
        }

        void AddLink(List<Element> els, string link)
        {
            if (link.Length > 0)
            {
                ElLink el = new ElLink(fontTextUnderline, link);
                el.LineSpacing = 0;
                // Param carries the full link text back to el_Clicked, which passes it to
                // OpenLink.
                el.Param = link;
                el.Clicked += new ElText.ClickedDlg(el_Clicked);
                els.Add(el);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // Only the underline font is owned by this form; the layout control owns the base
                // font.
                fontTextUnderline.Dispose();
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.layoutControl = new NntpApp.util.layout.LayoutControl();
            this.SuspendLayout();
            // 
            // layoutControl
            // 
            this.layoutControl.AutoScroll = true;
            this.layoutControl.AutoScrollMargin = new System.Drawing.Size(5, 5);
            this.layoutControl.AutoScrollMinSize = new System.Drawing.Size(0, 10);
            this.layoutControl.BackColor = System.Drawing.SystemColors.Control;
            this.layoutControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.layoutControl.Location = new System.Drawing.Point(0, 0);
            this.layoutControl.Name = "layoutControl";
            this.layoutControl.Size = new System.Drawing.Size(816, 630);
            this.layoutControl.TabIndex = 2;
            this.layoutControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.layoutControl_MouseDown);
            this.layoutControl.MouseUp += new System.Windows.Forms.MouseEventHandler(this.layoutControl_MouseUp);
            // 
            // ThreadNfoForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(816, 630);
            this.Controls.Add(this.layoutControl);
            this.Name = "ThreadNfoForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ThreadNfoForm";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ThreadNfoForm_KeyDown);
            this.Closed += new System.EventHandler(this.ThreadNfoForm_Closed);
            this.Activated += new System.EventHandler(this.ThreadNfoForm_Activated);
            this.ResumeLayout(false);

        }
        #endregion

        private void ThreadNfoForm_Closed(object sender, System.EventArgs e)
        {
            // Closing releases the form and its underline font immediately.
            this.Dispose();
        }

        private void textBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                this.Close();
        }

        private void ThreadNfoForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                this.Close();
        }

        static bool IsIgnoredLink(string link)
        {
            return ListUtil.Contains(IgnoredLinks, link);
        }

        int FindLink(string text, int start)
        {
            // Guards the IndexOf calls against a start beyond the end of the text.
            if (start >= text.Length)
                return -1;
            int idx = text.IndexOf("http://", start);
            int idxGroup = text.IndexOf("alt.binaries.", start);
            if (idx == -1 || (idxGroup != -1 && idxGroup < idx))
                return idxGroup;
            return idx;
        }

        // Skip until whitespace character
        int FindEnd(string text, int idx)
        {
            for (int i = idx; i < text.Length; i++)
                if (Char.IsWhiteSpace(text, i))
                    return i;

            return text.Length;
        }

        private void listBoxLinks_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                this.Close();
        }

        private void textBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Middle)
                Close();
        }

        private void layoutControl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                this.Close();
        }
        
        /// <summary>
        /// '\r' is dropped, '\n' is kept and resets the column, and tabs become spaces up to the
        /// next multiple of 8. Other whitespace and control characters are removed.
        /// </summary>
        string CleanupText(string text)
        {
            StringBuilder sb = new StringBuilder();
            int col = 0;
            foreach (char c in text)
            {
                if (c == '\r')
                {
                }
                else if (c == '\n')
                {
                    sb.Append('\n');
                    col = 0;
                }
                else if (c == ' ')
                {
                    sb.Append(' ');
                    col++;
                }
                else if (c == '\t')
                {
                    // Column 3 gives 8 - 3 = 5 spaces, bringing col to 8; at column 8 a tab adds a
                    // full 8.
                    int n = 8 - (col % 8);
                    for (int j = 0; j < n; j++)
                        sb.Append(' ');
                    col += n;
                }
                else if (c >= ' ' && !Char.IsWhiteSpace(c) && !Char.IsControl(c))
                {
                    sb.Append(c);
                    col++;
                }
            }
            return sb.ToString();
        }


        /// <summary>
        /// A left double click closes the viewer.
        /// </summary>
        private void layoutControl_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) != 0 && e.Clicks == 2)
                Close();
        }

        /// <summary>
        /// A middle click closes the viewer on the button's release: closed on the press, the window
        /// would miss the release and leave the button counted as held.
        /// </summary>
        private void layoutControl_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Middle) != 0)
                Close();
        }

        void el_Clicked(string text, object param)
        {
            OpenLink((string) param);
        }

        private void ThreadNfoForm_Activated(object sender, System.EventArgs e)
        {
            // Returns keyboard focus to the layout control on every activation, so its Escape
            // handler works.
            layoutControl.Focus();
        }

        void OpenLink(string link)
        {
            if (StringUtil.IsNotEmpty(link))
            {
                // Any link that starts with the newsgroup prefix opens inside the app; everything
                // else goes to the URL opener.
                if (link.StartsWith("alt.binaries"))
                {
                    NntpApp.nntp.AppCommands.OpenNewsgroup(link);
                }
                else
                {
                    WinUtil.OpenURL(link);
                }
            }
        }
    }
}

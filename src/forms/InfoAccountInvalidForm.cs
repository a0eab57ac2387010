/*
 * Shows a fixed-size dialog telling the user their account data were rejected. It has a localized
 * message with one clickable link that opens an external account-creation page, and a single
 * button that closes the dialog. The constructor overwrites the designer texts with translated
 * strings once InitializeComponent has built the controls, then marks the link area and applies
 * the shared colours. On load the button is resized, and every activation puts the focus back on
 * it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.forms {
	public class InfoAccountInvalidForm : System.Windows.Forms.Form {
		private System.Windows.Forms.LinkLabel linkLabel;
		private System.Windows.Forms.Button buttonOK;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

        private static XResource resources = new XResource("Account Invalid Info");

		public InfoAccountInvalidForm() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            Icon = ZalraDor.AppIcon;

            Text = resources.Title;
            // Each "$" in the translated text becomes a blank line. This must happen before
            // EnableLink, which searches this exact final text.
            linkLabel.Text = resources.TranslateAppName(resources["linkLabel"].Replace("$", "\n\n"), false);
            // Only one LinkArea is kept, so if both hosts appear in the text the second call's
            // area replaces the first. A host missing from the text leaves the designer's empty
            // area (0, 0).
            EnableLink("www.zalrador.com");
            EnableLink("www.zalrador.de");
            buttonOK.Text = resources.OK;

            WinUtil.InitColors(this);
		}

        /// <summary>
        /// Makes the first occurrence of link clickable by its position and length; for text "Go to
        /// a.de" and link "a.de" the area is (6, 4).
        /// </summary>
        private void EnableLink(string link) {
            int pos = linkLabel.Text.IndexOf(link);
            if (pos == -1) {
                return;
            }
            linkLabel.LinkArea = new LinkArea(pos, link.Length);
        }
        
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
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
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InfoAccountInvalidForm));
            this.linkLabel = new System.Windows.Forms.LinkLabel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // linkLabel
            // 
            this.linkLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.linkLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.linkLabel.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.linkLabel.LinkColor = System.Drawing.Color.DarkBlue;
            this.linkLabel.Location = new System.Drawing.Point(16, 16);
            this.linkLabel.Name = "linkLabel";
            this.linkLabel.Size = new System.Drawing.Size(386, 96);
            this.linkLabel.TabIndex = 0;
            this.linkLabel.Text = resources.GetString("linkLabel.Text");
            this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonOK.Location = new System.Drawing.Point(336, 128);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // InfoAccountInvalidForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.buttonOK;
            this.ClientSize = new System.Drawing.Size(418, 160);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.linkLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InfoAccountInvalidForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Zugangsdaten falsch";
            this.Activated += new System.EventHandler(this.InfoAccountInvalidForm_Activated);
            this.Load += new System.EventHandler(this.InfoAccountInvalidForm_Load);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Whatever part is clicked, the page opened comes from Partner, not from the host text
        /// shown in the label.
        /// </summary>
        private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            WinUtil.OpenURL(Partner.GetCreateAccountExternalURL());
        }

        private void buttonOK_Click(object sender, EventArgs e) {
            Close();
        }

        /// <summary>
        /// Focus goes back to OK on each activation, so Enter or Escape, both mapped to this
        /// button, close the dialog.
        /// </summary>
        private void InfoAccountInvalidForm_Activated(object sender, EventArgs e) {
            buttonOK.Focus();
        }

        /// <summary>
        /// FixButtons needs a Graphics to measure with; the using block disposes it after both
        /// adjustments.
        /// </summary>
        private void InfoAccountInvalidForm_Load(object sender, EventArgs e) {
            using (Graphics g = CreateGraphics()) {
                WinUtil.FixOKCancel(this, buttonOK, null);
                WinUtil.FixButtons(g, buttonOK);
            }
        }
    }
}

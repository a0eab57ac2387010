/*
 * Shows a fixed-size notice dialog with one clickable span in its localized text. Clicking the
 * span opens the partner's account-creation page in a browser, and the single OK button closes the
 * dialog. The constructor fills the label from resources and only then calls EnableLink, because
 * EnableLink reads the label text to turn the first brace-delimited part into the link.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using NntpApp.util;
using NntpApp.forms;

namespace NntpApp.nntp.zalrador
{
	/// <summary>
	/// Summary description for InfoMultipleTestAccountForm.
	/// </summary>
    public class InfoMultipleTestAccountForm : System.Windows.Forms.Form
	{
        private static XResource resources = new XResource("Multiple Trial Accounts");

		private System.Windows.Forms.LinkLabel linkLabel;
		private System.Windows.Forms.Button buttonOK;

		private System.ComponentModel.Container components = null;

		public InfoMultipleTestAccountForm()
		{
			InitializeComponent();
			Icon = ZalraDor.AppIcon;                            
            this.Text = resources.Title;
            buttonOK.Text = resources.OK;
            // Each "$" in the resource string becomes a CRLF line break before the app name is
            // translated in.
            linkLabel.Text = resources.TranslateAppName(resources["linkLabel"].Replace("$", "\r\n"), false);

            EnableLink();

            WinUtil.InitColors(this);
		}

		/// <summary>
		/// Removes the first "{" and the next "}" after it, and makes the text between them the
		/// link. Example: "Go {here} now" gives start 3 and end 8, so the text becomes "Go here
		/// now" with LinkArea(3, 4), which covers "here". With no "{", or no "}" after it, the text
		/// and link area stay unchanged.
		/// </summary>
		private void EnableLink()
		{
			String linkText = linkLabel.Text;
			int start = linkText.IndexOf('{');
			if (start == -1)
			{
				return;
			}
			int end = linkText.IndexOf('}', start);
			if (end == -1)
			{
				return;
			}
			linkLabel.Text = linkText.Substring(0, start) +  linkText.Substring(start + 1, end-(start + 1)) + linkText.Substring(end + 1);
			linkLabel.LinkArea = new LinkArea(start, end - start - 1);

		}

    protected override void Dispose( bool disposing )
    {
      if( disposing && components != null)
      {
        components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InfoMultipleTestAccountForm));
            this.linkLabel = new System.Windows.Forms.LinkLabel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // linkLabel
            // 
            this.linkLabel.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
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
            this.buttonOK.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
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
            // InfoMultipleTestAccountForm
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
            this.Name = "InfoMultipleTestAccountForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Kostenloser Testzugang";
            this.Activated += new System.EventHandler(this.InfoMultipleTestAccountForm_Activated);
            this.Load += new System.EventHandler(this.InfoMultipleTestAccountForm_Load);
            this.ResumeLayout(false);
        }
        #endregion

		private void linkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			WinUtil.OpenURL(Partner.GetCreateAccountExternalURL());
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void InfoMultipleTestAccountForm_Activated(object sender, System.EventArgs e)
		{
			buttonOK.Focus();
		}

		private void InfoMultipleTestAccountForm_Load(object sender, System.EventArgs e)
		{
             using (Graphics g = this.CreateGraphics())
             {
                 WinUtil.FixOKCancel(this, buttonOK, null);
                 WinUtil.FixButtons(g, buttonOK);
             }
		}
	}
}

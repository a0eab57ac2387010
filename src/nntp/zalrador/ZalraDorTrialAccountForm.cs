/*
 * Asks for an e-mail address and requests a trial account with it. The Create button is enabled
 * only while MailUtil accepts the typed address, and it stays disabled while a request runs.
 * CreateAccount calls ZalraDorTrialAccountUtil.CreateTestAccount, records success and closes the
 * dialog on an "OK" reply; on any other reply or an exception it shows an error and re-enables the
 * button from the address check. Texts come from the shared XResource set and replace the designer
 * defaults in the constructor.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using NntpApp.util;

namespace NntpApp.nntp.zalrador {
    public class ZalraDorTrialAccountForm : System.Windows.Forms.Form {
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxEMail;
        private System.Windows.Forms.Label labelInfo;

        private System.ComponentModel.Container components;

        private static XResource resources = new XResource("Create Trial Account");

        public ZalraDorTrialAccountForm() {
            InitializeComponent();
            this.Icon = forms.ZalraDor.AppIcon;

            this.Text = resources.Title;
            // Each $ in the resource text becomes a line break.
            labelInfo.Text = resources.TranslateAppName(resources["labelInfo"].Replace("$", "\n"), false);

            resources.Translate(label2, buttonOK);
            buttonCancel.Text = resources.Cancel;

            WinUtil.InitColors(this);
        }

        protected override void Dispose( bool disposing ) {
            if ( disposing ) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        private void InitializeComponent() {
            this.textBoxEMail = new System.Windows.Forms.TextBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.labelInfo = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textBoxEMail
            // 
            this.textBoxEMail.Location = new System.Drawing.Point(16, 104);
            this.textBoxEMail.Name = "textBoxEMail";
            this.textBoxEMail.Size = new System.Drawing.Size(224, 20);
            this.textBoxEMail.TabIndex = 1;
            this.textBoxEMail.TextChanged += new System.EventHandler(this.textBoxEMail_TextChanged);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonCancel.Location = new System.Drawing.Point(399, 160);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(79, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Enabled = false;
            this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonOK.Location = new System.Drawing.Point(314, 160);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(80, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "Create";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // labelInfo
            // 
            this.labelInfo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelInfo.Location = new System.Drawing.Point(16, 16);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(448, 56);
            this.labelInfo.TabIndex = 3;
            this.labelInfo.Text = "Um ZalraDor kostenlos testen zu können, geben Sie bitte Ihre E-Mail Adresse an.$$" +
                "Die Zugangsdaten werden Ihnen dann per Mail zugeschickt.";
            // 
            // label2
            // 
            this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label2.Location = new System.Drawing.Point(16, 80);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(424, 23);
            this.label2.TabIndex = 4;
            this.label2.Text = "Ihre E-Mail Adresse: ";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ZalraDorTrialAccountForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(482, 192);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.textBoxEMail);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ZalraDorTrialAccountForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Kostenloser Testzugang";
            this.Load += new System.EventHandler(this.ZalraDorTrialAccountForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void buttonCancel_Click(object sender, System.EventArgs e) {
            Close();
        }

        private bool CanSubmit() {
            if (!util.MailUtil.IsValidAddress(textBoxEMail.Text)) {
                return false;
            }

            return true;
        }

        private void CheckSubmitEnabled() {
            buttonOK.Enabled = CanSubmit();
        }

        /// <summary>
        /// The address is checked again before the button is disabled for the request.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e) {
            if (!CanSubmit()) {
                return;
            }

            buttonOK.Enabled = false;

            CreateAccount();
        }

        private void textBoxEMail_TextChanged(object sender, System.EventArgs e) {
            CheckSubmitEnabled();
        }

        private void CreateAccount() {
            Program.SetLanguage();

            String mail = textBoxEMail.Text;

            try {
                // Set once the form has been closed, so the finally block does not reset the busy
                // state on it.
                bool isClosed = false;

                WinUtil.SetBusy(this, true);

                try {
                    String result = ZalraDorTrialAccountUtil.CreateTestAccount(mail);
                    // Only the exact reply "OK" counts as success and marks the account as
                    // created.
                    if (result == "OK") {
                        MessageBox.Show(forms.ZalraDor.Instance,
                            resources.GetString("err_success_text"),
                            resources.GetString("err_success_caption"),
                            MessageBoxButtons.OK, MessageBoxIcon.Information);

                        ZalraDorTrialAccountUtil.SetCreatedAccount();

                        Close();
                        isClosed = true;

                        return;
                    } else {
                        // An empty reply becomes the no-response text, and a reply starting with
                        // "error-" in any case becomes the general error text. Any other reply is
                        // shown as it is in place of {0}.
                        if (result == "") {
                            result = resources.GetString("err_no_response");
                        } else if (result.ToLower().StartsWith("error-")) {
                            result = resources.GetString("err_general");
                        }

                        MessageBox.Show(forms.ZalraDor.Instance,
                            resources.GetString("err_result_text").Replace("{0}", result),
                            resources.GetString("err_result_caption"),
                            MessageBoxButtons.OK, MessageBoxIcon.Error);

                        CheckSubmitEnabled();
                    }
                } catch (Exception ex) {
                    MessageBox.Show(forms.ZalraDor.Instance,
                        resources.TranslateAppName(resources.GetString("err_connect_text").Replace("{0}", ex.Message), false),
                        resources.GetString("err_connect_caption"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);

                    CheckSubmitEnabled();
                } finally {
                    if (!isClosed) {
                        WinUtil.SetBusy(this, false);
                    }
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Runs after the constructor has set the translated button texts. The Graphics created for
        /// FixButtons is disposed when the block ends.
        /// </summary>
        private void ZalraDorTrialAccountForm_Load(object sender, System.EventArgs e) {
            using (Graphics g = CreateGraphics()) {
                WinUtil.FixOKCancel(this, buttonOK, buttonCancel);
                WinUtil.FixButtons(g, buttonCancel, buttonOK);
            }
        }
    }
}

/*
 * Asks the user to confirm deleting thumbnails from the servers, with an option to stop asking.
 * Confirm skips the dialog when that option is stored in the app config or the program runs as
 * admin. Otherwise it shows this form modally and returns true only for a Yes result, which only
 * the delete button sets. The closing handler writes the option back to the config.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.nntp.zalrador
{
	public class ConfirmDeleteThumbnailForm : Form
	{
        private static XResource resources = new XResource("Delete Thumbnail Info");
        private Label label1;
        private Label label2;
        private Button buttonDelete;
        private Button buttonCancel;
		private CheckBox checkNotShowAgain;
		private System.ComponentModel.Container components = null;

		public ConfirmDeleteThumbnailForm()
		{
			InitializeComponent();
            // Default result, so Confirm sees a result other than Yes unless the delete button was
            // used.
            DialogResult = DialogResult.No;
            Icon = NntpApp.forms.ZalraDor.AppIcon;
            Text = resources["title"];
            // Replaces the designer's built-in texts with entries from the resource set; the
            // cancel button's text is looked up by key instead.
            resources.Translate(new Control[] { label1, label2, checkNotShowAgain, buttonDelete });
            buttonCancel.Text = resources["cancel"];

            WinUtil.InitColors(this);
		}

        public static bool Confirm(Control parent)
        {
            if (AppConfig.Instance.GetBool("confirm.delete.thumbnail", false))
            {
                return true;
            }
            if (Program.IsAdmin)
            {
                return true;
            }
            DialogResult res;
            using (ConfirmDeleteThumbnailForm form = new ConfirmDeleteThumbnailForm())
            {
                res = form.ShowDialog(parent);
            }
            return res == DialogResult.Yes;
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.checkNotShowAgain = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(352, 40);
			this.label1.TabIndex = 0;
			this.label1.Text = "Hinweis: Die Thumbnails werden auf den Servern gelöscht und stehen danach den " +
				"ZalraDor Mitgliedern nicht mehr zur Verfügung!";
			// 
			// label2
			// 
			this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label2.Location = new System.Drawing.Point(16, 56);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(352, 48);
			this.label2.TabIndex = 1;
			this.label2.Text = "Bitte löschen Sie Thumbnails nur, wenn diese gegen unsere AGB verstossen (z.B. wegen Spam).  ";
			// 
			// buttonDelete
			// 
			this.buttonDelete.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.buttonDelete.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonDelete.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonDelete.Location = new System.Drawing.Point(228, 140);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.TabIndex = 2;
			this.buttonDelete.Text = "Löschen";
			this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonCancel.Location = new System.Drawing.Point(308, 140);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(72, 23);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Abbrechen";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// checkNotShowAgain
			// 
			this.checkNotShowAgain.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkNotShowAgain.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.checkNotShowAgain.Location = new System.Drawing.Point(16, 104);
			this.checkNotShowAgain.Name = "checkNotShowAgain";
			this.checkNotShowAgain.Size = new System.Drawing.Size(352, 24);
			this.checkNotShowAgain.TabIndex = 4;
			this.checkNotShowAgain.Text = "Meldung nicht mehr anzeigen .";
			// 
			// ConfirmDeleteThumbnailForm
			// 
			this.AcceptButton = this.buttonDelete;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(392, 174);
			this.ControlBox = false;
			this.Controls.Add(this.checkNotShowAgain);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonDelete);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfirmDeleteThumbnailForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Thumbnails löschen";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ConfirmDeleteForm_Closing);
			this.Load += new System.EventHandler(this.ConfirmDeleteThumbnailForm_Load);
			this.ResumeLayout(false);

		}

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.No;
            Close();
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Yes;
            Close();
        }

        private void ConfirmDeleteForm_Closing(object sender, CancelEventArgs e)
        {
            // Runs on every close, including cancel, so a checked box makes later Confirm calls
            // return true without asking.
            if (checkNotShowAgain.Checked)
            {
                AppConfig.Instance.SetBool("confirm.delete.thumbnail", true);
            }
        }

		private void ConfirmDeleteThumbnailForm_Load(object sender, System.EventArgs e)
		{
			using (Graphics g = CreateGraphics())
			{
				WinUtil.FixOKCancel(this, buttonDelete, buttonCancel);
				WinUtil.FixButtons(g, new Button[] { buttonDelete, buttonCancel });
			}
		}
	}
}

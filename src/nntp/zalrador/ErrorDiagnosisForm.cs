/*
 * Runs an ErrorDiagnosis when the form loads and shows each message it reports as a bulleted entry
 * in a scrolling layout control. The diagnosis reports through its OnMessage and Finished events.
 * Both handlers pass the event through Invoke, so the layout is changed on the form's UI thread.
 * Until Finished arrives, the OK button stays disabled and the cursor stays AppStarting. Closing
 * the form disposes it, and disposing cancels a diagnosis that is still running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.util;
using NntpApp.util.layout;
using NntpApp.forms;

namespace NntpApp.nntp.zalrador {
	/// <summary>
	/// Description of ErrorDiagnosisForm.
	/// </summary>
	public class ErrorDiagnosisForm : Form {
		/// <summary>
		/// Static and shared by every instance; supplies the title and the OK and Cancel texts, and
		/// translates the log-file button.
		/// </summary>
		private static XResource	resources = new XResource("Error Diagnosis");

		/// <summary>
		/// Created in Load and cancelled in Dispose, so each diagnosis lives no longer than its
		/// form.
		/// </summary>
		ErrorDiagnosis errorDiagnosis;

		private Button buttonOK;
		private Button buttonCancel;
		private LayoutControl layoutControl;
		private Panel panelFrame;
		private Button buttonLogFile;
		private Container components;

		public ErrorDiagnosisForm() {
			InitializeComponent();
			Icon = ZalraDor.AppIcon;

			Text = resources["title"];
			resources.Translate(new Control[] {buttonLogFile});
			buttonOK.Text = resources["ok"];
			buttonCancel.Text = resources["cancel"];

			WinUtil.InitColors(this);
		}
		/// <summary>
		/// Cancels the diagnosis before the components go, so it stops reporting to a form that is
		/// being torn down.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing) {
				if(errorDiagnosis != null)
					errorDiagnosis.Cancel();

				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.layoutControl = new LayoutControl();
			this.panelFrame = new Panel();
			this.buttonLogFile = new Button();
			this.panelFrame.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOK.Enabled = false;
			this.buttonOK.FlatStyle = FlatStyle.System;
			this.buttonOK.Location = new Point(460, 364);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.FlatStyle = FlatStyle.System;
			this.buttonCancel.Location = new Point(540, 364);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			// 
			// layoutControl
			// 
			this.layoutControl.AutoScroll = true;
			this.layoutControl.AutoScrollMargin = new Size(5, 5);
			this.layoutControl.AutoScrollMinSize = new Size(0, 10);
			this.layoutControl.BackColor = SystemColors.ControlLight;
			this.layoutControl.Dock = DockStyle.Fill;
			this.layoutControl.Font = new Font("Arial", 9.75F);
			this.layoutControl.Location = new Point(0, 0);
			this.layoutControl.Name = "layoutControl";
			this.layoutControl.Size = new Size(604, 332);
			this.layoutControl.TabIndex = 2;
			// 
			// panelFrame
			// 
			this.panelFrame.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.panelFrame.BorderStyle = BorderStyle.Fixed3D;
			this.panelFrame.Controls.Add(this.layoutControl);
			this.panelFrame.Location = new Point(8, 12);
			this.panelFrame.Name = "panelFrame";
			this.panelFrame.Size = new Size(608, 336);
			this.panelFrame.TabIndex = 3;
			// 
			// buttonLogFile
			// 
			this.buttonLogFile.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.buttonLogFile.FlatStyle = FlatStyle.System;
			this.buttonLogFile.Location = new Point(8, 364);
			this.buttonLogFile.Name = "buttonLogFile";
			this.buttonLogFile.TabIndex = 4;
			this.buttonLogFile.Text = "Log File";
			this.buttonLogFile.Click += new EventHandler(this.buttonLogFile_Click);
			// 
			// ErrorDiagnosisForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(624, 398);
			this.Controls.Add(this.buttonLogFile);
			this.Controls.Add(this.panelFrame);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Cursor = Cursors.AppStarting;
			this.MaximizeBox = false;
			this.Name = "ErrorDiagnosisForm";
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "ErrorDiagnosisForm";
			this.Load += new EventHandler(this.ErrorDiagnosisForm_Load);
			this.Closed += new EventHandler(this.ErrorDiagnosisForm_Closed);
			this.panelFrame.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Sizes the buttons with a Graphics, seeds the layout with a 10,10 margin and 10 px of
		/// space, then starts a new diagnosis. Any earlier diagnosis is cancelled before it is
		/// replaced.
		/// </summary>
		void ErrorDiagnosisForm_Load(object sender, EventArgs e) {
			using(Graphics g = this.CreateGraphics()) {
				WinUtil.FixOKCancel(this, buttonOK, buttonCancel);
				WinUtil.FixButtons(g, new Button[] {buttonOK, buttonCancel});
				WinUtil.FixButtons(g, new Button[] {buttonLogFile});
			}

			List<Element> list = new List<Element>();
			list.Add(new ElMargin(10, 10));
			list.Add(new ElVSpace(10));
			layoutControl.AddElements(list);

			if(errorDiagnosis != null)
				errorDiagnosis.Cancel();
			errorDiagnosis = new ErrorDiagnosis();
			errorDiagnosis.OnMessage += new ErrorDiagnosis.MessageDlg(errorDiagnosis_OnMessage);
			errorDiagnosis.Finished += new ErrorDiagnosis.FinishedDlg(errorDiagnosis_Finished);
			errorDiagnosis.Start();
		}

		void ErrorDiagnosisForm_Closed(object sender, EventArgs e) {
			Dispose();
		}


		/// <summary>
		/// An event that arrives after the form is disposed is dropped. The empty catch also
		/// swallows an Invoke that fails while the form is closing.
		/// </summary>
		void errorDiagnosis_OnMessage(ErrorDiagnosisMessage msg) {
			try {
				if(!IsDisposed)
					Invoke(new ErrorDiagnosis.MessageDlg(_OnMessage), new object[] {msg});
			} catch(Exception) {
			}
		}

		void errorDiagnosis_Finished() {
			try {
				if(!IsDisposed)
					Invoke(new ErrorDiagnosis.FinishedDlg(_Finished));
			} catch(Exception) {
			}
		}

		/// <summary>
		/// Builds one entry: a blank text, an optional bullet centred vertically, then the message
		/// indented by a 23 px margin, a line break and an 8 px gap. ToTextStr gives the entry the
		/// plain-text form "- text" followed by a blank line.
		/// </summary>
		void _OnMessage(ErrorDiagnosisMessage msg) {
			try {
				List<Element> list = new List<Element>();
				
				list.Add(new ElText(layoutControl.Font, " "));

				Image errorTypeImage = GetErrorTypeImage(msg.ErrorType);
				if(errorTypeImage != null) {
					ElImage imgErrorType = new ElImage(errorTypeImage, false, 4);
					imgErrorType.VAlign = VAlignEnum.Middle;
					list.Add(imgErrorType);
				}

				ElMargin margin = new ElMargin(23, 0);
				list.Add(margin);
				ElText el = new ElText(layoutControl.Font, msg.Text);
				el.ToTextStr = "- " + msg.Text + "\r\n\r\n";
				list.Add(el);
				list.Add(new ElMarginEnd(margin));
				list.Add(new ElNewLine());

				list.Add(new ElVSpace(8));
				layoutControl.AddElements(list);
			} catch(Exception) {
			}
		}

		/// <summary>
		/// Error, Info, Success and Warning get red, blue, green and yellow bullets; any other
		/// value falls back to red.
		/// </summary>
		private Image GetErrorTypeImage(ErrorType errorType) {
			if(errorType == ErrorType.Error)
				return Images.BulletRed;
			if(errorType == ErrorType.Info)
				return Images.BulletBlue;
			if(errorType == ErrorType.Success)
				return Images.BulletGreen;
			if(errorType == ErrorType.Warning)
				return Images.BulletYellow;
			return Images.BulletRed;
		}

		/// <summary>
		/// Restores the cursor, clears the busy state, enables OK and adds 20 px below the last
		/// message.
		/// </summary>
		void _Finished() {
			try {
				Cursor = Cursors.Default;
				WinUtil.SetBusy(this, false);
				buttonOK.Enabled = true;

				List<Element> list = new List<Element>();
				list.Add(new ElVSpace(20));
				layoutControl.AddElements(list);
			} catch(Exception) {
			}
		}

		void buttonCancel_Click(object sender, EventArgs e) {
			Close();
		}

		private void buttonOK_Click(object sender, System.EventArgs e) {
			Close();
		}

		/// <summary>
		/// Opens log.txt from the configuration folder.
		/// </summary>
		private void buttonLogFile_Click(object sender, System.EventArgs e) {
			WinUtil.OpenFile(System.IO.Path.Combine(Program.CfgPath, "log.txt"));
		}
	}
}

/*
 * Shows the comments of one file group in a resizable window that a ThreadCommentControl fills.
 * Callers construct the form, then call Init, which sets the title from the group and passes the
 * group, its comments and the comment ID to highlight on to the control. Escape or a middle click
 * on either the form or the control closes the window, and closing disposes it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using NntpApp.util;
using NntpApp.forms;
using NntpApp.nntp.thumbnail;

namespace NntpApp.nntp.zalrador
{
	/// <summary>
	/// Summary description for ThreadCommentForm.
	/// </summary>
	public class ThreadCommentForm : Form
	{
        private static XResource resources = new XResource("Filegroup Comment Form");

        private ThreadCommentControl threadCommentControl;
        private System.ComponentModel.Container components = null;

		public ThreadCommentForm()
		{
			InitializeComponent();
			WinUtil.InitColors(this);

            this.Icon = ZalraDor.AppIcon;
		}

        public void Init(Filegroup thread, List<Comment> comments, long highlightCommentID)
        {
            this.Text = resources.Title + ": " + thread.Title;
            threadCommentControl.Init(thread, comments, highlightCommentID);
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
			this.threadCommentControl = new ThreadCommentControl();
			this.SuspendLayout();
			// 
			// threadCommentControl
			// 
			this.threadCommentControl.Anchor =  (System.Windows.Forms.AnchorStyles)
                ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;
			this.threadCommentControl.Location = new System.Drawing.Point(0, 0);
			this.threadCommentControl.Name = "threadCommentControl";
			this.threadCommentControl.Size = new System.Drawing.Size(808, 600);
			this.threadCommentControl.TabIndex = 0;
			this.threadCommentControl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.threadCommentControl_KeyDown);
			this.threadCommentControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.threadCommentControl_MouseDown);
			// 
			// ThreadCommentForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(808, 598);
			this.Controls.Add(this.threadCommentControl);
			this.Name = "ThreadCommentForm";
            this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Kommentare";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ThreadCommentForm_KeyDown);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ThreadCommentForm_MouseDown);
			this.Closed += new System.EventHandler(this.ThreadCommentForm_Closed);
			this.Activated += new System.EventHandler(this.ThreadCommentForm_Activated);
			this.ResumeLayout(false);

		}
        #endregion

		private void ThreadCommentForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// KeyCode ignores modifiers, so Escape held with Shift or Ctrl also closes the window,
			// while KeyData matches only a bare Escape.
			if (e.KeyCode == Keys.Escape || e.KeyData == Keys.Escape)
			{
                this.Close();
			}
		}

        private void ThreadCommentForm_Closed(object sender, System.EventArgs e)
        {
            // The form is disposed as soon as it closes, so the same instance can't be shown
            // again.
            this.Dispose(true);
        }

        private void ThreadCommentForm_Activated(object sender, System.EventArgs e)
		{
            threadCommentControl.Focus();
            // Each activation returns focus to the control and lets it place its own inner focus.
            threadCommentControl.InitFocus();
		}

		private void threadCommentControl_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if ( (e.Button & MouseButtons.Middle) != 0)
			{
				Close();
			}
		}

		private void ThreadCommentForm_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if ( (e.Button & MouseButtons.Middle) != 0)
			{
				Close();
			}
		}

		private void threadCommentControl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				Close();
			}
        }
    }
}

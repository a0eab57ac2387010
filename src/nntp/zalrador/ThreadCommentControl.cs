/*
 * Shows the comments of one filegroup thread as messages in a chat-style list, and lets the user
 * write a new comment with a good, neutral or bad rating and optional image and audio ratings.
 * Init has to run before the control is first shown. It stores the thread and the caller's comment
 * list and fills the list. It also sets showRatingImage and showRatingAudio, which the Load
 * handler reads to hide rows and lay out the input row. SendComment checks the input, appends the
 * new comment to that same shared list, and hands it to a background SendCommentThread. It then
 * closes the parent form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Threading;

using NntpApp.util;
using NntpApp.nntp.config;
using NntpApp.nntp.chat;

namespace NntpApp.nntp.zalrador
{
	public class ThreadCommentControl : System.Windows.Forms.UserControl
	{
		private Filegroup thread = null;
		/// <summary>
		/// Holds the caller's list object itself, so the Add in SendComment also changes the list
		/// the caller passed to Init.
		/// </summary>
		private List<Comment> comments = null;

		private NntpApp.nntp.chat.ChatMessageControl chatMessageControl;
		private System.Windows.Forms.TextBox textBoxComment;
		private System.Windows.Forms.RadioButton radioButtonGood;
		private System.Windows.Forms.RadioButton radioButtonBad;
		private System.Windows.Forms.Button buttonSend;
		private System.Windows.Forms.RadioButton radioButtonNeutral;
		private System.Windows.Forms.LinkLabel linkLabelFilegroup;
		private System.Windows.Forms.PictureBox pictureBoxFilegroup;
		private System.Windows.Forms.LinkLabel linkLabelSmiley;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.ComboBox comboBoxImage;
		private System.Windows.Forms.GroupBox groupBoxNewComment;
		private System.Windows.Forms.Label labelUserImage;
		private System.Windows.Forms.Label labelUserAudio;
		private System.Windows.Forms.Label labelImage;
		private System.Windows.Forms.Label labelAudio;
		private System.Windows.Forms.Label labelUserRating;
		private System.Windows.Forms.Label labelRating;
		private System.Windows.Forms.ComboBox comboBoxAudio;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label labelRatingValue;
		private System.Windows.Forms.Label labelImageValue;
		private System.Windows.Forms.Label labelAudioValue;
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Shared by all instances. Inside InitializeComponent, a local ComponentResourceManager
		/// with the same name hides this field.
		/// </summary>
		private static XResource resources = new XResource("Filegroup Comment Form");

		/// <summary>
		/// Passed by ref to ChatUtil.SetReplyToUser, so the value survives from one user-name click
		/// to the next.
		/// </summary>
		string lastReplyUser = null;
		/// <summary>
		/// Both flags default to true and are replaced in Init from CommentStatistics. Load and
		/// SendComment read them.
		/// </summary>
		bool showRatingImage = true;
		bool showRatingAudio = true;

		public ThreadCommentControl()
		{
			// Dieser Aufruf ist für den Windows.Forms-Designer erforderlich.
			InitializeComponent();

			// Any failure in this setup is logged under "Comments", and the control is left as far
			// as it got.
			try
			{
				chatMessageControl.SetChatFunctionsEnabled(false);
				if (Program.IsAdmin) chatMessageControl.SetCommentAdminFunctionsEnabled(true);
				chatMessageControl.HighlightMessagesForMe = true;
				chatMessageControl.HighlightMyMessages = true;
				chatMessageControl.UserClicked += new NntpApp.nntp.chat.ChatMessageControl.UserClickedDlg(chatMessageControl_UserClicked);
				chatMessageControl.MaxMessages = 2000;

				resources.Translate(linkLabelSmiley, buttonSend, groupBoxNewComment, labelUserRating, labelUserImage, labelUserAudio);
				// The summary labels take the same resource keys as the input-row labels, so both
				// rows show the same captions.
				labelRating.Text = resources["labelUserRating"];
				labelImage.Text = resources["labelUserImage"];
				labelAudio.Text = resources["labelUserAudio"];

				InitRatingCombo(comboBoxImage);
				InitRatingCombo(comboBoxAudio);

				// Read once for the initial enabled state. CheckSendEnabled reads the permission
				// again each time it runs.
				bool permission = ZalraDorPermission.CreateCommentAllowed;
				textBoxComment.Enabled = permission;
				buttonSend.Enabled = permission;
				radioButtonGood.Enabled = permission;
				radioButtonNeutral.Enabled = permission;
				radioButtonBad.Enabled = permission;
				linkLabelSmiley.Enabled = permission;
				comboBoxImage.Enabled = permission;
				comboBoxAudio.Enabled = permission;

				WinUtil.InitColors(this);
			}
			catch (Exception e)
			{
				AppLog.Log("Comments", e);
			}
		}

		/// <summary>
		/// Index 0 is a blank entry meaning no rating. Indexes 1 to 5 hold rating_5 down to
		/// rating_1. GetComboRatingValue reverses this, so index 2 gives 4.
		/// </summary>
		private void InitRatingCombo(ComboBox combo)
		{
			combo.Items.Add("");
			for (int i=5; i >= 1; i--)
			{
				combo.Items.Add(resources["rating_"+i]);
			}
			combo.SelectedIndex = 0;
		}

		/// <summary>
		/// Catches and logs any failure, so a bad thread or list leaves the view partly filled
		/// instead of throwing.
		/// </summary>
		public void Init(Filegroup thread, List<Comment> comments, long highlightCommentID)
		{
			try
			{
				this.thread = thread;
				this.comments = comments;

				// ratings
				CommentStatistics stat = new CommentStatistics(thread, comments);
				showRatingAudio = stat.ShowRatingAudio;
				showRatingImage = stat.ShowRatingImage;

				// thread title
				linkLabelFilegroup.Text = thread.Title;
				linkLabelFilegroup.LinkArea = new LinkArea(0, linkLabelFilegroup.Text.Length);

				// Later comments overwrite earlier ones, so each author maps to their last comment
				// with Rating >= 0.
				NntpApp.util.Map<string, Comment> commentMap = new NntpApp.util.Map<string, Comment>();
				foreach (Comment comment in comments)
				{
					if (comment.Rating >= 0)
					{
						commentMap[comment.Author] = comment;
					}
				}

				string highlightUser = null;
				foreach (Comment comment in comments)
				{
					// A rating icon appears only on an author's last rated comment. If Alice rated
					// in comments 1 and 3 and left comment 2 unrated, only comment 3 gets the
					// icon. When the lookup gives null, showRating stays true.
					bool showRating = true;
					Comment ratingComment = commentMap[comment.Author];
					if (ratingComment != null && ratingComment != comment)
					{
						showRating = false;
					}
					ChatMessage message = ToMessage(comment, showRating);
					// A highlightCommentID of 0 or less turns this off. The highlight goes by the
					// author name of the matched comment, not by its ID.
					if (highlightCommentID > 0 && comment.CommentID == highlightCommentID)
					{
						highlightUser = message.User;
					}
					chatMessageControl.AddMessage(message);
				}
				if (highlightUser != null) chatMessageControl.DoHighlight(highlightUser);

				// filegroup items
				labelRatingValue.Text = stat.Rating != null ? stat.Rating : "";
				labelImageValue.Text = stat.RatingImage != null ? stat.RatingImage : "";
				labelAudioValue.Text = stat.RatingAudio != null ? stat.RatingAudio : "";
				if (thread != null) pictureBoxFilegroup.Image = NntpUtil.GetThreadIcon(thread, false);
			}
			catch (Exception e)
			{
				AppLog.Log("Init Comments", e);
			}
		}

		/// <summary>
		/// Puts the cursor in the comment box when the user may write comments, otherwise in the
		/// message list.
		/// </summary>
		public void InitFocus()
		{
			if (ZalraDorPermission.CreateCommentAllowed)
			{
				textBoxComment.Focus();
			}
			else
			{
				chatMessageControl.Focus();
			}

		}

		private ChatMessage ToMessage(Comment comment, bool showRating)
		{
			ChatMessage message = new ChatMessage();
			message.Message = comment.Text.Trim();
			message.MessageType = ChatMessage.MessageTypeEnum.Message;
			message.User = comment.Author;
			message.Image = null;
			message.CommentID = comment.CommentID;
			message.ShowDate = true;
			message.Date = comment.Created;

			if (showRating)
			{
				message.Image = NntpUtil.GetRatingIcon(comment.Rating);
			}
			
			// A UserColor of -1 means the comment has no colour. Colours are applied only when the
			// config turns on chat colours.
			if (comment.UserColor != -1 && AppConfig.Instance.GetUseChatColors())
			{
				message.IsColor = true;
				message.Color = GraphicsUtil.DecodeColor(comment.UserColor);
			}

			message.LinkToThread = comment.Filegroups;
			message.SpamLinks = comment.SpamLinks;

			return message;
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Komponenten-Designer generierter Code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThreadCommentControl));
			this.chatMessageControl = new NntpApp.nntp.chat.ChatMessageControl();
			this.textBoxComment = new System.Windows.Forms.TextBox();
			this.radioButtonGood = new System.Windows.Forms.RadioButton();
			this.radioButtonBad = new System.Windows.Forms.RadioButton();
			this.buttonSend = new System.Windows.Forms.Button();
			this.linkLabelSmiley = new System.Windows.Forms.LinkLabel();
			this.radioButtonNeutral = new System.Windows.Forms.RadioButton();
			this.linkLabelFilegroup = new System.Windows.Forms.LinkLabel();
			this.pictureBoxFilegroup = new System.Windows.Forms.PictureBox();
			this.panel3 = new System.Windows.Forms.Panel();
			this.labelUserImage = new System.Windows.Forms.Label();
			this.comboBoxImage = new System.Windows.Forms.ComboBox();
			this.comboBoxAudio = new System.Windows.Forms.ComboBox();
			this.labelUserAudio = new System.Windows.Forms.Label();
			this.labelImage = new System.Windows.Forms.Label();
			this.labelAudio = new System.Windows.Forms.Label();
			this.groupBoxNewComment = new System.Windows.Forms.GroupBox();
			this.labelUserRating = new System.Windows.Forms.Label();
			this.labelRating = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.labelAudioValue = new System.Windows.Forms.Label();
			this.labelImageValue = new System.Windows.Forms.Label();
			this.labelRatingValue = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxFilegroup)).BeginInit();
			this.panel3.SuspendLayout();
			this.groupBoxNewComment.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// chatMessageControl
			// 
			this.chatMessageControl.AutoScroll = true;
			this.chatMessageControl.AutoScrollMinSize = new System.Drawing.Size(0, 10);
			this.chatMessageControl.BackColor = System.Drawing.SystemColors.Control;
			this.chatMessageControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chatMessageControl.EnableScrollDown = true;
			this.chatMessageControl.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.chatMessageControl.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.chatMessageControl.Location = new System.Drawing.Point(0, 0);
			this.chatMessageControl.Name = "chatMessageControl";
			this.chatMessageControl.Size = new System.Drawing.Size(872, 466);
			this.chatMessageControl.TabIndex = 1;
			this.chatMessageControl.TabStop = false;
			this.chatMessageControl.KeyUp += new System.Windows.Forms.KeyEventHandler(this.chatMessageControl_KeyUp);
			this.chatMessageControl.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.chatMessageControl_KeyPress);
			this.chatMessageControl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.chatMessageControl_KeyDown);
			// 
			// textBoxComment
			// 
			this.textBoxComment.AcceptsReturn = true;
			this.textBoxComment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxComment.Location = new System.Drawing.Point(16, 24);
			this.textBoxComment.MaxLength = 1000;
			this.textBoxComment.Multiline = true;
			this.textBoxComment.Name = "textBoxComment";
			this.textBoxComment.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxComment.Size = new System.Drawing.Size(568, 32);
			this.textBoxComment.TabIndex = 2;
			this.textBoxComment.TextChanged += new System.EventHandler(this.textBoxComment_TextChanged);
			this.textBoxComment.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxComment_KeyDown);
			// 
			// radioButtonGood
			// 
			this.radioButtonGood.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonGood.Image")));
			this.radioButtonGood.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.radioButtonGood.Location = new System.Drawing.Point(68, 64);
			this.radioButtonGood.Name = "radioButtonGood";
			this.radioButtonGood.Size = new System.Drawing.Size(32, 24);
			this.radioButtonGood.TabIndex = 3;
			this.radioButtonGood.CheckedChanged += new System.EventHandler(this.radioButtonGood_CheckedChanged);
			// 
			// radioButtonBad
			// 
			this.radioButtonBad.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonBad.Image")));
			this.radioButtonBad.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.radioButtonBad.Location = new System.Drawing.Point(148, 64);
			this.radioButtonBad.Name = "radioButtonBad";
			this.radioButtonBad.Size = new System.Drawing.Size(32, 24);
			this.radioButtonBad.TabIndex = 4;
			this.radioButtonBad.CheckedChanged += new System.EventHandler(this.radioButtonBad_CheckedChanged);
			// 
			// buttonSend
			// 
			this.buttonSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonSend.Enabled = false;
			this.buttonSend.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonSend.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonSend.Location = new System.Drawing.Point(572, 64);
			this.buttonSend.Name = "buttonSend";
			this.buttonSend.Size = new System.Drawing.Size(72, 23);
			this.buttonSend.TabIndex = 5;
			this.buttonSend.Text = "Send";
			this.buttonSend.Click += new System.EventHandler(this.buttonSend_Click);
			// 
			// linkLabelSmiley
			// 
			this.linkLabelSmiley.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.linkLabelSmiley.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.linkLabelSmiley.LinkArea = new System.Windows.Forms.LinkArea(0, 7);
			this.linkLabelSmiley.LinkColor = System.Drawing.Color.DarkBlue;
			this.linkLabelSmiley.Location = new System.Drawing.Point(588, 24);
			this.linkLabelSmiley.Name = "linkLabelSmiley";
			this.linkLabelSmiley.Size = new System.Drawing.Size(56, 20);
			this.linkLabelSmiley.TabIndex = 9;
			this.linkLabelSmiley.TabStop = true;
			this.linkLabelSmiley.Text = "Smilies";
			this.linkLabelSmiley.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelSmiley_LinkClicked);
			// 
			// radioButtonNeutral
			// 
			this.radioButtonNeutral.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonNeutral.Image")));
			this.radioButtonNeutral.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.radioButtonNeutral.Location = new System.Drawing.Point(108, 64);
			this.radioButtonNeutral.Name = "radioButtonNeutral";
			this.radioButtonNeutral.Size = new System.Drawing.Size(32, 24);
			this.radioButtonNeutral.TabIndex = 8;
			this.radioButtonNeutral.CheckedChanged += new System.EventHandler(this.radioButtonNeutral_CheckedChanged);
			// 
			// linkLabelFilegroup
			// 
			this.linkLabelFilegroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.linkLabelFilegroup.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.linkLabelFilegroup.LinkColor = System.Drawing.Color.Black;
			this.linkLabelFilegroup.Location = new System.Drawing.Point(30, 476);
			this.linkLabelFilegroup.Name = "linkLabelFilegroup";
			this.linkLabelFilegroup.Size = new System.Drawing.Size(838, 20);
			this.linkLabelFilegroup.TabIndex = 13;
			this.linkLabelFilegroup.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelFilegroup_LinkClicked);
			// 
			// pictureBoxFilegroup
			// 
			this.pictureBoxFilegroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.pictureBoxFilegroup.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxFilegroup.Image")));
			this.pictureBoxFilegroup.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.pictureBoxFilegroup.Location = new System.Drawing.Point(12, 476);
			this.pictureBoxFilegroup.Name = "pictureBoxFilegroup";
			this.pictureBoxFilegroup.Size = new System.Drawing.Size(20, 18);
			this.pictureBoxFilegroup.TabIndex = 14;
			this.pictureBoxFilegroup.TabStop = false;
			// 
			// panel3
			// 
			this.panel3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel3.Controls.Add(this.chatMessageControl);
			this.panel3.Location = new System.Drawing.Point(0, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(876, 470);
			this.panel3.TabIndex = 9;
			// 
			// labelUserImage
			// 
			this.labelUserImage.Location = new System.Drawing.Point(204, 68);
			this.labelUserImage.Name = "labelUserImage";
			this.labelUserImage.Size = new System.Drawing.Size(52, 18);
			this.labelUserImage.TabIndex = 16;
			this.labelUserImage.Text = "Image:";
			// 
			// comboBoxImage
			// 
			this.comboBoxImage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxImage.Location = new System.Drawing.Point(260, 64);
			this.comboBoxImage.Name = "comboBoxImage";
			this.comboBoxImage.Size = new System.Drawing.Size(96, 21);
			this.comboBoxImage.TabIndex = 17;
			// 
			// comboBoxAudio
			// 
			this.comboBoxAudio.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxAudio.Location = new System.Drawing.Point(432, 64);
			this.comboBoxAudio.Name = "comboBoxAudio";
			this.comboBoxAudio.Size = new System.Drawing.Size(96, 21);
			this.comboBoxAudio.TabIndex = 19;
			// 
			// labelUserAudio
			// 
			this.labelUserAudio.Location = new System.Drawing.Point(388, 68);
			this.labelUserAudio.Name = "labelUserAudio";
			this.labelUserAudio.Size = new System.Drawing.Size(80, 18);
			this.labelUserAudio.TabIndex = 18;
			this.labelUserAudio.Text = "Audio:";
			// 
			// labelImage
			// 
			this.labelImage.Location = new System.Drawing.Point(12, 40);
			this.labelImage.Name = "labelImage";
			this.labelImage.Size = new System.Drawing.Size(64, 23);
			this.labelImage.TabIndex = 20;
			this.labelImage.Text = "Image: ";
			// 
			// labelAudio
			// 
			this.labelAudio.Location = new System.Drawing.Point(12, 64);
			this.labelAudio.Name = "labelAudio";
			this.labelAudio.Size = new System.Drawing.Size(64, 24);
			this.labelAudio.TabIndex = 21;
			this.labelAudio.Text = "Audio: ";
			// 
			// groupBoxNewComment
			// 
			this.groupBoxNewComment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxNewComment.Controls.Add(this.comboBoxAudio);
			this.groupBoxNewComment.Controls.Add(this.radioButtonNeutral);
			this.groupBoxNewComment.Controls.Add(this.buttonSend);
			this.groupBoxNewComment.Controls.Add(this.radioButtonBad);
			this.groupBoxNewComment.Controls.Add(this.radioButtonGood);
			this.groupBoxNewComment.Controls.Add(this.comboBoxImage);
			this.groupBoxNewComment.Controls.Add(this.textBoxComment);
			this.groupBoxNewComment.Controls.Add(this.linkLabelSmiley);
			this.groupBoxNewComment.Controls.Add(this.labelUserAudio);
			this.groupBoxNewComment.Controls.Add(this.labelUserImage);
			this.groupBoxNewComment.Controls.Add(this.labelUserRating);
			this.groupBoxNewComment.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBoxNewComment.Location = new System.Drawing.Point(216, 496);
			this.groupBoxNewComment.Name = "groupBoxNewComment";
			this.groupBoxNewComment.Size = new System.Drawing.Size(652, 92);
			this.groupBoxNewComment.TabIndex = 23;
			this.groupBoxNewComment.TabStop = false;
			this.groupBoxNewComment.Text = "Your Comment";
			// 
			// labelUserRating
			// 
			this.labelUserRating.Location = new System.Drawing.Point(16, 68);
			this.labelUserRating.Name = "labelUserRating";
			this.labelUserRating.Size = new System.Drawing.Size(50, 18);
			this.labelUserRating.TabIndex = 20;
			this.labelUserRating.Text = "Rating:";
			this.labelUserRating.Click += new System.EventHandler(this.labelUserRating_Click);
			// 
			// labelRating
			// 
			this.labelRating.Location = new System.Drawing.Point(12, 16);
			this.labelRating.Name = "labelRating";
			this.labelRating.Size = new System.Drawing.Size(64, 23);
			this.labelRating.TabIndex = 24;
			this.labelRating.Text = "Bewertung:";
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.groupBox1.BackColor = System.Drawing.SystemColors.Control;
			this.groupBox1.Controls.Add(this.labelAudioValue);
			this.groupBox1.Controls.Add(this.labelImageValue);
			this.groupBox1.Controls.Add(this.labelRatingValue);
			this.groupBox1.Controls.Add(this.labelImage);
			this.groupBox1.Controls.Add(this.labelAudio);
			this.groupBox1.Controls.Add(this.labelRating);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 496);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(200, 92);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			// 
			// labelAudioValue
			// 
			this.labelAudioValue.Location = new System.Drawing.Point(76, 64);
			this.labelAudioValue.Name = "labelAudioValue";
			this.labelAudioValue.Size = new System.Drawing.Size(120, 24);
			this.labelAudioValue.TabIndex = 27;
			// 
			// labelImageValue
			// 
			this.labelImageValue.Location = new System.Drawing.Point(76, 40);
			this.labelImageValue.Name = "labelImageValue";
			this.labelImageValue.Size = new System.Drawing.Size(120, 23);
			this.labelImageValue.TabIndex = 26;
			// 
			// labelRatingValue
			// 
			this.labelRatingValue.Location = new System.Drawing.Point(76, 16);
			this.labelRatingValue.Name = "labelRatingValue";
			this.labelRatingValue.Size = new System.Drawing.Size(120, 23);
			this.labelRatingValue.TabIndex = 25;
			// 
			// ThreadCommentControl
			// 
			this.Controls.Add(this.groupBoxNewComment);
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.linkLabelFilegroup);
			this.Controls.Add(this.pictureBoxFilegroup);
			this.Controls.Add(this.groupBox1);
			this.Name = "ThreadCommentControl";
			this.Size = new System.Drawing.Size(876, 596);
			this.Load += new System.EventHandler(this.ThreadCommentControl_Load);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ThreadCommentControl_KeyDown);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxFilegroup)).EndInit();
			this.panel3.ResumeLayout(false);
			this.groupBoxNewComment.ResumeLayout(false);
			this.groupBoxNewComment.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private void textBoxComment_TextChanged(object sender, System.EventArgs e)
		{
			// Caps the box at 5 lines. The box also has MaxLength 1000 from the designer.
			WinUtil.LimitTextBoxLines(textBoxComment, 5, true);
			CheckSendEnabled();
		}

		private bool CheckSendEnabled()
		{
			// A choice in the image or audio combo alone does not enable Send. Text or one of the
			// three radio buttons is needed. The return value lets SendComment reuse this check as
			// its guard.
			bool enabled = ZalraDorPermission.CreateCommentAllowed
				&& (StringUtil.IsNotEmpty(textBoxComment.Text) || radioButtonGood.Checked || radioButtonBad.Checked || radioButtonNeutral.Checked);
			buttonSend.Enabled = enabled;
			return enabled;
		}

		private void radioButtonGood_CheckedChanged(object sender, System.EventArgs e)
		{
			CheckSendEnabled();
		}

		private void radioButtonBad_CheckedChanged(object sender, System.EventArgs e)
		{
			CheckSendEnabled();
		}

		private void radioButtonNeutral_CheckedChanged(object sender, System.EventArgs e)
		{
			CheckSendEnabled();
		}

		private void buttonSend_Click(object sender, System.EventArgs e)
		{
			SendComment();
		}

		private void SendComment()
		{
			// This guard matters for the Return key, which calls SendComment whatever state the
			// button is in.
			if (!CheckSendEnabled())
			{
				return;
			}
			if (!ChatUtil.IsValidNickname())
			{
				MessageBox.Show(this.ParentForm, resources["username"], resources["username_title"]);
				ConfigForm.DoShow(ConfigTarget.Nickname);
				return;
			}
			string nickname = ChatUtil.GetNickname();
			if (nickname == null)
			{
				ConfigForm.DoShow(ConfigTarget.Nickname);
				return;
			}

			try
			{
				Comment comment = new Comment();
				comment.ThreadID = thread.FilegroupID;
				comment.Author = nickname;
				comment.Text = textBoxComment.Text.Trim();
				// -1 stands for no overall rating, which matches the Rating >= 0 test in Init. 0
				// for image and audio matches the blank combo entry.
				comment.Rating = -1;
				comment.Language = Settings.Language;
				comment.RatingImage = 0;
				comment.RatingAudio = 0;

				// Image and audio ratings are sent only when Init's statistics showed those rows.
				// Otherwise they stay 0.
				if (showRatingImage) comment.RatingImage = GetComboRatingValue(comboBoxImage);
				if (showRatingAudio) comment.RatingAudio = GetComboRatingValue(comboBoxAudio);

				// Good sends 100, bad sends 0, neutral sends 50.
				if (radioButtonGood.Checked) comment.Rating = 100;
				else if (radioButtonBad.Checked) comment.Rating = 0;
				else if (radioButtonNeutral.Checked) comment.Rating = 50;
				comment.Created = DateTime.Now;
				
				comment.UserColor = GraphicsUtil.EncodeColor(AppConfig.Instance.GetChatColor());

				// Checked against the list before this comment is added, so it is not compared
				// with itself.
				if (!CheckSendComment(this.comments, comment))
				{
					return;
				}

				// Added locally first, so a later send in the same list sees it in the duplicate
				// and per-user checks. The network work then runs in the background.
				comments.Add(comment);
				new SendCommentThread(comment);
				CloseForm();
			}
			catch (Exception ex)
			{
				// On failure, the error is reported and the Send button's state is worked out
				// again.
				ZalraDorUtil.Error(this, ex);
				CheckSendEnabled();
			}
		}

		/// <summary>
		/// Maps index i in 1..5 to 6 - i. Index -1 (no selection) and index 0 (blank) both give 0.
		/// </summary>
		private int GetComboRatingValue(ComboBox combo)
		{
			int selectedIndex = combo.SelectedIndex;
			if (selectedIndex <= 0) return 0;
			else if (selectedIndex == 1) return 5;
			else if (selectedIndex == 2) return 4;
			else if (selectedIndex == 3) return 3;
			else if (selectedIndex == 4) return 2;
			else if (selectedIndex == 5) return 1;
			return 0;
		}

		private bool CheckSendComment(List<Comment> comments, Comment newComment)
		{
			if (IsDuplicateComment(comments, newComment))
			{
				MessageBox.Show(this.ParentForm, resources.GetString("duplicate"), resources.GetString("duplicate_title"));
				return false;
			}
			// Counts every earlier comment by this author, rated or not. With a cap of 3 and three
			// earlier comments, a fourth is refused.
			if (GetNumCommentsByUser(comments, newComment) >= ZalraDorCommentUtil.MaxCommentsByUser)
			{
				// The "numcomments" text has a {0} placeholder, which is replaced with the cap.
				MessageBox.Show(this.ParentForm, resources.GetString("numcomments").Replace("{0}", ZalraDorCommentUtil.MaxCommentsByUser.ToString()), resources.GetString("numcomments_title"));
				return false;
			}
			return true;
		}

		private bool IsDuplicateComment(List<Comment> comments, Comment newComment)
		{
			foreach (Comment comment in comments)
			{
				// Text is compared ignoring case and surrounding whitespace. Image and audio
				// ratings are not compared, so changing only those still counts as a duplicate.
				if (comment.Author == newComment.Author && comment.Text.Trim().ToLower() == newComment.Text.Trim().ToLower() && comment.Rating == newComment.Rating)
				{
					return true;
				}
			}
			return false;
		}

		private int GetNumCommentsByUser(List<Comment> comments, Comment newComment)
		{
			int num = 0;
			foreach (Comment comment in comments)
			{
				if (comment.Author == newComment.Author)
				{
					num++;
				}
			}
			return num;
		}

		private void ThreadCommentControl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				e.Handled = true;
				this.ParentForm.Close();
			}
			// This check is separate from the Escape check, so Return always tries to send, even
			// when Send is disabled.
			if (e.KeyCode == Keys.Return)
			{
				e.Handled = true;
				SendComment();
			}
		}

		private void textBoxName_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				e.Handled = true;
				CloseForm();
			}
			else chatMessageControl.ChatContentControl_KeyDown(sender, e);
		}

		/// <summary>
		/// Home and End stay in the text box for caret movement. Every other key except Escape is
		/// also passed to the message list's key handler.
		/// </summary>
		private void textBoxComment_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				e.Handled = true;
				CloseForm();
			}
			else if (e.KeyCode != Keys.Home && e.KeyCode != Keys.End)
			{
				chatMessageControl.ChatContentControl_KeyDown(sender, e);
			}
		}

		/// <summary>
		/// Swallows any exception from closing, for example when there is no parent form.
		/// </summary>
		private void CloseForm()
		{
			try
			{
				this.ParentForm.Close();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Clicking a user name in the list writes a reply to that user into the comment box.
		/// </summary>
		private void chatMessageControl_UserClicked(string user)
		{
			ChatUtil.SetReplyToUser(textBoxComment, user, ref lastReplyUser);
		}

		private void linkLabelFilegroup_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			ZalraDorUtil.OpenFilegroup(this, thread, false, false);
		}

		/// <summary>
		/// Raises the list's key events again on this control, so ThreadCommentControl_KeyDown sees
		/// Escape and Return while the list has focus.
		/// </summary>
		private void chatMessageControl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			this.OnKeyDown(e);
		}

		private void chatMessageControl_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			this.OnKeyPress(e);
		}

		private void chatMessageControl_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			this.OnKeyUp(e);
		}

		/// <summary>
		/// Opens a smiley picker that does not block this window. Each selection is appended to the
		/// comment box through frm_SmileySelected.
		/// </summary>
		private void linkLabelSmiley_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			textBoxComment.Focus();
			SmileySelectForm form = new SmileySelectForm();
			form.SmileySelected += new SmileySelectForm.SmileySelectedDlg(frm_SmileySelected);
			form.Show();
		}

		private void frm_SmileySelected(string code)
		{
			textBoxComment.Text = ChatUtil.AddSmiley(textBoxComment.Text, code);
			// Moves the caret to the end so typing continues after the inserted smiley.
			textBoxComment.Select(textBoxComment.Text.Length, 0);
			textBoxComment.Focus();
		}

		private void ThreadCommentControl_Load(object sender, System.EventArgs e)
		{
			using (Graphics graph = this.CreateGraphics())
			{
				WinUtil.FixOKCancel(this, buttonSend, null);
				WinUtil.FixButtons(graph, buttonSend);

				List<object> list = new List<object>();
				// Controls mixed with integers, passed to FixLayout in order. The image and audio
				// groups are added only when their ratings are shown.
				list.AddRange(new object[] { labelUserRating, 4, radioButtonGood, 4, radioButtonNeutral, 4, radioButtonBad, 4 });

				if (showRatingImage)
				{
					list.AddRange(new object[] { 10, labelUserImage, 4, comboBoxImage });
				}
				else
				{
					labelImage.Visible = false;
					labelImageValue.Visible = false;
					// With the image rows hidden, the audio summary row moves up into the image
					// row's place.
					labelAudio.Top = labelImage.Top;
					labelAudioValue.Top = labelImageValue.Top;
					labelUserImage.Visible = false;
					comboBoxImage.Visible = false;
				}

				if (showRatingAudio)
				{
					list.AddRange(new object[] { 10, labelUserAudio, 4, comboBoxAudio });
				}
				else
				{
					labelAudio.Visible = false;
					labelAudioValue.Visible = false;
					labelUserAudio.Visible = false;
					comboBoxAudio.Visible = false;
				}

				WinUtil.FixLayout(graph, list.ToArray());
			}
		}

		/// <summary>
		/// Clicking the Rating caption clears all three radio buttons, which withdraws the overall
		/// rating. Their CheckedChanged handlers then update the Send button.
		/// </summary>
		private void labelUserRating_Click(object sender, EventArgs e)
		{
			this.radioButtonBad.Checked = false;
			this.radioButtonGood.Checked = false;
			this.radioButtonNeutral.Checked = false;
		}

		// thread to send comment to remote server
		private class SendCommentThread
		{
			private Comment comment;

			/// <summary>
			/// The thread starts as soon as the object is built, and callers keep no reference to
			/// it.
			/// </summary>
			public SendCommentThread(Comment comment)
			{
				this.comment = comment;
				ThreadUtil.StartThread("SendComment", new ThreadStart(Run));
			}

			/// <summary>
			/// Makes up to five attempts against the Edit server. Whether they succeed or fail, it
			/// then makes one attempt against the Chat server with the second argument set to true.
			/// Failures there are only logged.
			/// </summary>
			private void Run()
			{
				// 5 retries for server send error, remote chat not important
				for (int loop=0; loop<5; loop++)
				{
					try
					{
						using (RpcClient client = new RpcClient(RpcClient.ServerType.Edit))
						{
							client.CreateComment(comment, false);
						}
					}
					catch (Exception e)
					{
						AppLog.Log(e);
						TimeSpan timeout = new TimeSpan(0, 0, 5);
						// Failures on attempts 0 to 2 wait 5 seconds, and failures on attempts 3
						// and 4 wait one minute. So if all five fail, the wait still happens
						// before moving on to the Chat server.
						if (loop >= 3)
						{
							timeout = new TimeSpan(0, 1, 0); // 1min
						}
						Thread.Sleep(timeout);
						continue;
					}
					// success
					break;
				}
				
				// retry not needed
				try
				{
					using (RpcClient client = new RpcClient(RpcClient.ServerType.Chat))
					{
						client.CreateComment(comment, true);
					}
				}
				catch (Exception e)
				{
					AppLog.Log(e);
				}
			}
		}
	}
}

/*
 * Builds a dialog with one row per preset newsgroup category, split into a binary and a text group
 * box, where each row has an icon, a checkbox and an edit button, and keeps each category's choice
 * in an Info record. The edit button opens NewsgroupWizardEditForm and stores the groups picked
 * there. OK runs the import on a worker thread. That thread asks the RPC server for groups for
 * checked categories that have no picked groups, then adds the groups to the subscribed list under
 * a matching category. The result is passed back to the UI thread through Invoke. Checkboxes start
 * ticked until an import has once succeeded and set "NGWizard.Imported".
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Forms;

using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.zalrador;

namespace NntpApp.forms
{
    /// <summary>
    /// Wizard dialog for setting up default groups.
    /// </summary>
    public class NewsgroupWizardForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Per-category state read by ImportNewsgroups. Subscribed stays null until the edit dialog
        /// returns OK or the server result fills it; null is what makes the import request the
        /// category from the server.
        /// </summary>
        class Info
        {
            public PresetGroupCategory Category;
            public bool Checked;
            public Set<Newsgroup> Subscribed;
        }

        private static readonly XResource resources = new XResource("Newsgroup Wizard");

        /// <summary>
        /// Loaded once when the class is first used and shared by all instances; GetIconForCategory
        /// maps categories to these images.
        /// </summary>
        private static Image ImageBBooks = Img("nw_b_books.gif");
        private static Image ImageBXXXImages = Img("nw_b_xxximages.gif");
        private static Image ImageBXXXMovies = Img("nw_b_xxxmovies.gif");
        private static Image ImageBGames = Img("nw_b_games.gif");
        private static Image ImageBGerman = Img("nw_b_german.gif");
        private static Image ImageBMusic = Img("nw_b_music.gif");
        private static Image ImageBSoftware = Img("nw_b_software.gif");
        private static Image ImageBMovies = Img("nw_b_movies.gif");
        private static Image ImageTEconomy = Img("nw_t_economy2.gif");
        private static Image ImageTComputer = Img("nw_t_computer2.gif");
        private static Image ImageTCulture = Img("nw_t_culture.gif");
        private static Image ImageTGerman = Img("nw_t_german.gif");
        private static Image ImageTPolitics = Img("nw_t_politics.gif");
        private static Image ImageTRecreation = Img("nw_t_recreation.gif");
        private static Image ImageTScience = Img("nw_t_science2.gif");
        private static Image ImageTSports = Img("nw_t_sports2.gif");

        private static Image Img(string name)
        {
            return ResourceData.Instance.CreateImage(name);
        }

        /// <summary>
        /// True only while "NGWizard.Imported" is unset; gives the initial state of both each
        /// checkbox and its Info.Checked.
        /// </summary>
        bool defaultSelected;
        private System.Windows.Forms.Label labelInfo;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelBinary;
        private System.Windows.Forms.Label labelText;

        /// <summary>
        /// The three control-keyed maps let the shared click and change handlers find the row's
        /// category from the event sender; the handlers stop on a null lookup.
        /// </summary>
        private Map<object, PresetGroupCategory> buttonToCategory = new Map<object, PresetGroupCategory>();
        private Map<object, PresetGroupCategory> checkboxToCategory = new Map<object, PresetGroupCategory>();
        private Map<object, PresetGroupCategory> iconToCategory = new Map<object, PresetGroupCategory>();
        private Map<PresetGroupCategory, CheckBox> categoryToCheckbox = new Map<PresetGroupCategory, CheckBox>();

        /// <summary>
        /// Gets an entry for every category passed to Add, including hidden ones, so
        /// ImportNewsgroups always finds Info for them.
        /// </summary>
        private Map<PresetGroupCategory, Info> categoryToInfo = new Map<PresetGroupCategory, Info>();
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

        public NewsgroupWizardForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            Icon = ZalraDor.AppIcon;

            defaultSelected = !AppConfig.Instance.GetBool("NGWizard.Imported", false);

            // Binary icons are drawn 2 pixels higher than text icons via imgOff; each call returns
            // the extra height its column needs.
            int binaryExtraHeight = Add(PresetGroupCategory.AllBinary, labelBinary, groupBox1, -2);
            int textExtraHeight = Add(PresetGroupCategory.AllText, labelText, groupBox2, 0);

            // Grows the form by the taller column; the group boxes are anchored top and bottom so
            // they stretch, and the bottom-anchored OK and Cancel buttons move down.
            Height += Math.Max(binaryExtraHeight, textExtraHeight);

            Text = resources.Title;
            resources.Translate(labelInfo, groupBox1, groupBox2);
            buttonOK.Text = resources.OK;
            buttonCancel.Text = resources.Cancel;
            WinUtil.InitColors(this);
        }

        /// <summary>
        /// Lays out rows inside groupBox using the hidden designer label as a template for left
        /// edge, right edge, first row top, row height and font. Returns the height beyond the
        /// single row the designer sized the box for, e.g. 5 visible rows with a 32-pixel label
        /// give 4 * 32 = 128.
        /// </summary>
        private int Add(PresetGroupCategory[] categories, Label label, GroupBox groupBox, int imgOff)
        {
            int y = label.Top;
            int rowCount = 0;

            int w;

            using(Graphics g = CreateGraphics())
            {
                // Edit buttons are as wide as the translated "edit" text plus 16 pixels, but at
                // least 60 (next step).
                w = GraphicsUtil.MeasureString(g, buttonOK.Font, resources["edit"]) + 16;
            }

            w = Math.Max(w, 60);

            bool german = Settings.IsLanguageGerman;

            bool filterErotic = AppConfig.Instance.GetFilterErotic();

            foreach(PresetGroupCategory cat in categories)
            {
                Info info = new Info();
                info.Category = cat;
                info.Checked = false;
                // Info is registered before the filters below, so a hidden category keeps Checked
                // false and is never imported.
                categoryToInfo[cat] = info;

                // German categories are only offered when the UI language is German.
                if(!german && (cat == PresetGroupCategory.BinaryGerman || cat == PresetGroupCategory.TextGerman))
                {
                    continue;
                }

                // Both erotic categories are left out when the erotic filter setting is on.
                if(filterErotic && (cat == PresetGroupCategory.BinaryEroticImage || cat == PresetGroupCategory.BinaryEroticVideo))
                {
                    continue;
                }


                Button button = new Button();
                button.Text = resources["edit"];
                button.FlatStyle = FlatStyle.System;
                button.Width = w;
                // The button is right-aligned to the label; the checkbox fills the space to its
                // left minus a 10-pixel gap.
                button.Left = label.Right - button.Width;
                button.Top = y;
                button.Click += new EventHandler(button_Click);
                buttonToCategory[button] = cat;
                groupBox.Controls.Add(button);

                CheckBox cb = new CheckBox();
                cb.Text = resources["top10"] + " " + cat.Name;
                // Set before CheckedChanged is attached, so no event fires here; Info.Checked is
                // set to the same value at the end of the row.
                cb.Checked = defaultSelected;
                
                cb.FlatStyle = FlatStyle.System;
                cb.Width = (button.Left - label.Left) - 10;
                cb.Left = label.Left;
                cb.Top = y;
                cb.Font = label.Font;
                cb.CheckedChanged += new EventHandler(check_CheckedChanged);
                checkboxToCategory[cb] = cat;
                categoryToCheckbox[cat] = cb;
                groupBox.Controls.Add(cb);

                Image img = GetIconForCategory(cat);

                if(img != null)
                {
                    PictureBox pb = new PictureBox();
                    pb.Image = img;
                    // The icon sits 8 pixels left of the checkbox, in the margin left of the
                    // template label.
                    pb.Left = cb.Left - img.Width - 8;
                    pb.Top = cb.Top + imgOff;
                    pb.Width = img.Width;
                    pb.Height = img.Height;
                    pb.Click += new EventHandler(pb_Click);
                    groupBox.Controls.Add(pb);
                    iconToCategory[pb] = cat;
                }
                

                info.Checked = defaultSelected;

                // Only shown rows advance y and rowCount, so skipped categories leave no gaps.
                y += label.Height;
                rowCount++;
            }

            return label.Height * (rowCount - 1);
        }
		/// <summary>
		/// Clean up any resources being used.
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.labelInfo = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelBinary = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.labelText = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelInfo
            // 
            this.labelInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInfo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelInfo.Location = new System.Drawing.Point(16, 16);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(621, 23);
            this.labelInfo.TabIndex = 0;
            this.labelInfo.Text = "Bitte konfigurieren Sie, welche Newsgroups Sie abonnieren möchten:";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox1.BackColor = System.Drawing.SystemColors.Control;
            this.groupBox1.Controls.Add(this.labelBinary);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Location = new System.Drawing.Point(16, 44);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(310, 74);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Binary Newsgroups";
            // 
            // labelBinary
            // 
            this.labelBinary.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.labelBinary.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelBinary.Location = new System.Drawing.Point(40, 32);
            this.labelBinary.Name = "labelBinary";
            this.labelBinary.Size = new System.Drawing.Size(264, 32);
            this.labelBinary.TabIndex = 0;
            this.labelBinary.Text = "labelBinary";
            this.labelBinary.Visible = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox2.BackColor = System.Drawing.SystemColors.Control;
            this.groupBox2.Controls.Add(this.labelText);
            this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox2.Location = new System.Drawing.Point(334, 44);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(310, 74);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Text Newsgroups";
            // 
            // labelText
            // 
            this.labelText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.labelText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelText.Location = new System.Drawing.Point(40, 32);
            this.labelText.Name = "labelText";
            this.labelText.Size = new System.Drawing.Size(263, 32);
            this.labelText.TabIndex = 1;
            this.labelText.Text = "label2";
            this.labelText.Visible = false;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonOK.Location = new System.Drawing.Point(485, 140);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonCancel.Location = new System.Drawing.Point(565, 140);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Abbrechen";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // NewsgroupWizardForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(653, 176);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.labelInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewsgroupWizardForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Newsgroup Wizard";
            this.Load += new System.EventHandler(this.NewsgroupWizardForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        private void button_Click(object sender, EventArgs ea)
        {
            // Opens the edit dialog seeded with the category's current groups (null on first use).
            // On OK it stores the dialog's selection and ticks the checkbox, and the
            // CheckedChanged handler then sets Info.Checked. Errors are logged, not shown.
            PresetGroupCategory cat = buttonToCategory[sender];
            if(cat == null) return;

            Info info = categoryToInfo[cat];
            if(info == null) return;

            try
            {
                using(NewsgroupWizardEditForm ngwform = new 
                    NewsgroupWizardEditForm(GetIconForCategory(cat), cat.Name, cat.ID, true, info.Subscribed))
                {
                    if(ngwform.ShowDialog() == DialogResult.OK)
                    {
                        info.Subscribed = ngwform.GetSubscribed();
                        CheckBox cb = categoryToCheckbox[cat];
                        if(cb != null)
                        {
                            cb.Checked = true;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                AppLog.Log(ex);
            }
        }

        /// <summary>
        /// Copies the checkbox state into Info, which is what the import reads, since it runs off
        /// the UI thread.
        /// </summary>
        private void check_CheckedChanged(object sender, EventArgs e)
        {
            PresetGroupCategory cat = checkboxToCategory[sender];
            if(cat != null)
            {
                bool isChecked = ((CheckBox) sender).Checked;
                Info info = categoryToInfo[cat];
                if(info != null)
                {
                    info.Checked = isChecked;
                }
            }
        }

        /// <summary>
        /// Returns null for a category with no image, and Add then leaves that row without an icon.
        /// </summary>
        private Image GetIconForCategory(PresetGroupCategory cat)
        {
            if(cat == PresetGroupCategory.BinaryBooks) return ImageBBooks;
            if(cat == PresetGroupCategory.BinaryEroticImage) return ImageBXXXImages;
            if(cat == PresetGroupCategory.BinaryEroticVideo) return ImageBXXXMovies;
            if(cat == PresetGroupCategory.BinaryGames) return ImageBGames;
            if(cat == PresetGroupCategory.BinaryGerman) return ImageBGerman;
            if(cat == PresetGroupCategory.BinaryMusic) return ImageBMusic;
            if(cat == PresetGroupCategory.BinarySoftware) return ImageBSoftware;
            if(cat == PresetGroupCategory.BinaryVideos) return ImageBMovies;

            if(cat == PresetGroupCategory.TextBusiness) return ImageTEconomy;
            if(cat == PresetGroupCategory.TextComputer) return ImageTComputer;
            if(cat == PresetGroupCategory.TextCulture) return ImageTCulture;
            if(cat == PresetGroupCategory.TextGerman) return ImageTGerman;
            if(cat == PresetGroupCategory.TextPolitics) return ImageTPolitics;
            if(cat == PresetGroupCategory.TextRecreation) return ImageTRecreation;
            if(cat == PresetGroupCategory.TextScience) return ImageTScience;
            if(cat == PresetGroupCategory.TextSports) return ImageTSports;

            return null;
        }

        /// <summary>
        /// Clicking an icon toggles its checkbox, which also updates Info through
        /// check_CheckedChanged.
        /// </summary>
        private void pb_Click(object sender, EventArgs e)
        {
            PresetGroupCategory cat = iconToCategory[sender];
            if(cat != null)
            {
                CheckBox cb = categoryToCheckbox[cat];
                if(cb != null)
                {
                    cb.Checked = !cb.Checked;
                }
            }
        }

        /// <summary>
        /// Marks the form busy and returns at once; the form stays open until _ImportFinished runs.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs ea)
        {
            WinUtil.SetBusy(this, true);
            ThreadUtil.StartThread("NewsgroupWizard", new ThreadStart(_Import));
        }

        delegate void ImportFinishedDlg(Exception error);

        /// <summary>
        /// Runs on the worker thread. The imported flag is saved only if ImportNewsgroups did not
        /// throw. Any error is handed to _ImportFinished on the UI thread via Invoke, and a failure
        /// of Invoke itself is only logged.
        /// </summary>
        private void _Import()
        {
            Exception error = null;

            try
            {
                ImportNewsgroups();
                AppConfig.Instance.SetBool("NGWizard.Imported", true);
            }
            catch(Exception ex)
            {
                error = ex;
            }

            try
            {
                Invoke(new ImportFinishedDlg(_ImportFinished), new object[] { error });
            }
            catch(Exception ex)
            {
                AppLog.Log(ex);
            }
        }

        /// <summary>
        /// Runs on the UI thread. On error the message is shown and the form stays open so OK can
        /// be pressed again; on success the form closes.
        /// </summary>
        private void _ImportFinished(Exception error)
        {
            try
            {
                WinUtil.SetBusy(this, false);

                if(error != null)
                {
                    AppLog.Log(error);
                    MessageBox.Show(this, error.Message, resources["error"]);
                }
                else
                {
                    Close();
                }
            }
            catch(Exception ex)
            {
                AppLog.Log(ex);
            }
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Works in three passes: collect categories that need server data, fetch them in one call,
        /// then subscribe the groups of every checked category.
        /// </summary>
        private void ImportNewsgroups()
        {
            // IDs of checked categories the user did not edit; edited ones keep their own
            // selection.
            List<int> all = new List<int>();

            foreach(PresetGroupCategory cat in PresetGroupCategory.All)
            {
                Info info = categoryToInfo[cat];
                if(info != null && info.Checked && info.Subscribed == null)
                {
                    all.Add(cat.ID);
                }
            }

            if(all.Count > 0)
            {
                Map<int, List<ZalraDorGroup>> map;

                // One request covers all collected IDs, passing 10 along with them; the client is
                // disposed right after the call.
                using(RpcClient rpc = new RpcClient(RpcClient.ServerType.EditAnonymous))
                {
                    map = rpc.GetPresetGroups(all, 10);
                }

                foreach(PresetGroupCategory cat in PresetGroupCategory.All)
                {
                    Info info = categoryToInfo[cat];
                    // Fills Subscribed for each category the server result has a list for,
                    // replacing any earlier value.
                    List<ZalraDorGroup> lst = map[cat.ID];

                    if(info != null && lst != null)
                    {
                        info.Subscribed = new Set<Newsgroup>(ZalraDorGroup.ToNewsgroup(lst));
                    }
                }
            }

            // Add newsgroups to newsgroup list:

            foreach(PresetGroupCategory cat in PresetGroupCategory.All)
            {
                // Only checked categories with at least one group are added. A group already in
                // the subscribed list is not added again but is still attached to the category by
                // name.
                Info info = categoryToInfo[cat];
                if(info != null && info.Checked && info.Subscribed != null && info.Subscribed.Count > 0)
                {
                    NewsgroupList.Category lcat = NewsgroupWizardUtil.GetOrCreateCategory(cat);

                    if(lcat != null)
                    {
                        foreach(Newsgroup group in info.Subscribed)
                        {
                            if(!NewsgroupList.Subscribed.Contains(group))
                            {
                                NewsgroupList.Subscribed.Add(group);
                            }

                            NewsgroupList.Subscribed.AddGroupToCategory(lcat, group.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adjusts the OK and Cancel buttons once the form is loading, using a Graphics object
        /// created for the form.
        /// </summary>
        private void NewsgroupWizardForm_Load(object sender, System.EventArgs e)
        {
            using(Graphics g = CreateGraphics())
            {
                WinUtil.FixOKCancel(this, buttonOK, buttonCancel);
                WinUtil.FixButtons(g, buttonOK, buttonCancel);
            }
        }
    }
}

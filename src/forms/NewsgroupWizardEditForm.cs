/*
 * A modal dialog that shows one category's newsgroups in a table with a checkbox column and lets
 * the user choose which to subscribe to, which the caller reads through GetSubscribed. The
 * constructor builds the table over an empty list, and the Load handler then starts a worker
 * thread that fetches up to MaxNewsgroups groups and works out the starting selection. The worker
 * hands the list to the table on the UI thread. The sort and sortDown fields are shared by the
 * header sort, the loader and the search filter, so a list rebuilt by any of them keeps the order
 * the user chose. The subscribed set is read by the cell renderers, so each toggle only needs a
 * table refresh.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using NntpApp;
using NntpApp.util;
using NntpApp.controls;
using NntpApp.nntp;

namespace NntpApp.forms {
    public class NewsgroupWizardEditForm : System.Windows.Forms.Form {
#region Translation
		static XResource resources = new XResource("Newsgroup Wizard: Select");
#endregion
		const int MaxNewsgroups = 2000;
		int categoryID;
		bool selectedTop10;
		List<Newsgroup> newsgroups;
		Set<Newsgroup> oldSubscribed;
		Set<Newsgroup> subscribed;
		Set<Newsgroup> preSubscribed;
        private NntpApp.controls.TableNewsgroup table;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelCategoryName;
        private System.Windows.Forms.PictureBox pictureBoxCategoryIcon;
        private System.Windows.Forms.Label labelSearch;
        private NntpApp.controls.SearchTextControl searchTextControl;
		string sort = "size";
		bool sortDown = true;

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// A null icon hides the picture box, and a null categoryName leaves the label as the
        /// designer set it. preSubscribed may be null, in which case the loader derives the
        /// selection itself.
        /// </summary>
        public NewsgroupWizardEditForm(Image icon, string categoryName, int categoryID, bool selectTop10, Set<Newsgroup> preSubscribed) {
			this.categoryID = categoryID;
			this.selectedTop10 = selectTop10;
			newsgroups = new List<Newsgroup>();
			subscribed = new Set<Newsgroup>();
			oldSubscribed = new Set<Newsgroup>();
			this.preSubscribed = preSubscribed;
            InitializeComponent();
            Icon = ZalraDor.AppIcon;
			InitTable();
			if (icon != null) {
				pictureBoxCategoryIcon.Image = icon;
			} else {
				pictureBoxCategoryIcon.Visible = false;
			}
			if (categoryName != null) {
				labelCategoryName.Text = categoryName;
			}
			Text = resources.Title;
			resources.Translate(labelSearch);
			buttonOK.Text = resources.OK;
			buttonCancel.Text = resources.Cancel;
            WinUtil.InitColors(this);
        }

		void InitTable() {
			Table<Newsgroup>.Column col = table.AddColumn("subscribe", "", 20);
			col.ShowSortArrow = false;
			col.MaxWidth = 30;
			col.AddImage(colSubscribed, 20);
			col = table.AddColumn("name", "Newsgroup", 510);
			col.AddImage(colIcon, 20);
			col.AddTextStyle(colNewsgroup);
			col = NntpUtil.AddNewsgroupSizeColumn(table, group => group);
			// The list is still empty here, but it is sorted with the current settings and handed
			// to the table so the header arrow matches the order the loader will use later.
			Sort(newsgroups);
			table.Items = newsgroups;
			table.SetSort(sort, sortDown);
            table.Localize(resources);
            table.LoadConfig("NewsgroupWizardEdit2");
            table.RedirectInputToTextbox = TextControlAdapter.New(searchTextControl);
        }

		Image colSubscribed(Newsgroup group) {
			if (subscribed.Contains(group)) {
				return Images.CheckboxOn;
			} else {
				return Images.CheckboxOff;
			}
		}

		Image colIcon(Newsgroup group) {
			return NntpUtil.GetNewsgroupIcon(group);
		}

		/// <summary>
		/// Subscribed groups are drawn dark blue even when their activity is low. For example, a
		/// group with activity 150 is gray only while it is unchecked.
		/// </summary>
		Table<Newsgroup>.TextStyle colNewsgroup(Newsgroup group) {
			Table<Newsgroup>.TextStyle style = new Table<Newsgroup>.TextStyle(group.Name);
			if (subscribed.Contains(group)) {
				style.Color = Color.DarkBlue;
			} else if (group.Activity < 200) {
				style.Color = Color.DimGray;
			}
			return style;
		}

		string colFiles(Newsgroup group) {
			return group.NumFiles.ToString();
		}

        string colFilegroups(Newsgroup group) {
			return group.NumFileGroups.ToString();
		}

		Table<Newsgroup>.TextStyle colThumbnails(Newsgroup group) {
			return NntpUtil.FormatNewsgroupThumbnails<Newsgroup>(group.Thumbnails);
		}

        static NntpUtil.GetNewsgroupDlg<Newsgroup> rw;
        string colArticles(Newsgroup group) {
            return NntpUtil.FormatNewsgroupSize(group.Activity);
		}

        protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		private void InitializeComponent() {
			this.table = new NntpApp.controls.TableNewsgroup();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.labelCategoryName = new System.Windows.Forms.Label();
			this.pictureBoxCategoryIcon = new System.Windows.Forms.PictureBox();
			this.labelSearch = new System.Windows.Forms.Label();
			this.searchTextControl = new NntpApp.controls.SearchTextControl();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxCategoryIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// table
			// 
			this.table.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.table.BackColor = System.Drawing.SystemColors.Control;
			this.table.CanChangeSelection = true;
			this.table.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.table.HeaderHeight = 18;
			this.table.ItemHeight = 16;
			this.table.Location = new System.Drawing.Point(8, 40);
			this.table.Name = "table";
			this.table.ScrollBarAlwaysVisible = false;
			this.table.SelectionMode = System.Windows.Forms.SelectionMode.One;
			this.table.Size = new System.Drawing.Size(614, 412);
			this.table.TabIndex = 0;
			this.table.Sort += new NntpApp.controls.Table<NntpApp.nntp.Newsgroup>.SortEventHandler(this.table_Sort);
			this.table.ClickItem += new NntpApp.controls.Table<NntpApp.nntp.Newsgroup>.ClickItemHandler(this.table_ClickItem);
			this.table.DoubleClickItem += new NntpApp.controls.Table<NntpApp.nntp.Newsgroup>.ClickItemHandler(this.table_DoubleClickItem);
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonOK.Location = new System.Drawing.Point(464, 464);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonCancel.Location = new System.Drawing.Point(544, 464);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Abbrechen";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// labelCategoryName
			// 
			this.labelCategoryName.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelCategoryName.Location = new System.Drawing.Point(40, 8);
			this.labelCategoryName.Name = "labelCategoryName";
			this.labelCategoryName.Size = new System.Drawing.Size(256, 24);
			this.labelCategoryName.TabIndex = 3;
			this.labelCategoryName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pictureBoxCategoryIcon
			// 
			this.pictureBoxCategoryIcon.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.pictureBoxCategoryIcon.Location = new System.Drawing.Point(12, 8);
			this.pictureBoxCategoryIcon.Name = "pictureBoxCategoryIcon";
			this.pictureBoxCategoryIcon.Size = new System.Drawing.Size(24, 24);
			this.pictureBoxCategoryIcon.TabIndex = 4;
			this.pictureBoxCategoryIcon.TabStop = false;
			// 
			// labelSearch
			// 
			this.labelSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.labelSearch.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelSearch.Location = new System.Drawing.Point(419, 8);
			this.labelSearch.Name = "labelSearch";
			this.labelSearch.Size = new System.Drawing.Size(84, 23);
			this.labelSearch.TabIndex = 21;
			this.labelSearch.Text = "Search:";
			this.labelSearch.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// searchTextControl
			// 
			this.searchTextControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.searchTextControl.Location = new System.Drawing.Point(509, 8);
			this.searchTextControl.Name = "searchTextControl";
			this.searchTextControl.SelectionStart = 0;
			this.searchTextControl.Size = new System.Drawing.Size(111, 20);
			this.searchTextControl.TabIndex = 22;
			this.searchTextControl.SearchTextChanged += new System.EventHandler(this.searchTextControl_SearchTextChanged);
			// 
			// NewsgroupWizardEditForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(630, 496);
			this.Controls.Add(this.searchTextControl);
			this.Controls.Add(this.labelSearch);
			this.Controls.Add(this.pictureBoxCategoryIcon);
			this.Controls.Add(this.labelCategoryName);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.table);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NewsgroupWizardEditForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Newsgroups auswählen";
			this.Load += new System.EventHandler(this.NewsgroupWizardEditForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxCategoryIcon)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		void table_ClickItem(Newsgroup group, int index, string column) {
			if (column == "subscribe") {
				ToggleSubscription(group);
			}
		}

		/// <summary>
		/// The checkbox column is excluded here because a single click on that column already
		/// toggles the group.
		/// </summary>
		void table_DoubleClickItem(Newsgroup group, int index, string column) {
			if(column != "subscribe") {
				ToggleSubscription(group);
			}
		}

		void ToggleSubscription(Newsgroup group) {
			if (subscribed.Contains(group)) {
				subscribed.Remove(group);
			} else {
				subscribed.Add(group);
			}
			table.Refresh();
		}

		/// <summary>
		/// A column other than name, size or subscribe keeps the current order, but it is still
		/// reversed when sortDown is false. For example, with sort "name" and sortDown false, the
		/// list is put in SortName order and then reversed.
		/// </summary>
		void Sort(List<Newsgroup> list) {
			if (sort == "name") {
				list.Sort(new Newsgroup.SortName());
			} else if (sort == "size") {
				list.Sort(new Newsgroup.SortSize());
			} else if (sort == "subscribe") {
				list.Sort(new Newsgroup.SortSubscribedObject(subscribed));
			}
			if (!sortDown) {
				list.Reverse();
			}
		}

		/// <summary>
		/// The column and direction are stored so that later rebuilds of the list, from loading or
		/// searching, use the same order.
		/// </summary>
		void table_Sort(List<Newsgroup> list, string column, bool down) {
			sort = column;
			sortDown = down;
			Sort(list);
		}

		void buttonCancel_Click(object sender, System.EventArgs e) {
			DialogResult = DialogResult.Cancel;
			Close();
		}

		void buttonOK_Click(object sender, System.EventArgs e) {
			DialogResult = DialogResult.OK;
			Close();
		}

		public Set<Newsgroup> GetSubscribed() {
			return subscribed;
		}

		void LoadNewsgroups() {
			WinUtil.SetBusy(this, true);
			// The fetch runs off the UI thread. Any table changes are marshalled back with
			// RunInMainThreadWait, and the finally block clears the busy state on both success and
			// error.
			ThreadUtil.StartThread("LoadPresetNewsgroups", delegate() {
				try {
					List<int> ids = new List<int>();
					ids.Add(categoryID);
					Map<int,List<Newsgroup>> map = NntpApp.nntp.zalrador.PresetGroups.Instance.Get(ids, MaxNewsgroups);
					// The request holds only this category's ID, so the result is read back under
					// that same key.
					newsgroups = map[categoryID];
					if (AppConfig.Instance.GetFilterErotic()) {
						newsgroups = NntpUtil.RemoveEroticNewsgroups(newsgroups);
					}
					Sort(newsgroups);
					subscribed = InitSubscribed(newsgroups);
					oldSubscribed = new Set<Newsgroup>(subscribed);
					// The UI update is skipped if the form was closed while the fetch was running.
					if (!IsDisposed) {
						ThreadUtil.RunInMainThreadWait(this, delegate() {
							table.Items = newsgroups;
							table.Refresh();
						});
					}
				} catch (Exception e) {
					WinUtil.SetBusy(this, false);
					ThreadUtil.RunInMainThreadWait(this, delegate() {
						MessageBox.Show(this, e.Message);
					});
				} finally {
					WinUtil.SetBusy(this, false);
				}
			});
		}

		/// <summary>
		/// The list is copied before it is sorted by size, so the caller's list keeps the user's
		/// sort order. A non-null preSubscribed set wins outright: a copy of it is returned, and
		/// both the category assignments and the top-10 rule are ignored.
		/// </summary>
		Set<Newsgroup> InitSubscribed(List<Newsgroup> newsgroups) {
			newsgroups = new List<Newsgroup>(newsgroups);
			newsgroups.Sort(new Newsgroup.SortSize());
			if (this.preSubscribed != null) {
				return new Set<Newsgroup>(this.preSubscribed);
			}
			Set<Newsgroup> subscribed = new Set<Newsgroup>();
			Set<string> assigned = NewsgroupList.Subscribed.GetNewsgroupNamesAssignedToCategories();
			foreach (Newsgroup group in newsgroups) {
				if (assigned.Contains(group.Name)) {
					subscribed.Add(group);
				}
			}
			if (selectedTop10) {
				// This picks the first ten groups in SortSize order from the copied list. Adding a
				// group that is already assigned has no further effect because the result is a
				// set.
				foreach (Newsgroup group in ListUtil.First(10, newsgroups)) {
					subscribed.Add(group);
				}
			}
			return subscribed;
		}

        /// <summary>
        /// The list is rebuilt from the full loaded list each time, so clearing the search restores
        /// every group. Text that StringSearch.Parse returns null for shows the whole list
        /// unfiltered.
        /// </summary>
        private void searchTextControl_SearchTextChanged(object sender, EventArgs e) {
			List<Newsgroup> list = new List<Newsgroup>(newsgroups);
			Sort(list);
			string searchText = searchTextControl.Text.ToLower(); 
			if (StringUtil.IsNotEmpty(searchText)) {
				StringSearch search = StringSearch.Parse(searchText);
				if (search != null) {
					List<Newsgroup> found = new List<Newsgroup>();
					foreach (Newsgroup group in list) {
						if (search.Search(group.Name)) {
							found.Add(group);
						}
					}
					list = found;
				}
			}
			// The selection and scroll position are reset because row indices change once the list
			// is filtered. Focus goes back to the search box so typing can continue.
			table.SetNoSelection();
			table.ScrollTo(0);
			table.Items = list;
			table.Refresh();
			searchTextControl.Focus();
		}

		private void NewsgroupWizardEditForm_Load(object sender, System.EventArgs e) {
			using (Graphics graphics = this.CreateGraphics()) {
				WinUtil.FixOKCancel(this, buttonOK, buttonCancel);
				WinUtil.FixButtons(graphics, buttonOK, buttonCancel);
			}
			// Loading starts only when the form loads, so the table stays empty and the form shows
			// as busy until the worker delivers the list.
			LoadNewsgroups();
		}
	}
}

/*
 * Shows a live server log in a window. Connect starts a LogThread that opens an RpcClient to the
 * typed server, shows the server version and streams log entries back through AddLogEntry. Entries
 * arrive on the worker thread and are marshalled to the UI thread with Invoke. There they are
 * filtered by the RPC, Errors and ParGroup check boxes and appended to the lower list, while a
 * "Read databases" entry instead refreshes the upper list. Disconnect only sets a flag, and
 * ConnectionClosed resets the buttons when the stream ends. Double-clicking a search line opens
 * the matching search link.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

using NntpApp.util;

namespace NntpApp.nntp.zalrador {
	public class ZalraDorLogForm : System.Windows.Forms.Form {
		private System.Windows.Forms.ListBox listBoxItems;
		private System.Windows.Forms.TextBox textBoxServer;
		private System.Windows.Forms.Button buttonConnect;
		private System.Windows.Forms.Button buttonClear;
		private System.Windows.Forms.Button buttonDisconnect;
		private LogThread thread;
		private System.Windows.Forms.CheckBox checkBoxRPC;
		private System.Windows.Forms.CheckBox checkBoxErrors;
		private System.Windows.Forms.TextBox textBoxVersion;
		private System.Windows.Forms.TextBox textBoxStatus;
		private System.Windows.Forms.CheckBox checkBoxParGroup;
		private System.Windows.Forms.ListBox listBoxReadDB;

		/// <summary>
		/// Filter flags kept in step with the check boxes; showErrors starts true to match
		/// checkBoxErrors, which the designer sets as checked.
		/// </summary>
		private bool showRpc;
		private bool showParGroup;
		private bool showErrors = true;

		private System.ComponentModel.Container components;

		public ZalraDorLogForm() {
			InitializeComponent();
            WinUtil.InitColors(this);

            this.Icon = NntpApp.forms.ZalraDor.Instance.Icon;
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
		private void InitializeComponent()
		{
			this.listBoxItems = new System.Windows.Forms.ListBox();
			this.textBoxServer = new System.Windows.Forms.TextBox();
			this.buttonConnect = new System.Windows.Forms.Button();
			this.buttonClear = new System.Windows.Forms.Button();
			this.buttonDisconnect = new System.Windows.Forms.Button();
			this.checkBoxRPC = new System.Windows.Forms.CheckBox();
			this.checkBoxErrors = new System.Windows.Forms.CheckBox();
			this.textBoxVersion = new System.Windows.Forms.TextBox();
			this.textBoxStatus = new System.Windows.Forms.TextBox();
			this.checkBoxParGroup = new System.Windows.Forms.CheckBox();
			this.listBoxReadDB = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// listBoxItems
			// 
			this.listBoxItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listBoxItems.HorizontalScrollbar = true;
			this.listBoxItems.IntegralHeight = false;
			this.listBoxItems.Location = new System.Drawing.Point(4, 144);
			this.listBoxItems.Name = "listBoxItems";
			this.listBoxItems.Size = new System.Drawing.Size(844, 424);
			this.listBoxItems.TabIndex = 0;
			this.listBoxItems.DoubleClick += new System.EventHandler(this.listBoxItems_DoubleClick);
			// 
			// textBoxServer
			// 
			this.textBoxServer.Location = new System.Drawing.Point(4, 8);
			this.textBoxServer.Name = "textBoxServer";
			this.textBoxServer.Size = new System.Drawing.Size(196, 20);
			this.textBoxServer.TabIndex = 1;
			this.textBoxServer.Text = "search.newsservice.example";
			this.textBoxServer.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxServer_KeyDown);
			// 
			// buttonConnect
			// 
			this.buttonConnect.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonConnect.Location = new System.Drawing.Point(204, 8);
			this.buttonConnect.Name = "buttonConnect";
			this.buttonConnect.Size = new System.Drawing.Size(64, 23);
			this.buttonConnect.TabIndex = 2;
			this.buttonConnect.Text = "Connect";
			this.buttonConnect.Click += new System.EventHandler(this.buttonConnect_Click);
			// 
			// buttonClear
			// 
			this.buttonClear.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonClear.Location = new System.Drawing.Point(396, 8);
			this.buttonClear.Name = "buttonClear";
			this.buttonClear.Size = new System.Drawing.Size(72, 23);
			this.buttonClear.TabIndex = 3;
			this.buttonClear.Text = "Clear Log";
			this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
			// 
			// buttonDisconnect
			// 
			this.buttonDisconnect.Enabled = false;
			this.buttonDisconnect.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonDisconnect.Location = new System.Drawing.Point(272, 8);
			this.buttonDisconnect.Name = "buttonDisconnect";
			this.buttonDisconnect.Size = new System.Drawing.Size(80, 23);
			this.buttonDisconnect.TabIndex = 4;
			this.buttonDisconnect.Text = "Disconnect";
			this.buttonDisconnect.Click += new System.EventHandler(this.buttonDisconnect_Click);
			// 
			// checkBoxRPC
			// 
			this.checkBoxRPC.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxRPC.Location = new System.Drawing.Point(516, 8);
			this.checkBoxRPC.Name = "checkBoxRPC";
			this.checkBoxRPC.Size = new System.Drawing.Size(48, 24);
			this.checkBoxRPC.TabIndex = 5;
			this.checkBoxRPC.Text = "RPC";
			this.checkBoxRPC.CheckedChanged += new System.EventHandler(this.checkBoxRPC_CheckedChanged);
			// 
			// checkBoxErrors
			// 
			this.checkBoxErrors.Checked = true;
			this.checkBoxErrors.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxErrors.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxErrors.Location = new System.Drawing.Point(576, 8);
			this.checkBoxErrors.Name = "checkBoxErrors";
			this.checkBoxErrors.Size = new System.Drawing.Size(68, 24);
			this.checkBoxErrors.TabIndex = 6;
			this.checkBoxErrors.Text = "Errors";
			this.checkBoxErrors.CheckedChanged += new System.EventHandler(this.checkBoxErrors_CheckedChanged);
			// 
			// textBoxVersion
			// 
			this.textBoxVersion.Location = new System.Drawing.Point(4, 36);
			this.textBoxVersion.Name = "textBoxVersion";
			this.textBoxVersion.ReadOnly = true;
			this.textBoxVersion.Size = new System.Drawing.Size(196, 20);
			this.textBoxVersion.TabIndex = 7;
			this.textBoxVersion.Text = "";
			// 
			// textBoxStatus
			// 
			this.textBoxStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxStatus.Location = new System.Drawing.Point(4, 60);
			this.textBoxStatus.Name = "textBoxStatus";
			this.textBoxStatus.ReadOnly = true;
			this.textBoxStatus.Size = new System.Drawing.Size(844, 20);
			this.textBoxStatus.TabIndex = 8;
			this.textBoxStatus.Text = "";
			// 
			// checkBoxParGroup
			// 
			this.checkBoxParGroup.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxParGroup.Location = new System.Drawing.Point(636, 8);
			this.checkBoxParGroup.Name = "checkBoxParGroup";
			this.checkBoxParGroup.Size = new System.Drawing.Size(92, 24);
			this.checkBoxParGroup.TabIndex = 9;
			this.checkBoxParGroup.Text = "ParGroup";
			this.checkBoxParGroup.CheckedChanged += new System.EventHandler(this.checkBoxParGroup_CheckedChanged);
			// 
			// listBoxReadDB
			// 
			this.listBoxReadDB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listBoxReadDB.Location = new System.Drawing.Point(4, 84);
			this.listBoxReadDB.Name = "listBoxReadDB";
			this.listBoxReadDB.Size = new System.Drawing.Size(844, 56);
			this.listBoxReadDB.TabIndex = 10;
			// 
			// ZalraDorLogForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(852, 574);
			this.Controls.Add(this.listBoxReadDB);
			this.Controls.Add(this.checkBoxParGroup);
			this.Controls.Add(this.textBoxStatus);
			this.Controls.Add(this.textBoxVersion);
			this.Controls.Add(this.checkBoxErrors);
			this.Controls.Add(this.textBoxServer);
			this.Controls.Add(this.checkBoxRPC);
			this.Controls.Add(this.buttonDisconnect);
			this.Controls.Add(this.buttonClear);
			this.Controls.Add(this.buttonConnect);
			this.Controls.Add(this.listBoxItems);
			this.Name = "ZalraDorLogForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Server Log";
			this.Closed += new System.EventHandler(this.ZalraDorLogForm_Closed);
			this.ResumeLayout(false);

		}
		#endregion

		private void buttonClear_Click(object sender, System.EventArgs e) {
			lock (this) {
				listBoxItems.Items.Clear();
			}
		}

		/// <summary>
		/// Disposing on close makes AddLogEntry return false to the log thread from then on.
		/// </summary>
		private void ZalraDorLogForm_Closed(object sender, System.EventArgs e) {
			Dispose();
		}

		/// <summary>
		/// Connect is disabled before the thread starts, and the Enter key path checks that state,
		/// so no second LogThread starts until _ConnectionClosed re-enables it.
		/// </summary>
		private void buttonConnect_Click(object sender, System.EventArgs e) {
			buttonConnect.Enabled = false;
			buttonDisconnect.Enabled = true;
			textBoxStatus.Text = "";

			thread = new LogThread(this, textBoxServer.Text);
		}

		/// <summary>
		/// Only sets the thread's flag, so every entry that arrives afterwards makes its callback
		/// return false instead of being shown.
		/// </summary>
		private void buttonDisconnect_Click(object sender, System.EventArgs e) {
			if (thread != null) {
				thread.Close();
			}
		}

		/// <summary>
		/// Called on the log thread. Invoke waits until _AddLogEntry has run on the UI thread, but
		/// its result is dropped, so true only means the form was not disposed yet.
		/// </summary>
		public bool AddLogEntry(RpcClient.LogEntry entry) {
			if (this.IsDisposed) {
				return false;
			}

			this.Invoke(new RpcClient.LogEntryDlg(_AddLogEntry), new object[] {entry});

			return true;
		}

		private bool _AddLogEntry(RpcClient.LogEntry entry) {
			int selectedIndex;
			bool endWasVisible;

			try {
				if (this.IsDisposed) {
					return false;
				}

				lock (this) {
					// Memory lines update the status box and still fall through to the list below.
					if (entry.Message != null && entry.Message.StartsWith("* Memory:")) {
						textBoxStatus.Text = entry.Message;
					}

					// Read databases entries replace the upper list and are never added to the log
					// list.
					if (entry.Message != null && entry.Message.StartsWith("Read databases")) {
						UpdateReadDatabases(entry.Message);

						return true;
					}

					listBoxItems.BeginUpdate();

					selectedIndex = listBoxItems.SelectedIndex;
					// If nothing is selected (-1), the first row is selected (0) or the last row
					// is selected, the new last row gets selected afterwards so the view follows
					// the log. Any other selection is left alone.
					endWasVisible = selectedIndex <= 0 || selectedIndex == listBoxItems.Items.Count - 1;

					try {
						// The early returns below still reach the finally block, so EndUpdate
						// always pairs with BeginUpdate.
						if (!showRpc) {
							if (entry.Message != null && entry.Message.StartsWith("RPC")) {
								return true;
							}
						}

						if (!showErrors && entry.IsError) {
							return true;
						}

						if (!showParGroup) {
							if (entry.Message != null && entry.Message.StartsWith("ParGroup: ")) {
								return true;
							}
						}

						if (StringUtil.IsNotEmpty(entry.Message)) {
							listBoxItems.Items.Add(entry.Message);
						}

						// An error adds its message, its type and each stack trace line as
						// separate rows.
						if (entry.IsError) {
							listBoxItems.Items.Add(entry.ErrMessage);
							listBoxItems.Items.Add(entry.ErrType);
							foreach (String line in StringUtil.SplitLines(entry.ErrStacktrace)) {
								listBoxItems.Items.Add(line);
							}
						}

						if (endWasVisible) {
							listBoxItems.SelectedIndex = listBoxItems.Items.Count - 1;
						}
					} finally {
						listBoxItems.EndUpdate();
					}
				}

				return true;
			} catch (Exception ex) {
				AppLog.Log("ViewLog", ex);

				return false;
			}
		}

		/// <summary>
		/// Lines after the prefix are grouped into rows: a line starting with | starts a new row,
		/// and other lines are appended to the current row without a separator. For example "|a",
		/// "b", "|c" give rows "ab" and "c". The old selection is restored only if that index still
		/// exists.
		/// </summary>
		private void UpdateReadDatabases(String entry) {
			int selectedIndex;
			String line;

			selectedIndex = listBoxReadDB.SelectedIndex;

			listBoxReadDB.Items.Clear();

			String curVal = null;
			foreach (String item in StringUtil.SplitLines(entry.Substring("Read databases".Length).Trim())) {
				line = item.Trim();
				if (line.StartsWith("|")) {
					if (curVal != null) {
						listBoxReadDB.Items.Add(curVal);
					}

					curVal = line.Substring(1).Trim();
				} else {
					if (curVal == null) {
						curVal = line;
					} else {
						curVal += line;
					}
				}
			}

			if (curVal != null) {
				listBoxReadDB.Items.Add(curVal);
			}

			if (selectedIndex != -1 && selectedIndex < listBoxReadDB.Items.Count) {
				listBoxReadDB.SelectedIndex = selectedIndex;
			}
		}

		/// <summary>
		/// Runs on the log thread. The version is cleared synchronously, then the button reset is
		/// posted with BeginInvoke so the thread does not wait for the UI.
		/// </summary>
		public void ConnectionClosed() {
			SetServerVersion("");

			if (!this.IsDisposed) {
				this.BeginInvoke(new ThreadStart(_ConnectionClosed));
			}
		}

		private void _ConnectionClosed() {
			lock (this) {
				buttonConnect.Enabled = true;
				buttonDisconnect.Enabled = false;
				listBoxReadDB.Items.Clear();
			}
		}

		private void textBoxServer_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			if (e.KeyCode == Keys.Return && buttonConnect.Enabled) {
				buttonConnect_Click(this, null);
			}
		}

		private void listBoxItems_DoubleClick(object sender, System.EventArgs e) {
			String selected, category, searchText;

			lock (this) {
				selected = (String) listBoxItems.SelectedItem;

				if (selected == null) {
					return;
				}

				if (ParseSearch(selected, "Search threads:", true, out category, out searchText)) {
                    ZalradorLinkUtil.OpenLink(this, ZalradorLink.NewSearchThreadLink(searchText, category).ToString(), false);
				} else if (ParseSearch(selected, "Search files:", true, out category, out searchText)) {
                    ZalradorLinkUtil.OpenLink(this, ZalradorLink.NewSearchFileLink(searchText, category).ToString(), false);
				} else if (ParseSearch(selected, "Search images:", false, out category, out searchText)) {
                    ZalradorLinkUtil.OpenLink(this, ZalradorLink.NewSearchImageLink(searchText).ToString(), false);
				}
			}
		}

		/// <summary>
		/// With isCategory, "Search files: music / jazz" gives category "music" and searchText
		/// "jazz", and a line without a slash is not matched. Without isCategory the whole trimmed
		/// rest becomes the search text.
		/// </summary>
		private bool ParseSearch(String line, String prefix, bool isCategory, out String category, out String searchText) {
			category = null;
			searchText = null;

			if (!line.StartsWith(prefix)) {
				return false;
			}

			line = line.Substring(prefix.Length).Trim();

			if (isCategory) {
				int pos = line.IndexOf('/');
				if (pos == -1) {
					return false;
				}

				category = line.Substring(0, pos).Trim();
				searchText = line.Substring(pos + 1).Trim();
			} else {
				searchText = line;
			}

			return true;
		}

		private void checkBoxRPC_CheckedChanged(object sender, System.EventArgs e) {
			showRpc = checkBoxRPC.Checked;
		}

		private void checkBoxErrors_CheckedChanged(object sender, System.EventArgs e) {
			showErrors = checkBoxErrors.Checked;
		}

		private delegate void SetServerVersionDlg(String version);

		/// <summary>
		/// Marshals to the UI thread when called from the log thread, and any exception from the
		/// update is swallowed.
		/// </summary>
		private void SetServerVersion(String version) {
			try {
				if (this.InvokeRequired) {
					this.Invoke(new SetServerVersionDlg(_SetServerVersion), new object[] {version});
				} else {
					_SetServerVersion(version);
				}
			} catch (Exception) {
			}
		}

		private void _SetServerVersion(String version) {
			textBoxVersion.Text = version;
		}

		private void checkBoxParGroup_CheckedChanged(object sender, System.EventArgs e) {
			showParGroup = checkBoxParGroup.Checked;
		}

		private class LogThread {
			private ZalraDorLogForm form;
			private String server;
			/// <summary>
			/// Volatile because Close writes it on the UI thread while AddLogEntry reads it on the
			/// log thread.
			/// </summary>
			private volatile bool close;

			/// <summary>
			/// The worker starts right away, and Run creates and disposes its own RpcClient.
			/// </summary>
			public LogThread(ZalraDorLogForm form, String server) {
				this.form = form;
				this.server = server;

				ThreadUtil.StartThread("Log", new ThreadStart(Run));
			}

			public void Close() {
				close = true;
			}

			private bool AddLogEntry(RpcClient.LogEntry entry) {
				if (close) {
					return false;
				}

				return form.AddLogEntry(entry);
			}

			private void Run() {
				try {
					// Any error from connecting or reading is logged. The finally block always
					// reports ConnectionClosed, so the buttons reset however the stream ends.
					using (RpcClient client = new RpcClient(server)) {
						String version = client.GetServerVersion();
						form.SetServerVersion(version);

						client.GetLog(new RpcClient.LogEntryDlg(AddLogEntry));
					}
				} catch (Exception e) {
					AppLog.Log(e);
				} finally {
					form.ConnectionClosed();
				}
			}
		}
	}
}

/*
 * Shows a table of news servers that a timer refreshes every 200 ms. Each tick re-sums the weights
 * per server category and the total downloaded bytes into the shared fields, then hands the list
 * to the table. The column callbacks read those sums while the table draws. Double-click, the
 * buttons and the pipelining checkbox pass their actions to the NewsServerList singleton or
 * Settings. Closing the form disposes it, which also stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.util;

namespace NntpApp.nntp.zalrador
{
	/// <summary>
	/// Shows information about the different providers
	/// </summary>
	public class ProviderInfoForm : Form
	{
		private NntpApp.controls.TableNewsServer table;
		private System.Windows.Forms.CheckBox checkBoxPipelining;
		private System.Windows.Forms.Label labelInfo;
		private System.Windows.Forms.Button buttonReload;
		private System.Timers.Timer timer;
		private System.ComponentModel.Container components;
		
		/// <summary>
		/// Running totals rebuilt on each timer tick. A server counts as upload first, then as
		/// flatrate, then as normal, and the percent columns pick their sum with the same
		/// precedence.
		/// </summary>
		private int sumWeightNormal = 0;
		private int sumWeightFlat = 0;
		private int sumWeightUpload = 0;
		private int sumWeightSpeedNormal = 0;
		private int sumWeightSpeedFlat = 0;
		private int sumWeightSpeedUpload = 0;
		private long sumBytes = 0;
		private System.Windows.Forms.Button buttonResetDL;

		public ProviderInfoForm()
		{
			// This must run before InitTable, because it creates the table that the columns are
			// added to.
			InitializeComponent();
			
			InitTable();
			
			this.Icon = forms.ZalraDor.Instance.Icon;
			NntpApp.util.WinUtil.InitColors(this);
		}
		
		/// <summary>
		/// Each column gets a callback that turns a NewsServer into cell text or styled text. Every
		/// column is fixed in place and unsortable.
		/// </summary>
		private void InitTable() 
		{
			Table<NewsServer>.Column col;
			
			col = table.AddColumn("enable", "Enabled", 50);
            col.AddText(colEnable);
            col.CanMove = false;
			col.CanSort = false;
			
			col = table.AddColumn("name", "Name", 120);
            col.AddTextStyle(colName);
			col.CanMove = false;
			col.CanSort = false;
			
			col = table.AddColumn("address", "Address", 120);
            col.AddText(colAddress);
			col.CanMove = false;
			col.CanSort = false;
			
			col = table.AddColumn("port", "Port", 40);
            col.AddText(colPort);
			col.CanMove = false;
			col.CanSort = false;
			
			col = table.AddColumn("percent", "Percent", 70);
			col.AddText(colPercent);
			col.CanMove = false;
			col.CanSort = false;
			
			col = table.AddColumn("percent2", "Percent *", 70);
			col.AddText(colPercent2);
			col.CanMove = false;
			col.CanSort = false;
			
			col = table.AddColumn("speed", "Speed", 70);
			col.AddText(colSpeed);
			col.CanMove = false;
			col.CanSort = false;
			
			col = table.AddColumn("bytes", "Downloaded", 70);
			col.AddTextStyle(colBytes);
			col.CanMove = false;
			col.CanSort = false;
			
			col = table.AddColumn("connections", "Connections", 80);
			col.AddText(colConnections);
			col.CanMove = false;
			col.CanSort = false;
			
			table.LoadConfig("ProviderInfoForm");
		}
		
		/// <summary>
		/// Colour precedence: a disabled server is always dark gray, even if it is an upload or
		/// flatrate server. Otherwise upload is blue and flatrate is dark red.
		/// </summary>
		private Table<NewsServer>.TextStyle colName(NewsServer server)
		{
			Table<NewsServer>.TextStyle ts = new Table<NewsServer>.TextStyle(server.Name);
			if( !NewsServerList.Instance.IsEnabled(server.ID) ) {
				ts.Color = Color.DarkGray;
			}
			else if( server.UploadServer ) {
				ts.Color = Color.Blue;
			}
			else if( server.Flatrate ) {
				ts.Color = Color.DarkRed;
			}
			
			return ts;
		}
		
		private string colEnable(NewsServer server) 
		{
			if( !NewsServerList.Instance.IsEnabled(server.ID) )
				return "No";
			else 
				return "Yes";
		}
		
		private string colAddress(NewsServer server) 
		{
			List<NewsServer.Address> adr = server.Addresses;
			if( adr.Count == 0 )
				return "-";
			
			return adr[0].Host;
		}
		private string colPort(NewsServer server)
		{
			List<NewsServer.Address> adr = server.Addresses;
			if( adr.Count == 0 )
				return "-";
			
			return adr[0].Port.ToString();
		}
		
		private string colPercent(NewsServer server) 
		{
			long sum = 0;
			if(server.UploadServer) sum = sumWeightUpload;
			else if(server.Flatrate) sum = sumWeightFlat;
			else sum = sumWeightNormal;
			
			// This is the share of weight within the server's own category, using integer
			// division. For example, normal weights 30 and 10 give a sum of 40, so 75% and 25%.
			// Three servers of weight 1 show 33% each. A zero sum shows 0% instead of dividing by
			// zero.
			long percent = sum > 0 ? ( server.Weight * 100 ) / sum : 0;
			return percent+"%";
		}
		
		private string colPercent2(NewsServer server) 
		{
			long sum = 0;
			if(server.UploadServer) sum = sumWeightSpeedUpload;
			else if(server.Flatrate) sum = sumWeightSpeedFlat;
			else sum = sumWeightSpeedNormal;
			
			long percent = sum > 0 ? ( server.WeightSpeed * 100 ) / sum : 0;
			return percent+"%";
		}
		
		private string colSpeed(NewsServer server) 
		{
			double rate = NewsServerList.Instance.GetSpeed( server.ID );
			// Dividing by 125 treats the rate as bytes per second and gives kilobits (125 bytes =
			// 1000 bits). For example, 250000 becomes 2000 kbit/s.
			return Math.Round(rate / 125.0)+" kbit/s";
		}
		
		private Table<NewsServer>.TextStyle colBytes(NewsServer server) 
		{
			long bytes = NewsServerList.Instance.GetDownloadedBytes(server.ID);
			Table<NewsServer>.TextStyle ts = NntpUtil.FormatSizeStyle<NewsServer>(bytes);
			ts.Align = -1;
			
			// The division is integer, so it already truncates: 150 of 400 bytes gives 37%. Bytes
			// are read live here, while sumBytes comes from the last tick, so the ratio can pass
			// 100.
			long perc = (long) Math.Round((double)(sumBytes > 0 ? (bytes*100L) / sumBytes : 0));
			if(perc > 100) perc = 100;	// Hack
			ts.Text = perc+"%  ("+ts.Text+")";
			
			return ts;
		}
		
		private string colConnections(NewsServer server) 
		{
			NntpConnectionPool.Statistics stat = NntpConnectionPool.Instance.GetStatistics(server);
			return stat.ActiveConnections+" / "+stat.AllConnections;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The timer is not in components, so it is stopped and released here.
				timer.Dispose();
				if(components != null)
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
			this.table = new NntpApp.controls.TableNewsServer();
			this.checkBoxPipelining = new System.Windows.Forms.CheckBox();
			this.labelInfo = new System.Windows.Forms.Label();
			this.buttonReload = new System.Windows.Forms.Button();
			this.timer = new System.Timers.Timer();
			this.buttonResetDL = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.timer)).BeginInit();
			this.SuspendLayout();
			// 
			// table
			// 
			this.table.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
									| System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.table.BackColor = System.Drawing.SystemColors.Control;
			this.table.CanChangeSelection = true;
			this.table.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.table.HeaderHeight = 18;
			this.table.ItemHeight = 16;
			this.table.Location = new System.Drawing.Point(8, 8);
			this.table.Name = "table";
			this.table.ScrollBarAlwaysVisible = false;
			this.table.SelectionMode = System.Windows.Forms.SelectionMode.One;
			this.table.Size = new System.Drawing.Size(856, 272);
			this.table.TabIndex = 0;
			this.table.DoubleClickItem += new NntpApp.controls.Table<NntpApp.nntp.NewsServer>.ClickItemHandler(this.table_DoubleClickItem);
			// 
			// checkBoxPipelining
			// 
			this.checkBoxPipelining.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.checkBoxPipelining.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxPipelining.Location = new System.Drawing.Point(216, 288);
			this.checkBoxPipelining.Name = "checkBoxPipelining";
			this.checkBoxPipelining.Size = new System.Drawing.Size(120, 24);
			this.checkBoxPipelining.TabIndex = 1;
			this.checkBoxPipelining.Text = "Enable pipelining";
			this.checkBoxPipelining.CheckedChanged += new System.EventHandler(this.checkBoxPipelining_CheckedChanged);
			// 
			// labelInfo
			// 
			this.labelInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.labelInfo.Location = new System.Drawing.Point(352, 288);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(504, 23);
			this.labelInfo.TabIndex = 2;
			this.labelInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// buttonReload
			// 
			this.buttonReload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonReload.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonReload.Location = new System.Drawing.Point(8, 288);
			this.buttonReload.Name = "buttonReload";
			this.buttonReload.Size = new System.Drawing.Size(80, 23);
			this.buttonReload.TabIndex = 3;
			this.buttonReload.Text = "Reload List";
			this.buttonReload.Click += new System.EventHandler(this.buttonReload_Click);
			// 
			// timer
			// 
			this.timer.Enabled = true;
			this.timer.Interval = 200;
			this.timer.SynchronizingObject = this;
			this.timer.Elapsed += new System.Timers.ElapsedEventHandler(this.timer_Elapsed);
			// 
			// buttonResetDL
			// 
			this.buttonResetDL.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonResetDL.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonResetDL.Location = new System.Drawing.Point(96, 288);
			this.buttonResetDL.Name = "buttonResetDL";
			this.buttonResetDL.Size = new System.Drawing.Size(104, 23);
			this.buttonResetDL.TabIndex = 4;
			this.buttonResetDL.Text = "Reset Downloaded";
			this.buttonResetDL.Click += new System.EventHandler(this.buttonResetDL_Click);
			// 
			// ProviderInfoForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(872, 326);
			this.Controls.Add(this.buttonResetDL);
			this.Controls.Add(this.buttonReload);
			this.Controls.Add(this.labelInfo);
			this.Controls.Add(this.checkBoxPipelining);
			this.Controls.Add(this.table);
			this.Name = "ProviderInfoForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Providers";
			this.Load += new System.EventHandler(this.ProviderInfoForm_Load);
			this.Closed += new System.EventHandler(this.ProviderInfoForm_Closed);
			((System.ComponentModel.ISupportInitialize)(this.timer)).EndInit();
			this.ResumeLayout(false);
			
		}
		#endregion
		
		/// <summary>
		/// Disposing here also disposes the timer, so no tick can refresh a closed form.
		/// </summary>
		private void ProviderInfoForm_Closed(object sender, EventArgs e)
		{
			Dispose();
		}
		
		private void ProviderInfoForm_Load(object sender, EventArgs e)
		{
		}
		
		/// <summary>
		/// Runs on the form's thread because the timer's SynchronizingObject is the form. The sums
		/// are reset first so totals from earlier ticks don't pile up.
		/// </summary>
		private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			List<NewsServer> list = NewsServerList.Instance.GetListNoWait();
			
			sumWeightNormal = 0;
			sumWeightFlat = 0;
			sumWeightUpload = 0;
			sumWeightSpeedNormal = 0;
			sumWeightSpeedFlat = 0;
			sumWeightSpeedUpload = 0;
			sumBytes = 0;
			
			foreach(NewsServer server in list) {
				if(server.UploadServer) {
					sumWeightUpload += server.Weight;
					sumWeightSpeedUpload += server.WeightSpeed;
				}
				else if(server.Flatrate) {
					sumWeightFlat += server.Weight;
					sumWeightSpeedFlat += server.WeightSpeed;
				}
				else {
					sumWeightNormal += server.Weight;
					sumWeightSpeedNormal += server.WeightSpeed;
				}
				sumBytes += NewsServerList.Instance.GetDownloadedBytes(server.ID);
			}
			
			// The list is set only after the sums are complete, because the percent columns read
			// them while the table draws.
			table.Items = list;
			table.Refresh();
			
			// For example, 0.856 shows as "Speedparam: 86%".
			labelInfo.Text = "Speedparam: "+Math.Round(NewsServerList.Instance.AdjustSpeedParam*100.0)+"%";
			// This re-syncs the checkbox with the setting on every tick. CheckedChanged fires only
			// when the value actually changes.
			checkBoxPipelining.Checked = Settings.EnablePipelining;
		}
		
		private void table_DoubleClickItem(NewsServer server, int index, string column)
		{
			// A double-click on any column toggles the server. The next tick shows the new state.
			NewsServerList.Instance.SetEnabled(server.ID, !NewsServerList.Instance.IsEnabled(server.ID));
		}
		
		private void buttonReload_Click(object sender, System.EventArgs e)
		{
			NewsServerList.Instance.ForceReload();
		}
		
		private void checkBoxPipelining_CheckedChanged(object sender, System.EventArgs e)
		{
			Settings.EnablePipelining = checkBoxPipelining.Checked;
		}
		
		private void buttonResetDL_Click(object sender, EventArgs e)
		{
			NewsServerList.Instance.ResetDownloaded();
		}
	}
}

namespace SyroTec
{
	partial class frmMelrefenServerAdmin
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button btnNyServer;
		private System.Windows.Forms.Button btnStart;
		private System.Windows.Forms.Button btnStopp;
		private System.Windows.Forms.Button btnRestart;
		private System.Windows.Forms.ListView lvServers;
		private System.Windows.Forms.ColumnHeader colNavn;
		private System.Windows.Forms.ColumnHeader colStatus;
		private System.Windows.Forms.ColumnHeader colTfPort;
		private System.Windows.Forms.ColumnHeader colMsgPort;
		private System.Windows.Forms.ColumnHeader colDbPath;
		private System.Windows.Forms.ColumnHeader colDocPath;
		private System.Windows.Forms.ColumnHeader colDbVersion;
		private System.Windows.Forms.ColumnHeader colInstallVersion;
		private System.Windows.Forms.ColumnHeader colSessions;
		private System.Windows.Forms.ColumnHeader colInstalldir;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.lvServers = new System.Windows.Forms.ListView();
			this.colNavn = new System.Windows.Forms.ColumnHeader();
			this.colStatus = new System.Windows.Forms.ColumnHeader();
			this.colTfPort = new System.Windows.Forms.ColumnHeader();
			this.colMsgPort = new System.Windows.Forms.ColumnHeader();
			this.colDbPath = new System.Windows.Forms.ColumnHeader();
			this.colDocPath = new System.Windows.Forms.ColumnHeader();
			this.colDbVersion = new System.Windows.Forms.ColumnHeader();
			this.colInstallVersion = new System.Windows.Forms.ColumnHeader();
			this.colSessions = new System.Windows.Forms.ColumnHeader();
			this.colInstalldir = new System.Windows.Forms.ColumnHeader();
			this.btnNyServer = new System.Windows.Forms.Button();
			this.btnStart = new System.Windows.Forms.Button();
			this.btnStopp = new System.Windows.Forms.Button();
			this.btnRestart = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lvServers
			// 
			this.lvServers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lvServers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.colNavn,
			this.colStatus,
			this.colTfPort,
			this.colMsgPort,
			this.colDbPath,
			this.colDocPath,
			this.colDbVersion,
			this.colInstallVersion,
			this.colSessions,
			this.colInstalldir});
			this.lvServers.FullRowSelect = true;
			this.lvServers.HideSelection = false;
			this.lvServers.Location = new System.Drawing.Point(12, 60);
			this.lvServers.MultiSelect = false;
			this.lvServers.Name = "lvServers";
			this.lvServers.Size = new System.Drawing.Size(936, 330);
			this.lvServers.TabIndex = 0;
			this.lvServers.UseCompatibleStateImageBehavior = false;
			this.lvServers.View = System.Windows.Forms.View.Details;
			// 
			// colNavn
			// 
			this.colNavn.Text = "Navn";
			this.colNavn.Width = 120;
			// 
			// colStatus
			// 
			this.colStatus.Text = "Status";
			this.colStatus.Width = 70;
			// 
			// colTfPort
			// 
			this.colTfPort.Text = "TF port";
			this.colTfPort.Width = 60;
			// 
			// colMsgPort
			// 
			this.colMsgPort.Text = "Meldingsport";
			this.colMsgPort.Width = 75;
			// 
			// colDbPath
			// 
			this.colDbPath.Text = "Database";
			this.colDbPath.Width = 140;
			// 
			// colDocPath
			// 
			this.colDocPath.Text = "Dokumenter";
			this.colDocPath.Width = 120;
			// 
			// colDbVersion
			// 
			this.colDbVersion.Text = "DB versjon";
			this.colDbVersion.Width = 70;
			// 
			// colInstallVersion
			// 
			this.colInstallVersion.Text = "Installversjon";
			this.colInstallVersion.Width = 80;
			// 
			// colSessions
			// 
			this.colSessions.Text = "Sesjoner";
			this.colSessions.Width = 60;
			// 
			// colInstalldir
			// 
			this.colInstalldir.Text = "Installasjonsmappe";
			this.colInstalldir.Width = 140;
			// 
			// btnNyServer
			// 
			this.btnNyServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnNyServer.Location = new System.Drawing.Point(12, 400);
			this.btnNyServer.Name = "btnNyServer";
			this.btnNyServer.Size = new System.Drawing.Size(100, 28);
			this.btnNyServer.TabIndex = 1;
			this.btnNyServer.Text = "Ny server";
			this.btnNyServer.UseVisualStyleBackColor = true;
			this.btnNyServer.Click += new System.EventHandler(this.btnNyServer_Click);
			// 
			// btnStart
			// 
			this.btnStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnStart.Location = new System.Drawing.Point(118, 400);
			this.btnStart.Name = "btnStart";
			this.btnStart.Size = new System.Drawing.Size(100, 28);
			this.btnStart.TabIndex = 2;
			this.btnStart.Text = "Start";
			this.btnStart.UseVisualStyleBackColor = true;
			this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
			// 
			// btnStopp
			// 
			this.btnStopp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnStopp.Location = new System.Drawing.Point(224, 400);
			this.btnStopp.Name = "btnStopp";
			this.btnStopp.Size = new System.Drawing.Size(100, 28);
			this.btnStopp.TabIndex = 3;
			this.btnStopp.Text = "Stopp";
			this.btnStopp.UseVisualStyleBackColor = true;
			this.btnStopp.Click += new System.EventHandler(this.btnStopp_Click);
			// 
			// btnRestart
			// 
			this.btnRestart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnRestart.Location = new System.Drawing.Point(330, 400);
			this.btnRestart.Name = "btnRestart";
			this.btnRestart.Size = new System.Drawing.Size(100, 28);
			this.btnRestart.TabIndex = 4;
			this.btnRestart.Text = "Restart";
			this.btnRestart.UseVisualStyleBackColor = true;
			this.btnRestart.Click += new System.EventHandler(this.btnRestart_Click);
			// 
			// frmMelrefenServerAdmin
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(960, 440);
			this.Controls.Add(this.btnNyServer);
			this.Controls.Add(this.btnStart);
			this.Controls.Add(this.btnStopp);
			this.Controls.Add(this.btnRestart);
			this.Controls.Add(this.lvServers);
			this.Name = "frmMelrefenServerAdmin";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Melrefen Server Administrasjon";
			this.Load += new System.EventHandler(this.frmMelrefenServerAdmin_Load);
			this.ResumeLayout(false);

		}
	}
}

namespace SyroTec
{
    partial class frmInfo
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.cbSelectAllServices = new System.Windows.Forms.CheckBox();
            this.lbService = new System.Windows.Forms.CheckedListBox();
            this.btnDownloadMelrefenService = new System.Windows.Forms.Button();
            this.btnCheckMelrefenServiceVersion = new System.Windows.Forms.Button();
            this.lblInfo = new System.Windows.Forms.ToolStripStatusLabel();
            this.pgrDownload = new System.Windows.Forms.ToolStripProgressBar();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblPercent = new System.Windows.Forms.ToolStripStatusLabel();
            this.cbShowBeta = new System.Windows.Forms.CheckBox();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbSelectAllServices
            // 
            this.cbSelectAllServices.AutoSize = true;
            this.cbSelectAllServices.Enabled = false;
            this.cbSelectAllServices.Location = new System.Drawing.Point(15, 6);
            this.cbSelectAllServices.Name = "cbSelectAllServices";
            this.cbSelectAllServices.Size = new System.Drawing.Size(66, 17);
            this.cbSelectAllServices.TabIndex = 6;
            this.cbSelectAllServices.Text = "Velg alle";
            this.cbSelectAllServices.UseVisualStyleBackColor = true;
            this.cbSelectAllServices.CheckedChanged += new System.EventHandler(this.cbSelectAllServices_CheckedChanged);
            // 
            // lbService
            // 
            this.lbService.CheckOnClick = true;
            this.lbService.FormattingEnabled = true;
            this.lbService.Location = new System.Drawing.Point(12, 28);
            this.lbService.Name = "lbService";
            this.lbService.Size = new System.Drawing.Size(308, 169);
            this.lbService.TabIndex = 5;
            this.lbService.ThreeDCheckBoxes = true;
            this.lbService.SelectedIndexChanged += new System.EventHandler(this.lbService_SelectedIndexChanged);
            // 
            // btnDownloadMelrefenService
            // 
            this.btnDownloadMelrefenService.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnDownloadMelrefenService.ForeColor = System.Drawing.Color.Black;
            this.btnDownloadMelrefenService.Location = new System.Drawing.Point(237, 206);
            this.btnDownloadMelrefenService.Name = "btnDownloadMelrefenService";
            this.btnDownloadMelrefenService.Size = new System.Drawing.Size(81, 23);
            this.btnDownloadMelrefenService.TabIndex = 4;
            this.btnDownloadMelrefenService.Text = "Last ned";
            this.btnDownloadMelrefenService.UseVisualStyleBackColor = true;
            this.btnDownloadMelrefenService.Click += new System.EventHandler(this.btnDownloadMelrefenService_Click);
            // 
            // btnCheckMelrefenServiceVersion
            // 
            this.btnCheckMelrefenServiceVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCheckMelrefenServiceVersion.ForeColor = System.Drawing.Color.Black;
            this.btnCheckMelrefenServiceVersion.Location = new System.Drawing.Point(150, 206);
            this.btnCheckMelrefenServiceVersion.Name = "btnCheckMelrefenServiceVersion";
            this.btnCheckMelrefenServiceVersion.Size = new System.Drawing.Size(81, 23);
            this.btnCheckMelrefenServiceVersion.TabIndex = 3;
            this.btnCheckMelrefenServiceVersion.Text = "Sjekk versjon";
            this.btnCheckMelrefenServiceVersion.UseVisualStyleBackColor = true;
            this.btnCheckMelrefenServiceVersion.Click += new System.EventHandler(this.btnCheckMelrefenServiceVersion_Click);
            // 
            // lblInfo
            // 
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(63, 17);
            this.lblInfo.Text = "Infofelt .....";
            // 
            // pgrDownload
            // 
            this.pgrDownload.Name = "pgrDownload";
            this.pgrDownload.Size = new System.Drawing.Size(100, 16);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblStatus,
            this.lblPercent});
            this.statusStrip1.Location = new System.Drawing.Point(0, 242);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(332, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 2;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // lblStatus
            // 
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(0, 17);
            // 
            // lblPercent
            // 
            this.lblPercent.Name = "lblPercent";
            this.lblPercent.Size = new System.Drawing.Size(0, 17);
            // 
            // cbShowBeta
            // 
            this.cbShowBeta.AutoSize = true;
            this.cbShowBeta.Location = new System.Drawing.Point(88, 6);
            this.cbShowBeta.Name = "cbShowBeta";
            this.cbShowBeta.Size = new System.Drawing.Size(89, 17);
            this.cbShowBeta.TabIndex = 7;
            this.cbShowBeta.Text = "Vis bare Beta";
            this.cbShowBeta.UseVisualStyleBackColor = true;
            this.cbShowBeta.CheckedChanged += new System.EventHandler(this.cbShowBeta_CheckedChanged);
            // 
            // frmInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(332, 264);
            this.Controls.Add(this.cbShowBeta);
            this.Controls.Add(this.cbSelectAllServices);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.lbService);
            this.Controls.Add(this.btnDownloadMelrefenService);
            this.Controls.Add(this.btnCheckMelrefenServiceVersion);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmInfo";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Nedlasting av siste versjon";
            this.Load += new System.EventHandler(this.frmInfo_Load);
            this.Shown += new System.EventHandler(this.frmInfo_Shown);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ToolStripStatusLabel lblInfo;
        private System.Windows.Forms.ToolStripProgressBar pgrDownload;
        private System.Windows.Forms.Button btnCheckMelrefenServiceVersion;
        private System.Windows.Forms.Button btnDownloadMelrefenService;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel lblStatus;
        private System.Windows.Forms.ToolStripStatusLabel lblPercent;
        private System.Windows.Forms.CheckedListBox lbService;
        private System.Windows.Forms.CheckBox cbSelectAllServices;
        private System.Windows.Forms.CheckBox cbShowBeta;
    }
}

namespace Oppdatering
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblInstalled;
        private System.Windows.Forms.ComboBox cbReleases;
        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.TextBox txtDescription;
        private System.Windows.Forms.Panel pnlCheckList;
        private System.Windows.Forms.Button btnOppdater;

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
            this.lblInstalled = new System.Windows.Forms.Label();
            this.cbReleases = new System.Windows.Forms.ComboBox();
            this.lblHeader = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.pnlCheckList = new System.Windows.Forms.Panel();
            this.btnOppdater = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblInstalled
            // 
            this.lblInstalled.Location = new System.Drawing.Point(12, 15);
            this.lblInstalled.Name = "lblInstalled";
            this.lblInstalled.Size = new System.Drawing.Size(380, 18);
            this.lblInstalled.TabIndex = 0;
            // 
            // cbReleases
            // 
            this.cbReleases.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbReleases.Location = new System.Drawing.Point(400, 12);
            this.cbReleases.Name = "cbReleases";
            this.cbReleases.Size = new System.Drawing.Size(172, 21);
            this.cbReleases.TabIndex = 1;
            this.cbReleases.SelectedIndexChanged += new System.EventHandler(this.cbReleases_SelectedIndexChanged);
            // 
            // lblHeader
            // 
            this.lblHeader.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Bold);
            this.lblHeader.Location = new System.Drawing.Point(12, 45);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(560, 18);
            this.lblHeader.TabIndex = 2;
            // 
            // txtDescription
            // 
            this.txtDescription.Location = new System.Drawing.Point(12, 68);
            this.txtDescription.Multiline = true;
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.ReadOnly = true;
            this.txtDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDescription.Size = new System.Drawing.Size(560, 80);
            this.txtDescription.TabIndex = 3;
            // 
            // pnlCheckList
            // 
            this.pnlCheckList.AutoScroll = true;
            this.pnlCheckList.Location = new System.Drawing.Point(0, 155);
            this.pnlCheckList.Name = "pnlCheckList";
            this.pnlCheckList.Size = new System.Drawing.Size(584, 330);
            this.pnlCheckList.TabIndex = 4;
            // 
            // btnOppdater
            // 
            this.btnOppdater.Enabled = false;
            this.btnOppdater.Location = new System.Drawing.Point(472, 492);
            this.btnOppdater.Name = "btnOppdater";
            this.btnOppdater.Size = new System.Drawing.Size(100, 28);
            this.btnOppdater.TabIndex = 5;
            this.btnOppdater.Text = "Oppdater";
            this.btnOppdater.UseVisualStyleBackColor = true;
            this.btnOppdater.Click += new System.EventHandler(this.btnOppdater_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 532);
            this.Controls.Add(this.btnOppdater);
            this.Controls.Add(this.pnlCheckList);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.lblHeader);
            this.Controls.Add(this.cbReleases);
            this.Controls.Add(this.lblInstalled);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Oppdatering av Melrefen";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
        }
    }
}

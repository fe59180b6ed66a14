using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace SyroTec
{
	partial class frmNyMelrefenService : global::System.Windows.Forms.Form
	{
		public enum LoggLevel
		{
			Error,
			Debug,
			Info
		}

		private List<Models.InstallItem> _ServiceVersions;
		private global::System.Windows.Forms.Button btnInstallere;
		private global::System.Windows.Forms.GroupBox grpSettings;
		private global::System.Windows.Forms.ComboBox cmbLogglevel;
		private global::System.Windows.Forms.Label label4;
		private global::System.Windows.Forms.TextBox txtMsgPort;
		private global::System.Windows.Forms.Label label1;
		private global::System.Windows.Forms.TextBox txtServerPort;
		private global::System.Windows.Forms.TextBox txtServerName;
		private global::System.Windows.Forms.Button btnInstallFolder;
		private global::System.Windows.Forms.TextBox txtInstallFolder;
		private global::System.Windows.Forms.Label label3;
		private global::System.Windows.Forms.Label label2;
		private global::System.Windows.Forms.Label lblPath;
		private global::System.Windows.Forms.Button btnDbPath;
		private global::System.Windows.Forms.TextBox txtDbPath;
		private global::System.Windows.Forms.Label label5;
		private global::System.Windows.Forms.GroupBox groupBox1;
		private global::System.Windows.Forms.Label lblInstallStatus;
		private global::System.Windows.Forms.Label label7;
		private global::System.Windows.Forms.ComboBox cbServiceVersion;
		private global::System.Windows.Forms.Button btnDownload;
		private global::System.Windows.Forms.Button btnDocPath;
		private global::System.Windows.Forms.TextBox txtDocPath;
		private global::System.Windows.Forms.Label label6;
		private global::System.Windows.Forms.Label label8;
		private global::System.Windows.Forms.TextBox txtInstallPath;
		private global::System.Windows.Forms.Label label9;
		private global::System.Windows.Forms.TextBox txtNumSessions;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmNyMelrefenService));
			this.btnInstallere = new global::System.Windows.Forms.Button();
			this.grpSettings = new global::System.Windows.Forms.GroupBox();
			this.txtInstallPath = new global::System.Windows.Forms.TextBox();
			this.label9 = new global::System.Windows.Forms.Label();
			this.txtNumSessions = new global::System.Windows.Forms.TextBox();
			this.label8 = new global::System.Windows.Forms.Label();
			this.btnDocPath = new global::System.Windows.Forms.Button();
			this.txtDocPath = new global::System.Windows.Forms.TextBox();
			this.label6 = new global::System.Windows.Forms.Label();
			this.btnDownload = new global::System.Windows.Forms.Button();
			this.label7 = new global::System.Windows.Forms.Label();
			this.cbServiceVersion = new global::System.Windows.Forms.ComboBox();
			this.cmbLogglevel = new global::System.Windows.Forms.ComboBox();
			this.label4 = new global::System.Windows.Forms.Label();
			this.btnDbPath = new global::System.Windows.Forms.Button();
			this.txtDbPath = new global::System.Windows.Forms.TextBox();
			this.label5 = new global::System.Windows.Forms.Label();
			this.txtMsgPort = new global::System.Windows.Forms.TextBox();
			this.label1 = new global::System.Windows.Forms.Label();
			this.txtServerPort = new global::System.Windows.Forms.TextBox();
			this.txtServerName = new global::System.Windows.Forms.TextBox();
			this.btnInstallFolder = new global::System.Windows.Forms.Button();
			this.txtInstallFolder = new global::System.Windows.Forms.TextBox();
			this.label3 = new global::System.Windows.Forms.Label();
			this.label2 = new global::System.Windows.Forms.Label();
			this.lblPath = new global::System.Windows.Forms.Label();
			this.groupBox1 = new global::System.Windows.Forms.GroupBox();
			this.lblInstallStatus = new global::System.Windows.Forms.Label();
			this.grpSettings.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			//
			//btnInstallere
			//
			this.btnInstallere.Location = new System.Drawing.Point(235, 21);
			this.btnInstallere.Name = "btnInstallere";
			this.btnInstallere.Size = new System.Drawing.Size(92, 32);
			this.btnInstallere.TabIndex = 0;
			this.btnInstallere.Text = "Installere";
			this.btnInstallere.UseVisualStyleBackColor = true;
			this.btnInstallere.Click += new System.EventHandler(this.btnInstallere_Click);
			//
			//grpSettings
			//
			this.grpSettings.Controls.Add(this.txtInstallPath);
			this.grpSettings.Controls.Add(this.label9);
			this.grpSettings.Controls.Add(this.txtNumSessions);
			this.grpSettings.Controls.Add(this.label8);
			this.grpSettings.Controls.Add(this.btnDocPath);
			this.grpSettings.Controls.Add(this.txtDocPath);
			this.grpSettings.Controls.Add(this.label6);
			this.grpSettings.Controls.Add(this.btnDownload);
			this.grpSettings.Controls.Add(this.label7);
			this.grpSettings.Controls.Add(this.cbServiceVersion);
			this.grpSettings.Controls.Add(this.cmbLogglevel);
			this.grpSettings.Controls.Add(this.label4);
			this.grpSettings.Controls.Add(this.btnDbPath);
			this.grpSettings.Controls.Add(this.txtDbPath);
			this.grpSettings.Controls.Add(this.label5);
			this.grpSettings.Controls.Add(this.txtMsgPort);
			this.grpSettings.Controls.Add(this.label1);
			this.grpSettings.Controls.Add(this.txtServerPort);
			this.grpSettings.Controls.Add(this.txtServerName);
			this.grpSettings.Controls.Add(this.btnInstallFolder);
			this.grpSettings.Controls.Add(this.txtInstallFolder);
			this.grpSettings.Controls.Add(this.label3);
			this.grpSettings.Controls.Add(this.label2);
			this.grpSettings.Controls.Add(this.lblPath);
			this.grpSettings.Location = new System.Drawing.Point(12, 12);
			this.grpSettings.Name = "grpSettings";
			this.grpSettings.Size = new System.Drawing.Size(346, 358);
			this.grpSettings.TabIndex = 1;
			this.grpSettings.TabStop = false;
			this.grpSettings.Text = "Melrefen Service Innstillinger";
			//
			//txtInstallPath
			//
			this.txtInstallPath.Enabled = false;
			this.txtInstallPath.Location = new System.Drawing.Point(20, 200);
			this.txtInstallPath.Name = "txtInstallPath";
			this.txtInstallPath.Size = new System.Drawing.Size(280, 20);
			this.txtInstallPath.TabIndex = 22;
			//
			//label9
			//
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(20, 183);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(103, 13);
			this.label9.TabIndex = 21;
			this.label9.Text = "Velg installasjons sti:";
			//
			//txtNumSessions
			//
			this.txtNumSessions.Location = new System.Drawing.Point(257, 321);
			this.txtNumSessions.Name = "txtNumSessions";
			this.txtNumSessions.Size = new System.Drawing.Size(43, 20);
			this.txtNumSessions.TabIndex = 20;
			//
			//label8
			//
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(166, 324);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(83, 13);
			this.label8.TabIndex = 19;
			this.label8.Text = "Antall sessioner:";
			//
			//btnDocPath
			//
			this.btnDocPath.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnDocPath.Location = new System.Drawing.Point(304, 154);
			this.btnDocPath.Name = "btnDocPath";
			this.btnDocPath.Size = new System.Drawing.Size(23, 23);
			this.btnDocPath.TabIndex = 17;
			this.btnDocPath.Text = "..";
			this.btnDocPath.UseVisualStyleBackColor = true;
			this.btnDocPath.Click += new System.EventHandler(this.btnDocPath_Click);
			//
			//txtDocPath
			//
			this.txtDocPath.Location = new System.Drawing.Point(20, 156);
			this.txtDocPath.Name = "txtDocPath";
			this.txtDocPath.Size = new System.Drawing.Size(280, 20);
			this.txtDocPath.TabIndex = 16;
			//
			//label6
			//
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(17, 140);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(272, 13);
			this.label6.TabIndex = 18;
			this.label6.Text = "Velg rotkatalog for dokumenter (normalt Cordelmappen) :";
			//
			//btnDownload
			//
			this.btnDownload.Image = global::SyroTec.Properties.Resources.DownloadFolder16;
			this.btnDownload.Location = new System.Drawing.Point(304, 35);
			this.btnDownload.Name = "btnDownload";
			this.btnDownload.Size = new System.Drawing.Size(23, 23);
			this.btnDownload.TabIndex = 15;
			this.btnDownload.UseVisualStyleBackColor = true;
			this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
			//
			//label7
			//
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(15, 20);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(120, 13);
			this.label7.TabIndex = 14;
			this.label7.Text = "Velg versjon av service:";
			//
			//cbServiceVersion
			//
			this.cbServiceVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbServiceVersion.FormattingEnabled = true;
			this.cbServiceVersion.Location = new System.Drawing.Point(18, 36);
			this.cbServiceVersion.Name = "cbServiceVersion";
			this.cbServiceVersion.Size = new System.Drawing.Size(281, 21);
			this.cbServiceVersion.TabIndex = 12;
			this.cbServiceVersion.SelectedIndexChanged += new System.EventHandler(this.cbServiceVersion_SelectedIndexChanged);
			//
			//cmbLogglevel
			//
			this.cmbLogglevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbLogglevel.FormattingEnabled = true;
			this.cmbLogglevel.Items.AddRange(new object[] {
				"Error",
				"Debug",
				"Info"
			});
			this.cmbLogglevel.Location = new System.Drawing.Point(18, 293);
			this.cmbLogglevel.Name = "cmbLogglevel";
			this.cmbLogglevel.Size = new System.Drawing.Size(104, 21);
			this.cmbLogglevel.TabIndex = 5;
			//
			//label4
			//
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(16, 272);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(62, 13);
			this.label4.TabIndex = 9;
			this.label4.Text = "Logg level :";
			//
			//btnDbPath
			//
			this.btnDbPath.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnDbPath.Location = new System.Drawing.Point(304, 114);
			this.btnDbPath.Name = "btnDbPath";
			this.btnDbPath.Size = new System.Drawing.Size(23, 23);
			this.btnDbPath.TabIndex = 3;
			this.btnDbPath.Text = "..";
			this.btnDbPath.UseVisualStyleBackColor = true;
			this.btnDbPath.Click += new System.EventHandler(this.btnDbPath_Click);
			//
			//txtDbPath
			//
			this.txtDbPath.Location = new System.Drawing.Point(19, 116);
			this.txtDbPath.Name = "txtDbPath";
			this.txtDbPath.Size = new System.Drawing.Size(280, 20);
			this.txtDbPath.TabIndex = 2;
			this.txtDbPath.TextChanged += new System.EventHandler(this.txtDbPath_TextChanged);
			//
			//label5
			//
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(16, 100);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(94, 13);
			this.label5.TabIndex = 11;
			this.label5.Text = "Velg database sti :";
			//
			//txtMsgPort
			//
			this.txtMsgPort.Location = new System.Drawing.Point(257, 294);
			this.txtMsgPort.Name = "txtMsgPort";
			this.txtMsgPort.Size = new System.Drawing.Size(43, 20);
			this.txtMsgPort.TabIndex = 7;
			this.txtMsgPort.Text = "1640";
			//
			//label1
			//
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(135, 297);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(116, 13);
			this.label1.TabIndex = 7;
			this.label1.Text = "Kommunikasjons  port :";
			//
			//txtServerPort
			//
			this.txtServerPort.Location = new System.Drawing.Point(257, 269);
			this.txtServerPort.Name = "txtServerPort";
			this.txtServerPort.Size = new System.Drawing.Size(43, 20);
			this.txtServerPort.TabIndex = 6;
			this.txtServerPort.Text = "21553";
			//
			//txtServerName
			//
			this.txtServerName.Location = new System.Drawing.Point(99, 240);
			this.txtServerName.Name = "txtServerName";
			this.txtServerName.Size = new System.Drawing.Size(201, 20);
			this.txtServerName.TabIndex = 4;
			//
			//btnInstallFolder
			//
			this.btnInstallFolder.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnInstallFolder.Location = new System.Drawing.Point(304, 74);
			this.btnInstallFolder.Name = "btnInstallFolder";
			this.btnInstallFolder.Size = new System.Drawing.Size(23, 23);
			this.btnInstallFolder.TabIndex = 1;
			this.btnInstallFolder.Text = "..";
			this.btnInstallFolder.UseVisualStyleBackColor = true;
			this.btnInstallFolder.Click += new System.EventHandler(this.btnInstallFolder_Click);
			//
			//txtInstallFolder
			//
			this.txtInstallFolder.Location = new System.Drawing.Point(18, 76);
			this.txtInstallFolder.Name = "txtInstallFolder";
			this.txtInstallFolder.Size = new System.Drawing.Size(280, 20);
			this.txtInstallFolder.TabIndex = 0;
			this.txtInstallFolder.TextChanged += new System.EventHandler(this.txtInstallFolder_TextChanged);
			//
			//label3
			//
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(186, 272);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(65, 13);
			this.label3.TabIndex = 2;
			this.label3.Text = "Server port :";
			//
			//label2
			//
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(15, 243);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(76, 13);
			this.label2.TabIndex = 1;
			this.label2.Text = "Service navn :";
			//
			//lblPath
			//
			this.lblPath.AutoSize = true;
			this.lblPath.Location = new System.Drawing.Point(16, 60);
			this.lblPath.Name = "lblPath";
			this.lblPath.Size = new System.Drawing.Size(162, 13);
			this.lblPath.TabIndex = 0;
			this.lblPath.Text = "Velg service plassering (mappe) :";
			//
			//groupBox1
			//
			this.groupBox1.Controls.Add(this.lblInstallStatus);
			this.groupBox1.Controls.Add(this.btnInstallere);
			this.groupBox1.Location = new System.Drawing.Point(11, 367);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(347, 67);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			//
			//lblInstallStatus
			//
			this.lblInstallStatus.Location = new System.Drawing.Point(16, 21);
			this.lblInstallStatus.Name = "lblInstallStatus";
			this.lblInstallStatus.Size = new System.Drawing.Size(197, 32);
			this.lblInstallStatus.TabIndex = 10;
			this.lblInstallStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			//frmNyMelrefenService
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(370, 446);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.grpSettings);
			this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmNyMelrefenService";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Ny Melrefen Server";
			this.Load += new System.EventHandler(this.frmNyMelrefenService_Load);
			this.grpSettings.ResumeLayout(false);
			this.grpSettings.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}

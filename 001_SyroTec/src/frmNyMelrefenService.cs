/*
 * Collects settings for a new Melrefen Windows service, installs it and stores its parameters in
 * the registry. The constructor pre-fills ports, a numbered service name, an install folder and,
 * when launched beside SKW.EXE, the data and document folders. The selection and text handlers
 * keep the session-count and install-path fields in step with whether the chosen setup is service
 * version 2. The install click validates the fields and checks for the zip, then copies files,
 * runs Installutil, appends the service name to ImagePath and writes the parameters.
 * _ServiceVersions is indexed by the combo box's SelectedIndex, which relies on fillVersionList
 * adding items in list order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Threading;
using System.Diagnostics;

namespace SyroTec
{
	public partial class frmNyMelrefenService : Form
	{
		public frmNyMelrefenService()
		{
			InitializeComponent();
		}


		/// <summary>
		/// Takes the ports already in use and the setups found locally, so the new service starts
		/// with those port values and the same version list as the caller.
		/// </summary>
		public frmNyMelrefenService(int TfPort, int MsgPort, List<SyroTec.Models.InstallItem> ServiceVersions)
		{
			InitializeComponent();
			txtMsgPort.Text = MsgPort.ToString();
			txtServerPort.Text = TfPort.ToString();
			_ServiceVersions = ServiceVersions;

			// Selects the last version, which raises SelectedIndexChanged before the remaining
			// fields are filled.
			fillVersionList(_ServiceVersions);

			// The number is the installed-server count plus one. With two servers installed, this
			// gives MelrefenServer3.
			txtServerName.Text = "MelrefenServer" + (tools.ListInstalledServers().Count + 1).ToString();
			// Uses the same installed-server count as the name, so name and folder numbers match,
			// for example MelrefenServer3.
			txtInstallFolder.Text = "C:\\MelrefenServers\\MelrefenServer" + (tools.ListInstalledServers().Count + 1).ToString();

			// Only when SKW.EXE sits in the working directory: the database defaults to its Data
			// subfolder and documents to the directory itself.
			if (File.Exists(Path.Combine(Directory.GetCurrentDirectory(), "SKW.EXE"))) {
				txtDbPath.Text = Path.Combine(Directory.GetCurrentDirectory(), "Data");
				txtDocPath.Text = Directory.GetCurrentDirectory();
			}

			// Runs once more now that the install folder is set, so a version 2 selection gets its
			// session default.
			checkSelectedVersionForV_2();
		}

		private void frmNyMelrefenService_Load(object sender, EventArgs e)
		{
			// Index 0 is "Error"; the index itself is what WriteRegistrySettings stores as
			// Logglevel.
			cmbLogglevel.SelectedIndex = 0;
		}

		private void btnInstallere_Click(object sender, EventArgs e)
		{
			// An empty version list leaves SelectedIndex at -1, and the lookup below would throw
			// without this return.
			if (cbServiceVersion.SelectedIndex < 0) {
				lblInstallStatus.Text = "Ingen serviceversjon er valgt";
				return;
			}
			Models.InstallItem item = _ServiceVersions[cbServiceVersion.SelectedIndex];
			if (CheckParameters()) {
				// The zip is looked for in the selected setup's LocalPath; when it is missing, the
				// download dialog is offered and nothing is installed.
				if (!File.Exists(string.Format("{0}\\{1}", item.LocalPath, "MelrefenService.zip"))) {
					MessageBox.Show(this, "Finner ikke MelrefenService.zip", "Finner ikke fil", MessageBoxButtons.OK, MessageBoxIcon.Information);
					using (var form = new frmInfo()) {
						form.ShowDialog();
					}
					return;
				}
				this.Cursor = Cursors.WaitCursor;
				// A service name that already exists skips every install step and only sets the
				// status at the outer else.
				if (!tools.ServiceExists(txtServerName.Text)) {
					if (tools.CopyServiceToFolder(txtInstallFolder.Text, Path.Combine(item.LocalPath, item.FileName))) {
						// Installutil exit code 0 means success; -1 comes from InstallService when
						// the process could not be started.
						if (InstallService(txtServerName.Text, txtInstallFolder.Text) == 0) {
							// Has to run after InstallService, which creates the services key
							// whose ImagePath gets patched here.
							SetServiceParameter(txtServerName.Text);
							lblInstallStatus.Text = "Servicen er installert.";
							// The service stays installed even if these writes fail; only the
							// status text reports the failure.
							if (!WriteRegistrySettings(txtServerName.Text)) {
								lblInstallStatus.Text = "Feil ved skriving av registerverdier";
								this.Cursor = Cursors.Default;
								return;
							}
							Thread.Sleep(1000);
							this.Cursor = Cursors.Default;
							Close();
						} else {
							lblInstallStatus.Text = "Servicen ble ikke installert";
							this.Cursor = Cursors.Default;
						}
					} else {
						lblInstallStatus.Text = "Feil ved kopiering av filer";
						this.Cursor = Cursors.Default;
					}
				} else {
					lblInstallStatus.Text = "Feil ved skriving av registerverdier";
					this.Cursor = Cursors.Default;
				}
			} else {
				// CheckParameters has already blanked invalid paths, so the fields the user sees
				// empty are the ones to fill.
				MessageBox.Show("Du må fylle inn alle feltene før du kan gå videre, ugyldige felt blir fjernet", "Feil med parametere", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				removeBadPaths();
			}

		}

		private void btnInstallFolder_Click(object sender, EventArgs e)
		{
			using (var fbInstallFolder = new FolderBrowserDialog()) {
				fbInstallFolder.Description = "Velg Installasjons mappen for Melrefen servicen";
				fbInstallFolder.SelectedPath = txtInstallFolder.Text;
				if (fbInstallFolder.ShowDialog() == DialogResult.OK) {
					txtInstallFolder.Text = fbInstallFolder.SelectedPath;
				}
			}
		}

		private void btnDbPath_Click(object sender, EventArgs e)
		{
			using (var fbDbPath = new FolderBrowserDialog()) {
				fbDbPath.Description = "Velg plassering av databasen";
				fbDbPath.SelectedPath = txtDbPath.Text;
				if (fbDbPath.ShowDialog() == DialogResult.OK) {
					txtDbPath.Text = fbDbPath.SelectedPath;
				}
			}
		}

		private void btnDocPath_Click(object sender, EventArgs e)
		{
			using (var fbDocPath = new FolderBrowserDialog()) {
				fbDocPath.Description = "Velg plassering for dokumenter osv. Dette er normalt Cordelmappen.";
				fbDocPath.SelectedPath = txtDocPath.Text;
				if (fbDocPath.ShowDialog() == DialogResult.OK) {
					txtDocPath.Text = fbDocPath.SelectedPath;
				}
			}
		}


		private void btnDownload_Click(object sender, EventArgs e)
		{
			using (var info = new frmInfo()) {
				info.ShowDialog();
			}
			// Re-reads the setups from the startup folder, because the dialog may have downloaded
			// new ones.
			_ServiceVersions = tools.GetAllLocalServiceSetups(Application.StartupPath);
			fillVersionList(_ServiceVersions);
		}

		private void cbServiceVersion_SelectedIndexChanged(object sender, EventArgs e)
		{
			checkSelectedVersionForV_2();
			// Reuses the folder handler, so a version 2 selection copies the install folder into
			// txtInstallPath at once.
			txtInstallFolder_TextChanged(sender, e);
		}

		private void txtInstallFolder_TextChanged(object sender, EventArgs e)
		{
			if (checkSelectedVersionForV_2()) {
				txtInstallPath.Text = txtInstallFolder.Text;
			}
		}

		private void txtDbPath_TextChanged(object sender, EventArgs e)
		{
			string lastFolder = txtDbPath.Text;
			// Example: "C:\Cordel\Data" splits into a last segment "Data", matched
			// case-insensitively, so the document path becomes "C:\Cordel". A trailing separator
			// leaves an empty last segment, and nothing changes.
			if (validatePath(lastFolder)) {
				string[] folders = lastFolder.Split(Path.DirectorySeparatorChar);
				lastFolder = folders[folders.Length - 1];
				if (lastFolder.ToUpper().Equals("DATA")) {
					txtDocPath.Text = Directory.GetParent(txtDbPath.Text).ToString();
				}
			}
		}

		private void fillVersionList(List<SyroTec.Models.InstallItem> versionList)
		{
			cbServiceVersion.Items.Clear();
			foreach (var item in versionList) {
				cbServiceVersion.Items.Add(item.VisibleName);
			}
			// Picks the last entry; an empty list gives -1, which leaves nothing selected.
			cbServiceVersion.SelectedIndex = cbServiceVersion.Items.Count - 1;
		}

		private bool checkSelectedVersionForV_2()
		{
			// Reads a fresh setup list and indexes it with the combo's index, so it relies on that
			// list's order matching the items shown.
			var vl = tools.GetAllLocalServiceSetups(Application.StartupPath);
			if (vl.Count > 0) {
				var item = vl[cbServiceVersion.SelectedIndex];
				if (item.ServiceVersion == 2) {
					txtNumSessions.Enabled = true;
					// Version 2 setups default to two sessions.
					txtNumSessions.Text = "2";
					return true;
				}
			}
			// Other versions clear and disable the session and install-path fields, so
			// CheckParameters does not require them.
			txtNumSessions.Text = "";
			txtInstallPath.Text = "";
			txtNumSessions.Enabled = false;
			return false;
		}

		#region "Hjelpe metoder"

		private bool CheckParameters()
		{
			// Invalid paths are blanked first, so they then fail the empty-field test below.
			removeBadPaths();
			bool ok = true;
			if (checkSelectedVersionForV_2()) {
				// Version 2 also requires the install path and session count. Only emptiness is
				// tested: ports and sessions are not parsed as numbers.
				if (txtDbPath.Text == "" | txtInstallFolder.Text == "" | txtMsgPort.Text == "" | txtServerPort.Text == "" | txtServerName.Text == "" | txtDocPath.Text == "" | txtInstallPath.Text == "" | txtNumSessions.Text == "")
					ok = false;
			} else {
				if (txtDbPath.Text == "" | txtInstallFolder.Text == "" | txtMsgPort.Text == "" | txtServerPort.Text == "" | txtServerName.Text == "" | txtDocPath.Text == "")
					ok = false;
			}
			return ok;
		}

		private void removeBadPaths()
		{
			var paths = new List<TextBox>();
			paths.Add(txtDbPath);
			paths.Add(txtDocPath);
			paths.Add(txtInstallFolder);
			paths.Add(txtInstallPath);
			foreach (var item in paths) {
				if (!validatePath(item.Text)) {
					item.Text = "";
				}
			}

		}

		/// <summary>
		/// Rejects UNC paths and relative paths: "C:\x" passes, while "\\server\share" and "data"
		/// fail.
		/// </summary>
		private bool validatePath(string localpath)
		{
			if (localpath.StartsWith("\\\\") | !Path.IsPathRooted(localpath))
				return false;
			return true;
		}

		private bool WriteRegistrySettings(string serviceName)
		{
			try {
				using (RegistryKey MelrefenParameters = tools.CreateParametersKey(serviceName)) {
					MelrefenParameters.SetValue("DatabasePath", txtDbPath.Text, RegistryValueKind.String);
					MelrefenParameters.SetValue("DocumentRootPath", txtDocPath.Text, RegistryValueKind.String);
					MelrefenParameters.SetValue("TFServerPort", txtServerPort.Text, RegistryValueKind.String);
					MelrefenParameters.SetValue("MessageServerPort", txtMsgPort.Text, RegistryValueKind.String);
					// Stores the index: Error=0, Debug=1, Info=2, the same order as LoggLevel.
					MelrefenParameters.SetValue("Logglevel", cmbLogglevel.SelectedIndex.ToString(), RegistryValueKind.String);
					MelrefenParameters.SetValue("DbVersion", "0", RegistryValueKind.String);

					var item = _ServiceVersions[cbServiceVersion.SelectedIndex];
					// Only version 2 gets Installdir and Numsessions; every install gets an
					// Installversion marker.
					if (item.ServiceVersion == 2) {
						MelrefenParameters.SetValue("Installversion", "V.2", RegistryValueKind.String);
						MelrefenParameters.SetValue("Installdir", txtInstallPath.Text, RegistryValueKind.String);
						MelrefenParameters.SetValue("Numsessions", txtNumSessions.Text, RegistryValueKind.String);
					} else {
						MelrefenParameters.SetValue("Installversion", "V.1", RegistryValueKind.String);
					}
					return true;
				}
			} catch (Exception ex) {
				MessageBox.Show(ex.Message);
				return false;
			}

		}

		private void SetServiceParameter(string serviceName)
		{
			// CreateSubKey opens the key if it exists, so the ImagePath written by the installer
			// is read back here.
			using (RegistryKey ServiceParam = Registry.LocalMachine.CreateSubKey(string.Format("{0}\\{1}", @"SYSTEM\CurrentControlSet\services", serviceName))) {
				string imagePath = ServiceParam.GetValue("ImagePath", "").ToString();
				// Appends the service name to ImagePath as a command-line argument, e.g.
				// "C:\MelrefenServers\MelrefenServer3\MelrefenService.exe MelrefenServer3". This must
				// run after InstallService has created the service key.
				ServiceParam.SetValue("ImagePath", string.Format("{0} {1}", imagePath, serviceName));
			}
		}

		private int InstallService(string ServiceName, string ServicePath)
		{
			try {
				using (Process InstallProg = new Process()) {
					// Builds arguments such as /name="MelrefenServer3" /LogToConsole=false
					// "C:\MelrefenServers\MelrefenServer3\MelrefenService.exe", with quotes
					// stripped from both inputs.
					InstallProg.StartInfo.FileName = tools._RuntimePath + "Installutil";
					InstallProg.StartInfo.Arguments = string.Format("/name=\"{0}\" /LogToConsole=false \"{1}\\MelrefenService.exe\"", ServiceName.Replace("\"", ""), ServicePath.Replace("\"", ""));
					InstallProg.StartInfo.CreateNoWindow = true;
					InstallProg.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
					InstallProg.Start();
					// Blocks the UI thread until Installutil finishes, so the exit code is final.
					InstallProg.WaitForExit();
					return InstallProg.ExitCode;
				}
			} catch (Exception e) {
				MessageBox.Show(e.Message);
				return -1;
			}
		}

		#endregion //Hjelpe metoder



	}
}

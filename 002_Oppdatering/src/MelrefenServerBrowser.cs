/*
 * Dialog for choosing how a MelrefenServer is set up: as a new local install, as an existing
 * install listed in the registry, or as a remote host given by name and ports. The constructor
 * loads the registered servers through GetServers and lists them. It raises the passed-in item's
 * ports above every listed port, then copies the item's values into the controls. After that, each
 * control's change handler writes its value straight back into the same item. The OK handler runs
 * the confirmation prompts and sets the item's Type for the chosen mode. It then closes the form,
 * or resets DialogResult to None to keep it open, and the caller reads the item afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;

namespace Oppdatering
{
  public class MelrefenServerBrowser : Form
  {
    private IContainer components = null;
    private ListView serverListView;
    private ColumnHeader Servername;
    private ColumnHeader TFSport;
    private ColumnHeader MelrefenPort;
    private ColumnHeader DBPath;
    private Button okButton;
    private RadioButton newRadioButton;
    private RadioButton existingRadioButton;
    private RadioButton hostRadioButton;
    private TextBox serverTextBox;
    private ColumnHeader Status;
    private GroupBox newGroupBox;
    private TextBox newNameTextBox;
    private Label label7;
    private Label label6;
    private Label label5;
    private Label label4;
    private Label label3;
    private Label label2;
    private TextBox newDBPathTextBox;
    private TextBox newServerPathTextBox;
    private ComboBox newLoglevelComboBox;
    private NumericUpDown newMSGPortNumericUpDown;
    private NumericUpDown newTFSPortNumericUpDown;
    private GroupBox hostGroupBox;
    private Button newDBPathButton;
    private Button newServerPathButton;
    private Label label1;
    private NumericUpDown msgNumericUpDown;
    private NumericUpDown tfsNumericUpDown;
    private Label label8;
    private Label label9;
    /// <summary>
    /// One folder dialog is shared by the three browse buttons, which each seed it with their own
    /// text box's path.
    /// </summary>
    private FolderBrowserDialog folderBrowserDialog1;
    /// <summary>
    /// Item passed in by the caller. The form edits this same instance in place, so the caller sees
    /// every choice through it.
    /// </summary>
    private MelrefenServerBrowserItem SelectedServer;
    private Button newDocPathButton;
    private TextBox newDocPathTextBox;
    private Label label10;
    private NumericUpDown newNumSessionsNumericUpDown;
    private Label label11;
    private ColumnHeader Version;

    /// <summary>
    /// Registered servers, loaded once in the constructor. The OK handler reuses this list for its
    /// unique-name check.
    /// </summary>
    List<MelrefenServerBrowserItem> servers = new List<MelrefenServerBrowserItem>();

    public MelrefenServerBrowser(MelrefenServerBrowserItem serveritem)
    {
      InitializeComponent();
      // SelectedServer must be assigned before any control value is set below, because each
      // assignment fires a change handler that writes into it.
      SelectedServer = serveritem;
      serverListView.Items.Clear();
      // The list starts disabled (the "new" mode is checked by default), so its text is greyed
      // until the existing-server mode is chosen.
      serverListView.ForeColor = SystemColors.GrayText;
      GetServers(servers);
      foreach (MelrefenServerBrowserItem server in servers)
      {
        ListViewItem listitem = new ListViewItem(server.Name);
        listitem.SubItems.Add(server.VersionString);
	      listitem.SubItems.Add(server.TFSPort.ToString());
	      listitem.SubItems.Add(server.MSGPort.ToString());
	      listitem.SubItems.Add(server.DBPath);
	      listitem.SubItems.Add(server.ServiceStatus);
	      listitem.Tag = server;
	      serverListView.Items.Add(listitem);
        // Each port is bumped to one past any listed port that is not below it, so the result ends
        // above every listed port. Example: start 8000 with listed 8000 then 8005 gives 8001, then
        // 8006.
        if (server.TFSPort >= SelectedServer.TFSPort) SelectedServer.TFSPort = server.TFSPort + 1;
	      if (server.MSGPort >= SelectedServer.MSGPort) SelectedServer.MSGPort = server.MSGPort + 1;
      }
      newNameTextBox.Text = SelectedServer.Name;
      newServerPathTextBox.Text = SelectedServer.ServicePath;
      newDBPathTextBox.Text = SelectedServer.DBPath;
      newDocPathTextBox.Text = SelectedServer.DocumentRoot;
      newTFSPortNumericUpDown.Value = SelectedServer.TFSPort;
      newMSGPortNumericUpDown.Value = SelectedServer.MSGPort;
      // The combo holds Error, Debug and Info at indexes 0 to 2, so Loglevel must lie in that
      // range or -1.
      newLoglevelComboBox.SelectedIndex = SelectedServer.Loglevel;
      newNumSessionsNumericUpDown.Value = SelectedServer.NumSessions;
      // Session count is only editable for service version 2 or higher.
      if (SelectedServer.ServiceVersion <= 1)
      {
        newNumSessionsNumericUpDown.Enabled = false;
      }
      else
      {
        newNumSessionsNumericUpDown.Enabled = true;
      }
      serverTextBox.Text = SelectedServer.Hostname;
      tfsNumericUpDown.Value = SelectedServer.TFSPort;
      msgNumericUpDown.Value = SelectedServer.MSGPort;
    }

    /// <summary>
    /// Fills the list with one item per subkey under Software\Melrefen\Servers, in registry order.
    /// It does nothing if the key is absent.
    /// </summary>
    public static void GetServers(List<MelrefenServerBrowserItem> servers)
    {
      // Reads from HKEY_CURRENT_CONFIG. The using block disposes the parent key, and each subkey
      // is disposed in the finally below.
      using (RegistryKey regkey = Registry.CurrentConfig.OpenSubKey("Software\\Melrefen\\Servers"))
      {
        if (regkey == null)
          return;
        string[] subKeyNames = regkey.GetSubKeyNames();
        foreach (string name in subKeyNames)
        {
          RegistryKey registryKey = Registry.CurrentConfig.OpenSubKey(string.Format("Software\\Melrefen\\Servers\\{0}", name));
          try
          {
            MelrefenServerBrowserItem melrefenServerBrowserItem = new MelrefenServerBrowserItem();
            // A missing Installversion defaults to "V.1". Lower-casing makes "V.2" and "v.2" match
            // alike, and any unknown value falls back to version 1.
            string installversion = registryKey.GetValue("Installversion", "V.1").ToString().ToLower();
            if (installversion == "v.2")
            {
              melrefenServerBrowserItem.ServiceVersion = 2;
            }
            else if (installversion == "v.3")
            {
              melrefenServerBrowserItem.ServiceVersion = 3;
            }
            else
            {
              melrefenServerBrowserItem.ServiceVersion = 1;
            }
            melrefenServerBrowserItem.Name = name;
            melrefenServerBrowserItem.DBPath = registryKey.GetValue("DatabasePath").ToString();
            // Missing document root and numeric values default to an empty string and 0. The
            // numeric values are parsed from their string form, so both integer and string
            // registry values are accepted.
            melrefenServerBrowserItem.DocumentRoot = registryKey.GetValue("DocumentRootPath", "").ToString();
            melrefenServerBrowserItem.TFSPort = int.Parse(registryKey.GetValue("TFServerPort", 0).ToString());
            melrefenServerBrowserItem.MSGPort = int.Parse(registryKey.GetValue("MessageServerPort", 0).ToString());
            melrefenServerBrowserItem.Loglevel = int.Parse(registryKey.GetValue("Logglevel", 0).ToString());
            melrefenServerBrowserItem.NumSessions = int.Parse(registryKey.GetValue("Numsessions", 0).ToString());
            // Status text is Norwegian, chosen by whether Tools.ServiceRunning reports a service
            // of the same name as running.
            melrefenServerBrowserItem.ServiceStatus = Tools.ServiceRunning(name) ? "Kjører" : "Stoppet";
            servers.Add(melrefenServerBrowserItem);
          }
          finally
          {
            if (registryKey != null)
              registryKey.Dispose();
          }
        }
      }
    }

    /// <summary>
    /// CheckedChanged fires both when this button gains the check and when it loses it, so its
    /// group and the OK button follow its state either way.
    /// </summary>
    private void newRadioButton_CheckedChanged(object sender, EventArgs e)
    {
      newGroupBox.Enabled = (sender as RadioButton).Checked;
      okButton.Enabled = newGroupBox.Enabled;
    }

    private void existingRadioButton_CheckedChanged(object sender, EventArgs e)
    {
      serverListView.Enabled = (sender as RadioButton).Checked;
      if (serverListView.Enabled)
      {
        serverListView.ForeColor = SystemColors.WindowText;
        serverListView.Select();
      }
      else
        serverListView.ForeColor = SystemColors.GrayText;
      // In existing mode, OK is allowed only once a row is picked. The list has MultiSelect off,
      // so at most one row can be selected.
      if (serverListView.SelectedItems.Count == 0)
      {
        okButton.Enabled = false;
      }
      else
      {
        okButton.Enabled = true;
      }
    }

    private void hostRadioButton_CheckedChanged(object sender, EventArgs e)
    {
      hostGroupBox.Enabled = (sender as RadioButton).Checked;
      okButton.Enabled = hostGroupBox.Enabled;
    }

    private void serverListView_SelectedIndexChanged(object sender, EventArgs e)
    {
      if ((sender as ListView).SelectedItems.Count == 0)
      {
        okButton.Enabled = false;
      }
      else
      {
        okButton.Enabled = true;
      }
    }

    /// <summary>
    /// okButton has DialogResult OK, so a click closes the dialog with OK. Each early exit below
    /// sets DialogResult to None so the form stays open.
    /// </summary>
    private void okButton_Click(object sender, EventArgs e)
    {
      // Free space at SelectedServer.DBPath, as it stands at click time, is compared with the size
      // of the Data folder under the current directory. This check runs in every mode.
      long dbsize = Tools.GetFreeDiskSpace(new Uri(SelectedServer.DBPath));
      DirectoryInfo sourceDBinfo = new DirectoryInfo(Path.Combine(Directory.GetCurrentDirectory() + "\\Data"));
      if (dbsize < Tools.CalculateDiskSpace(sourceDBinfo))
      {
        string dbspacemsg = "Det er ikke nok ledig plass på " + SelectedServer.DBPath + ". Vil du fremdeles installere den nye databasen i denne mappen?";
        if (MessageBox.Show(dbspacemsg, "Ikke nok ledig plass", MessageBoxButtons.OKCancel) == DialogResult.Cancel)
        {
          this.DialogResult = DialogResult.None;
          return;
        }
      }

      if (newRadioButton.Checked) //Ny installasjon
      {
        if (Directory.Exists(SelectedServer.ServicePath))
        {
          string str = SelectedServer.ServicePath + " eksisterer allerede. Vil du fremdeles installere en ny server i denne mappen?";
          if (MessageBox.Show(str, caption: "Mappe finnes fra før", buttons: MessageBoxButtons.OKCancel) == DialogResult.Cancel)
          {
            this.DialogResult = DialogResult.None;
            return;
          }
        }
        // The comparison ignores case and trailing backslashes: "C:\Melrefen\" against a current
        // directory of "C:\Melrefen" matches, so no prompt appears.
        if (newDocPathTextBox.Text.ToLower().TrimEnd('\\') != Directory.GetCurrentDirectory().ToLower())
        {
          string s = "Du har valgt en annen mappe enn Cordelmappen som sti for dokumenter."
            + "\n"
            + "Dette betyr at Melrefen ikke vil se dokumenter som kommer fra MelrefenServer (Melrefen Ute) og omvendt uten at du gjør endringer i Melrefen også."
            + "\n"
            + "Fortsette likevel?";
          if (MessageBox.Show(s, caption: "Informasjon angående dokumenter", buttons: MessageBoxButtons.OKCancel) == DialogResult.Cancel)
          {
            this.DialogResult = DialogResult.None;
            return;
          }
        }

        foreach (MelrefenServerBrowserItem server in servers)
        {
          // Names are compared without case, so "melrefenserver" clashes with an existing
          // "MelrefenServer".
          if (server.Name.ToLower() == SelectedServer.Name.ToLower())
          {
            string s = SelectedServer.Name + " eksisterer allerede. Du må bruke et unikt navn på den nye serveren.";
            MessageBox.Show(s, "Navnet " + SelectedServer.Name + " er allerede i bruk");
            this.DialogResult = DialogResult.None;
            return;
          }
        }

        // New mode always installs on this machine, so Hostname becomes the local machine name
        // whatever the host box holds.
        SelectedServer.Type = MelrefenServerBrowserItem.ServerType.New;
        SelectedServer.Hostname = Environment.MachineName;
      }
      else if (this.existingRadioButton.Checked && this.serverListView.SelectedItems.Count > 0) //Eksisterende installasjon
      {
	      // Tag carries the registry item stored when the list was filled in the constructor.
	      MelrefenServerBrowserItem server = (MelrefenServerBrowserItem) this.serverListView.SelectedItems[0].Tag;
	      // An existing "ss" folder under the chosen server's database path triggers a
	      // confirmation before a database is installed there.
	      string str = Path.Combine(server.DBPath, "ss");
        if (Directory.Exists(str))
        {
          string s = str + " eksisterer allerede. Vil du fremdeles installere en ny database i denne mappen?";
          if (MessageBox.Show(s, caption: "Mappe finnes fra før", buttons: MessageBoxButtons.OKCancel) == DialogResult.Cancel)
          {
            this.DialogResult = DialogResult.None;
            return;
          }
        }
	      // The chosen server's settings overwrite the values edited in the new-server controls.
	      SelectedServer.Name = server.Name;
	      SelectedServer.DBPath = server.DBPath;
	      SelectedServer.DocumentRoot = server.DocumentRoot;
	      SelectedServer.Loglevel = server.Loglevel;
	      SelectedServer.MSGPort = server.MSGPort;
	      SelectedServer.TFSPort = server.TFSPort;
	      SelectedServer.ServicePath = server.ServicePath;
	      SelectedServer.Type = MelrefenServerBrowserItem.ServerType.Existing;
	      SelectedServer.Hostname = Environment.MachineName;
      }

      // Host mode only sets Type. Hostname and ports are already in the item from the host box
      // handlers.
      if (this.hostRadioButton.Checked)
        SelectedServer.Type = MelrefenServerBrowserItem.ServerType.Host;
      this.Close();
    }

    private void newNameTextBox_TextChanged(object sender, EventArgs e)
    {
      if (SelectedServer.Name != (sender as TextBox).Text)
      {
	      SelectedServer.Name = (sender as TextBox).Text;
      }
    }

    private void newServerPathTextBox_TextChanged(object sender, EventArgs e)
    {
      if (SelectedServer.ServicePath != (sender as TextBox).Text)
      {
	      SelectedServer.ServicePath = (sender as TextBox).Text;
      }
    }

    private void newDBPathTextBox_TextChanged(object sender, EventArgs e)
    {
      if (SelectedServer.DBPath != (sender as TextBox).Text)
      {
	      SelectedServer.DBPath = (sender as TextBox).Text;
      }
    }

    private void newLoglevelComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      int num = (sender as ComboBox).SelectedIndex;
      if (SelectedServer.Loglevel != num)
      {
	      SelectedServer.Loglevel = num;
      }
    }

    /// <summary>
    /// This box and msgNumericUpDown both write MSGPort, so whichever was edited last wins. The tfs
    /// and new TFS boxes share TFSPort the same way.
    /// </summary>
    private void newMSGPortNumericUpDown_ValueChanged(object sender, EventArgs e)
    {
      if (SelectedServer.MSGPort != (sender as NumericUpDown).Value)
      {
        SelectedServer.MSGPort = (int)(sender as NumericUpDown).Value;
      }
    }

    private void newTFSPortNumericUpDown_ValueChanged(object sender, EventArgs e)
    {
      if (SelectedServer.TFSPort != (sender as NumericUpDown).Value)
      {
        SelectedServer.TFSPort = (int)(sender as NumericUpDown).Value;
      }
    }

    private void serverTextBox_TextChanged(object sender, EventArgs e)
    {
      if (SelectedServer.Hostname != (sender as TextBox).Text)
      {
        SelectedServer.Hostname = (sender as TextBox).Text;
      }
    }

    private void tfsNumericUpDown_ValueChanged(object sender, EventArgs e)
    {
      if (SelectedServer.TFSPort != (sender as NumericUpDown).Value)
      {
        SelectedServer.TFSPort = (int)(sender as NumericUpDown).Value;
      }
    }

    private void msgNumericUpDown_ValueChanged(object sender, EventArgs e)
    {
      if (SelectedServer.MSGPort != (sender as NumericUpDown).Value)
      {
        SelectedServer.MSGPort = (int)(sender as NumericUpDown).Value;
      }
    }

    /// <summary>
    /// Accepting the dialog updates the text box, whose TextChanged handler then stores the path in
    /// SelectedServer.
    /// </summary>
    private void newServerPathButton_Click(object sender, EventArgs e)
    {
      folderBrowserDialog1.SelectedPath = newServerPathTextBox.Text;
      if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
      {
        newServerPathTextBox.Text = folderBrowserDialog1.SelectedPath;
      }
    }

    private void newDBPathButton_Click(object sender, EventArgs e)
    {
      folderBrowserDialog1.SelectedPath = newDBPathTextBox.Text;
      if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
      {
        newDBPathTextBox.Text = folderBrowserDialog1.SelectedPath;
      }
    }

    private void newDocPathTextBox_TextChanged(object sender, EventArgs e)
    {
      if (SelectedServer.DocumentRoot != (sender as TextBox).Text)
      {
        SelectedServer.DocumentRoot = (sender as TextBox).Text;
      }
    }

    private void newDocPathButton_Click(object sender, EventArgs e)
    {
      folderBrowserDialog1.SelectedPath = newDocPathTextBox.Text;
      if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
      {
        newDocPathTextBox.Text = folderBrowserDialog1.SelectedPath;
      }
    }

    private void newNumSessionsNumericUpDown_ValueChanged(object sender, EventArgs e)
    {
      if (SelectedServer.NumSessions != (sender as NumericUpDown).Value)
      {
        SelectedServer.NumSessions = (int)(sender as NumericUpDown).Value;
      }
    }

    /// <summary>
    /// components is never assigned here, so only the base form disposal does real work.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Initial texts such as "MelrefenServer" and "localhost" are set before their handlers are
    /// attached, so these handlers do not run here while SelectedServer is still null.
    /// </summary>
    private void InitializeComponent()
    {
      this.serverListView = new System.Windows.Forms.ListView();
      this.Servername = new System.Windows.Forms.ColumnHeader();
      this.Version = new System.Windows.Forms.ColumnHeader();
      this.TFSport = new System.Windows.Forms.ColumnHeader();
      this.MelrefenPort = new System.Windows.Forms.ColumnHeader();
      this.DBPath = new System.Windows.Forms.ColumnHeader();
      this.Status = new System.Windows.Forms.ColumnHeader();
      this.okButton = new System.Windows.Forms.Button();
      this.newRadioButton = new System.Windows.Forms.RadioButton();
      this.existingRadioButton = new System.Windows.Forms.RadioButton();
      this.hostRadioButton = new System.Windows.Forms.RadioButton();
      this.serverTextBox = new System.Windows.Forms.TextBox();
      this.newGroupBox = new System.Windows.Forms.GroupBox();
      this.newNumSessionsNumericUpDown = new System.Windows.Forms.NumericUpDown();
      this.label11 = new System.Windows.Forms.Label();
      this.newDocPathButton = new System.Windows.Forms.Button();
      this.newDocPathTextBox = new System.Windows.Forms.TextBox();
      this.label10 = new System.Windows.Forms.Label();
      this.newDBPathButton = new System.Windows.Forms.Button();
      this.newServerPathButton = new System.Windows.Forms.Button();
      this.newLoglevelComboBox = new System.Windows.Forms.ComboBox();
      this.newMSGPortNumericUpDown = new System.Windows.Forms.NumericUpDown();
      this.newTFSPortNumericUpDown = new System.Windows.Forms.NumericUpDown();
      this.newDBPathTextBox = new System.Windows.Forms.TextBox();
      this.newServerPathTextBox = new System.Windows.Forms.TextBox();
      this.newNameTextBox = new System.Windows.Forms.TextBox();
      this.label7 = new System.Windows.Forms.Label();
      this.label6 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.hostGroupBox = new System.Windows.Forms.GroupBox();
      this.msgNumericUpDown = new System.Windows.Forms.NumericUpDown();
      this.label1 = new System.Windows.Forms.Label();
      this.tfsNumericUpDown = new System.Windows.Forms.NumericUpDown();
      this.label8 = new System.Windows.Forms.Label();
      this.label9 = new System.Windows.Forms.Label();
      this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
      this.newGroupBox.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.newNumSessionsNumericUpDown)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.newMSGPortNumericUpDown)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.newTFSPortNumericUpDown)).BeginInit();
      this.hostGroupBox.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.msgNumericUpDown)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.tfsNumericUpDown)).BeginInit();
      this.SuspendLayout();
      // 
      // serverListView
      // 
      this.serverListView.AllowColumnReorder = true;
      this.serverListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.serverListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.serverListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Servername,
            this.Version,
            this.TFSport,
            this.MelrefenPort,
            this.DBPath,
            this.Status});
      this.serverListView.Enabled = false;
      this.serverListView.FullRowSelect = true;
      this.serverListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      this.serverListView.Location = new System.Drawing.Point(9, 199);
      this.serverListView.MultiSelect = false;
      this.serverListView.Name = "serverListView";
      this.serverListView.Size = new System.Drawing.Size(520, 117);
      this.serverListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
      this.serverListView.TabIndex = 0;
      this.serverListView.UseCompatibleStateImageBehavior = false;
      this.serverListView.View = System.Windows.Forms.View.Details;
      this.serverListView.SelectedIndexChanged += new System.EventHandler(this.serverListView_SelectedIndexChanged);
      // 
      // Servername
      // 
      this.Servername.Text = "Servernavn";
      this.Servername.Width = 126;
      // 
      // Version
      // 
      this.Version.Text = "Versjon";
      this.Version.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      // 
      // TFSport
      // 
      this.TFSport.Text = "TFS port";
      this.TFSport.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this.TFSport.Width = 64;
      // 
      // MelrefenPort
      // 
      this.MelrefenPort.Text = "Melrefen port";
      this.MelrefenPort.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this.MelrefenPort.Width = 64;
      // 
      // DBPath
      // 
      this.DBPath.Text = "Database sti";
      this.DBPath.Width = 152;
      // 
      // Status
      // 
      this.Status.Text = "Status";
      this.Status.Width = 51;
      // 
      // okButton
      // 
      this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.okButton.Location = new System.Drawing.Point(454, 418);
      this.okButton.Name = "okButton";
      this.okButton.Size = new System.Drawing.Size(75, 23);
      this.okButton.TabIndex = 1;
      this.okButton.Text = "Fortsett";
      this.okButton.UseVisualStyleBackColor = true;
      this.okButton.Click += new System.EventHandler(this.okButton_Click);
      // 
      // newRadioButton
      // 
      this.newRadioButton.AutoSize = true;
      this.newRadioButton.Checked = true;
      this.newRadioButton.Location = new System.Drawing.Point(11, 11);
      this.newRadioButton.Name = "newRadioButton";
      this.newRadioButton.Size = new System.Drawing.Size(74, 17);
      this.newRadioButton.TabIndex = 3;
      this.newRadioButton.TabStop = true;
      this.newRadioButton.Text = "Opprett ny";
      this.newRadioButton.UseVisualStyleBackColor = true;
      this.newRadioButton.CheckedChanged += new System.EventHandler(this.newRadioButton_CheckedChanged);
      // 
      // existingRadioButton
      // 
      this.existingRadioButton.AutoSize = true;
      this.existingRadioButton.Location = new System.Drawing.Point(11, 172);
      this.existingRadioButton.Name = "existingRadioButton";
      this.existingRadioButton.Size = new System.Drawing.Size(141, 17);
      this.existingRadioButton.TabIndex = 4;
      this.existingRadioButton.Text = "Bruk eksisterende (lokal)";
      this.existingRadioButton.UseVisualStyleBackColor = true;
      this.existingRadioButton.CheckedChanged += new System.EventHandler(this.existingRadioButton_CheckedChanged);
      // 
      // hostRadioButton
      // 
      this.hostRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.hostRadioButton.AutoSize = true;
      this.hostRadioButton.Location = new System.Drawing.Point(11, 322);
      this.hostRadioButton.Name = "hostRadioButton";
      this.hostRadioButton.Size = new System.Drawing.Size(86, 17);
      this.hostRadioButton.TabIndex = 5;
      this.hostRadioButton.Text = "Tast IP/Port:";
      this.hostRadioButton.UseVisualStyleBackColor = true;
      this.hostRadioButton.CheckedChanged += new System.EventHandler(this.hostRadioButton_CheckedChanged);
      // 
      // serverTextBox
      // 
      this.serverTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.serverTextBox.Location = new System.Drawing.Point(88, 15);
      this.serverTextBox.Name = "serverTextBox";
      this.serverTextBox.Size = new System.Drawing.Size(426, 20);
      this.serverTextBox.TabIndex = 6;
      this.serverTextBox.Text = "localhost";
      this.serverTextBox.TextChanged += new System.EventHandler(this.serverTextBox_TextChanged);
      // 
      // newGroupBox
      // 
      this.newGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.newGroupBox.Controls.Add(this.newNumSessionsNumericUpDown);
      this.newGroupBox.Controls.Add(this.label11);
      this.newGroupBox.Controls.Add(this.newDocPathButton);
      this.newGroupBox.Controls.Add(this.newDocPathTextBox);
      this.newGroupBox.Controls.Add(this.label10);
      this.newGroupBox.Controls.Add(this.newDBPathButton);
      this.newGroupBox.Controls.Add(this.newServerPathButton);
      this.newGroupBox.Controls.Add(this.newLoglevelComboBox);
      this.newGroupBox.Controls.Add(this.newMSGPortNumericUpDown);
      this.newGroupBox.Controls.Add(this.newTFSPortNumericUpDown);
      this.newGroupBox.Controls.Add(this.newDBPathTextBox);
      this.newGroupBox.Controls.Add(this.newServerPathTextBox);
      this.newGroupBox.Controls.Add(this.newNameTextBox);
      this.newGroupBox.Controls.Add(this.label7);
      this.newGroupBox.Controls.Add(this.label6);
      this.newGroupBox.Controls.Add(this.label5);
      this.newGroupBox.Controls.Add(this.label4);
      this.newGroupBox.Controls.Add(this.label3);
      this.newGroupBox.Controls.Add(this.label2);
      this.newGroupBox.Location = new System.Drawing.Point(9, 23);
      this.newGroupBox.Margin = new System.Windows.Forms.Padding(0);
      this.newGroupBox.Name = "newGroupBox";
      this.newGroupBox.Size = new System.Drawing.Size(520, 144);
      this.newGroupBox.TabIndex = 9;
      this.newGroupBox.TabStop = false;
      // 
      // newNumSessionsNumericUpDown
      // 
      this.newNumSessionsNumericUpDown.Location = new System.Drawing.Point(461, 114);
      this.newNumSessionsNumericUpDown.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
      this.newNumSessionsNumericUpDown.Name = "newNumSessionsNumericUpDown";
      this.newNumSessionsNumericUpDown.Size = new System.Drawing.Size(53, 20);
      this.newNumSessionsNumericUpDown.TabIndex = 18;
      this.newNumSessionsNumericUpDown.ValueChanged += new System.EventHandler(this.newNumSessionsNumericUpDown_ValueChanged);
      // 
      // label11
      // 
      this.label11.AutoSize = true;
      this.label11.Location = new System.Drawing.Point(372, 116);
      this.label11.Name = "label11";
      this.label11.Size = new System.Drawing.Size(83, 13);
      this.label11.TabIndex = 17;
      this.label11.Text = "Antall sessjoner:";
      // 
      // newDocPathButton
      // 
      this.newDocPathButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.newDocPathButton.Location = new System.Drawing.Point(490, 87);
      this.newDocPathButton.Name = "newDocPathButton";
      this.newDocPathButton.Size = new System.Drawing.Size(24, 20);
      this.newDocPathButton.TabIndex = 16;
      this.newDocPathButton.Text = "...";
      this.newDocPathButton.UseVisualStyleBackColor = true;
      this.newDocPathButton.Click += new System.EventHandler(this.newDocPathButton_Click);
      // 
      // newDocPathTextBox
      // 
      this.newDocPathTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.newDocPathTextBox.Location = new System.Drawing.Point(88, 87);
      this.newDocPathTextBox.Name = "newDocPathTextBox";
      this.newDocPathTextBox.Size = new System.Drawing.Size(396, 20);
      this.newDocPathTextBox.TabIndex = 15;
      this.newDocPathTextBox.TextChanged += new System.EventHandler(this.newDocPathTextBox_TextChanged);
      // 
      // label10
      // 
      this.label10.AutoSize = true;
      this.label10.Location = new System.Drawing.Point(13, 91);
      this.label10.Name = "label10";
      this.label10.Size = new System.Drawing.Size(72, 13);
      this.label10.TabIndex = 14;
      this.label10.Text = "Dokument sti:";
      // 
      // newDBPathButton
      // 
      this.newDBPathButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.newDBPathButton.Location = new System.Drawing.Point(490, 62);
      this.newDBPathButton.Name = "newDBPathButton";
      this.newDBPathButton.Size = new System.Drawing.Size(24, 20);
      this.newDBPathButton.TabIndex = 13;
      this.newDBPathButton.Text = "...";
      this.newDBPathButton.UseVisualStyleBackColor = true;
      this.newDBPathButton.Click += new System.EventHandler(this.newDBPathButton_Click);
      // 
      // newServerPathButton
      // 
      this.newServerPathButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.newServerPathButton.Location = new System.Drawing.Point(490, 37);
      this.newServerPathButton.Name = "newServerPathButton";
      this.newServerPathButton.Size = new System.Drawing.Size(24, 20);
      this.newServerPathButton.TabIndex = 12;
      this.newServerPathButton.Text = "...";
      this.newServerPathButton.UseVisualStyleBackColor = true;
      this.newServerPathButton.Click += new System.EventHandler(this.newServerPathButton_Click);
      // 
      // newLoglevelComboBox
      // 
      this.newLoglevelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.newLoglevelComboBox.FormattingEnabled = true;
      this.newLoglevelComboBox.Items.AddRange(new object[] {
            "Error",
            "Debug",
            "Info"});
      this.newLoglevelComboBox.Location = new System.Drawing.Point(425, 12);
      this.newLoglevelComboBox.Name = "newLoglevelComboBox";
      this.newLoglevelComboBox.Size = new System.Drawing.Size(76, 21);
      this.newLoglevelComboBox.TabIndex = 11;
      this.newLoglevelComboBox.SelectedIndexChanged += new System.EventHandler(this.newLoglevelComboBox_SelectedIndexChanged);
      // 
      // newMSGPortNumericUpDown
      // 
      this.newMSGPortNumericUpDown.Location = new System.Drawing.Point(289, 114);
      this.newMSGPortNumericUpDown.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
      this.newMSGPortNumericUpDown.Name = "newMSGPortNumericUpDown";
      this.newMSGPortNumericUpDown.Size = new System.Drawing.Size(53, 20);
      this.newMSGPortNumericUpDown.TabIndex = 10;
      this.newMSGPortNumericUpDown.ValueChanged += new System.EventHandler(this.newMSGPortNumericUpDown_ValueChanged);
      // 
      // newTFSPortNumericUpDown
      // 
      this.newTFSPortNumericUpDown.Location = new System.Drawing.Point(88, 114);
      this.newTFSPortNumericUpDown.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
      this.newTFSPortNumericUpDown.Name = "newTFSPortNumericUpDown";
      this.newTFSPortNumericUpDown.Size = new System.Drawing.Size(53, 20);
      this.newTFSPortNumericUpDown.TabIndex = 9;
      this.newTFSPortNumericUpDown.ValueChanged += new System.EventHandler(this.newTFSPortNumericUpDown_ValueChanged);
      // 
      // newDBPathTextBox
      // 
      this.newDBPathTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.newDBPathTextBox.Location = new System.Drawing.Point(88, 62);
      this.newDBPathTextBox.Name = "newDBPathTextBox";
      this.newDBPathTextBox.Size = new System.Drawing.Size(396, 20);
      this.newDBPathTextBox.TabIndex = 8;
      this.newDBPathTextBox.TextChanged += new System.EventHandler(this.newDBPathTextBox_TextChanged);
      // 
      // newServerPathTextBox
      // 
      this.newServerPathTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.newServerPathTextBox.Location = new System.Drawing.Point(88, 37);
      this.newServerPathTextBox.Name = "newServerPathTextBox";
      this.newServerPathTextBox.Size = new System.Drawing.Size(396, 20);
      this.newServerPathTextBox.TabIndex = 7;
      this.newServerPathTextBox.TextChanged += new System.EventHandler(this.newServerPathTextBox_TextChanged);
      // 
      // newNameTextBox
      // 
      this.newNameTextBox.Location = new System.Drawing.Point(88, 12);
      this.newNameTextBox.Name = "newNameTextBox";
      this.newNameTextBox.Size = new System.Drawing.Size(251, 20);
      this.newNameTextBox.TabIndex = 6;
      this.newNameTextBox.Text = "MelrefenServer";
      this.newNameTextBox.TextChanged += new System.EventHandler(this.newNameTextBox_TextChanged);
      // 
      // label7
      // 
      this.label7.AutoSize = true;
      this.label7.Location = new System.Drawing.Point(176, 116);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(107, 13);
      this.label7.TabIndex = 5;
      this.label7.Text = "Kommunikasjonsport:";
      // 
      // label6
      // 
      this.label6.AutoSize = true;
      this.label6.Location = new System.Drawing.Point(13, 116);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(59, 13);
      this.label6.TabIndex = 4;
      this.label6.Text = "Serverport:";
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(360, 15);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(59, 13);
      this.label5.TabIndex = 3;
      this.label5.Text = "Logg level:";
      // 
      // label4
      // 
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(13, 66);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(69, 13);
      this.label4.TabIndex = 2;
      this.label4.Text = "Database sti:";
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(13, 40);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(58, 13);
      this.label3.TabIndex = 1;
      this.label3.Text = "Plassering:";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(13, 15);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(36, 13);
      this.label2.TabIndex = 0;
      this.label2.Text = "Navn:";
      // 
      // hostGroupBox
      // 
      this.hostGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.hostGroupBox.Controls.Add(this.msgNumericUpDown);
      this.hostGroupBox.Controls.Add(this.label1);
      this.hostGroupBox.Controls.Add(this.tfsNumericUpDown);
      this.hostGroupBox.Controls.Add(this.serverTextBox);
      this.hostGroupBox.Controls.Add(this.label8);
      this.hostGroupBox.Controls.Add(this.label9);
      this.hostGroupBox.Enabled = false;
      this.hostGroupBox.Location = new System.Drawing.Point(9, 335);
      this.hostGroupBox.Name = "hostGroupBox";
      this.hostGroupBox.Size = new System.Drawing.Size(520, 71);
      this.hostGroupBox.TabIndex = 10;
      this.hostGroupBox.TabStop = false;
      // 
      // msgNumericUpDown
      // 
      this.msgNumericUpDown.Location = new System.Drawing.Point(286, 40);
      this.msgNumericUpDown.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
      this.msgNumericUpDown.Name = "msgNumericUpDown";
      this.msgNumericUpDown.Size = new System.Drawing.Size(53, 20);
      this.msgNumericUpDown.TabIndex = 17;
      this.msgNumericUpDown.ValueChanged += new System.EventHandler(this.msgNumericUpDown_ValueChanged);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(13, 18);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(58, 13);
      this.label1.TabIndex = 8;
      this.label1.Text = "Vertsnavn:";
      // 
      // tfsNumericUpDown
      // 
      this.tfsNumericUpDown.Location = new System.Drawing.Point(88, 40);
      this.tfsNumericUpDown.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
      this.tfsNumericUpDown.Name = "tfsNumericUpDown";
      this.tfsNumericUpDown.Size = new System.Drawing.Size(53, 20);
      this.tfsNumericUpDown.TabIndex = 16;
      this.tfsNumericUpDown.ValueChanged += new System.EventHandler(this.tfsNumericUpDown_ValueChanged);
      // 
      // label8
      // 
      this.label8.AutoSize = true;
      this.label8.Location = new System.Drawing.Point(173, 42);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(107, 13);
      this.label8.TabIndex = 15;
      this.label8.Text = "Kommunikasjonsport:";
      // 
      // label9
      // 
      this.label9.AutoSize = true;
      this.label9.Location = new System.Drawing.Point(13, 42);
      this.label9.Name = "label9";
      this.label9.Size = new System.Drawing.Size(59, 13);
      this.label9.TabIndex = 14;
      this.label9.Text = "Serverport:";
      // 
      // MelrefenServerBrowser
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(541, 453);
      this.Controls.Add(this.serverListView);
      this.Controls.Add(this.existingRadioButton);
      this.Controls.Add(this.hostRadioButton);
      this.Controls.Add(this.hostGroupBox);
      this.Controls.Add(this.newRadioButton);
      this.Controls.Add(this.newGroupBox);
      this.Controls.Add(this.okButton);
      this.Name = "MelrefenServerBrowser";
      this.Text = "Installasjon av MelrefenServer";
      this.newGroupBox.ResumeLayout(false);
      this.newGroupBox.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.newNumSessionsNumericUpDown)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.newMSGPortNumericUpDown)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.newTFSPortNumericUpDown)).EndInit();
      this.hostGroupBox.ResumeLayout(false);
      this.hostGroupBox.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.msgNumericUpDown)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.tfsNumericUpDown)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
  }
}

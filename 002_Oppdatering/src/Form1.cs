/*
 * Upgrades a local Melrefen installation from a release list downloaded over HTTP. On load it
 * reads the installed version and overrides, fills the release list and preselects an entry; each
 * selection rebuilds the checklist panel and decides whether Oppdater is enabled. Pressing
 * Oppdater hands the panel's rows to a background thread, where RunUpgrade runs them in panel
 * order and RunStep maps each row to its action by reference. Steps share state through fields:
 * Unpack fills m_unpacked for the Copy step and stores downloaded zips on the partner and server
 * objects before their upgrade steps run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Ionic.Zip;

namespace Oppdatering
{
    /// <summary>
    /// Main window: shows the installed version, the releases it can move to and the checklist of
    /// the chosen one, and runs that checklist when Oppdater is pressed.
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// Result of LockManager and partner Upgrade calls; RunStep and StartPartner treat anything
        /// other than OK as a failed step.
        /// </summary>
        public enum ReturnCode { OK, Error }

        private const string UpdateUrl = "http://update.vendor.example/UpdateServer/MelrefenUpdate.xml";

        private SystemInfo m_sysinfo;
        private MelrefenVersion m_installed;
        private Overrides m_overrides;
        private MelrefenReleases m_releases;
        private MelrefenReleaseItem m_release;
        private CheckList m_checklist;
        /// <summary>
        /// Folder holding the extracted Melrefen.zip; it stays null until the Unpack row has run,
        /// and the Copy row reads it.
        /// </summary>
        private DirectoryInfo m_unpacked;

        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            m_sysinfo = new SystemInfo();
            m_installed = new MelrefenVersion();
            m_installed.CheckInstalledVersion(m_sysinfo);
            m_overrides = new Overrides();

            // If the download or parsing fails, m_releases stays null, the combo box stays empty
            // and the no-versions branch below runs.
            try
            {
                string xml = Tools.WebClient.DownloadString(UpdateUrl);
                m_releases = new MelrefenReleases(xml, m_sysinfo, m_installed);
            }
            catch (Exception ex)
            {
                Tools.ShowMessage("Klarte ikke å hente oversikten over versjoner: " + ex.Message);
            }

            lblInstalled.Text = string.Format("Installert: {0} (versjon {1}, {2:dd.MM.yyyy})",
                m_installed.Name, m_installed.ExeVersion, m_installed.ExeDate);

            if (m_releases != null)
            {
                foreach (MelrefenReleaseItem release in m_releases.Items)
                {
                    // Hidden releases are listed only when the ShowAllVersions override is set.
                    if (!release.Hidden || m_overrides.ShowAllVersions)
                        cbReleases.Items.Add(release);
                }
            }

            // Returning before any SelectedIndex is set means SelectedIndexChanged never fires, so
            // m_checklist is not built and Oppdater stays disabled.
            if (cbReleases.Items.Count == 0)
            {
                lblHeader.Text = "Ingen versjoner er tilgjengelig for oppdatering.";
                if (m_releases != null && m_releases.MoreAvailable)
                    txtDescription.Text = "Nyere versjoner krever at denne versjonen er installert først.";
                btnOppdater.Enabled = false;
                return;
            }

            // Starts on the release of the installed minor version, else the first.
            int index = 0;
            // Example: with 1.3 installed and the list holding 1.2, 1.3 and 1.4, the loop stops at
            // i = 1; with no minor match the first entry stays selected.
            for (int i = 0; i < cbReleases.Items.Count; i++)
            {
                if (((MelrefenReleaseItem)cbReleases.Items[i]).ExeVersion.Minor == m_installed.ExeVersion.Minor)
                {
                    index = i;
                    break;
                }
            }
            // Setting the index raises cbReleases_SelectedIndexChanged, which builds the checklist
            // and sets the button state.
            cbReleases.SelectedIndex = index;
        }

        private void cbReleases_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_release = (MelrefenReleaseItem)cbReleases.SelectedItem;
            lblHeader.Text = m_release.Header;
            txtDescription.Text = m_release.Description;
            // The panel is emptied before the new CheckList is built, because btnOppdater_Click
            // treats every CheckListItem left in the panel as a step to run.
            pnlCheckList.Controls.Clear();
            m_checklist = new CheckList(pnlCheckList, m_release, m_sysinfo, m_installed, m_overrides);
            // Enabled only if the release can be upgraded, or an upgrade is forced, and the user
            // is not missing admin rights that this system requires.
            btnOppdater.Enabled = (m_release.Upgradeable || m_overrides.ForceUpgrade)
                && !(m_sysinfo.AdminRequiredForUpgrade() && !Tools.HasAdminRights());
        }

        private void btnOppdater_Click(object sender, EventArgs e)
        {
            // Both controls stay disabled for the rest of the session, so neither a second run nor
            // a new checklist can start while the worker runs.
            btnOppdater.Enabled = false;
            cbReleases.Enabled = false;
            // The rows are read here on the UI thread, so the worker gets a fixed list instead of
            // touching the panel's controls.
            List<CheckListItem> rows = pnlCheckList.Controls.OfType<CheckListItem>().ToList();
            // A background thread does not keep the process alive if the window is closed during
            // the upgrade.
            new Thread(() => RunUpgrade(rows)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Runs on a worker thread: each row's step in order, stopping at the first that fails.
        /// </summary>
        private void RunUpgrade(List<CheckListItem> rows)
        {
            bool failed = false;
            foreach (CheckListItem row in rows)
            {
                // Invoke blocks the worker until the UI thread has updated the row, so its display
                // always matches the step being run.
                Invoke(new Action(row.Start));
                try
                {
                    RunStep(row);
                    Invoke(new Action(() => row.Complete(string.Empty)));
                }
                catch (Exception ex)
                {
                    // After the first failure the loop stops, and the remaining rows are never
                    // started.
                    Invoke(new Action(() => row.Fail(ex.Message)));
                    failed = true;
                    break;
                }
            }
            Invoke(new Action(() =>
            {
                // The final message is shown on the UI thread once the loop has ended, whether it
                // stopped early or not.
                m_checklist.MoveStatusLabelBelowItems();
                if (failed)
                    m_checklist.Fail("Oppdateringen ble avbrutt.");
                else
                    m_checklist.Completed("Oppdateringen er fullført.");
            }));
        }

        private void RunStep(CheckListItem row)
        {
            // Rows are matched by reference against the checklist's fields; a row matching none of
            // them does nothing and is marked complete.
            if (row == m_checklist.Unpack) Unpack();
            else if (row == m_checklist.StopSCPartner) StopPartner(m_sysinfo.SCPartner);
            else if (row == m_checklist.StopHandymanPartner) StopPartner(m_sysinfo.HandymanPartner);
            else if (row == m_checklist.StopHTServer) StopPartner(m_sysinfo.HTServer);
            else if (row == m_checklist.Users) CheckUsers();
            else if (row == m_checklist.Backup) Backup();
            else if (row == m_checklist.OpenFiles) CheckOpenFiles();
            else if (row == m_checklist.Copy) Tools.CopyDirectory(m_unpacked, MelrefenFolder, true);
            else if (row == m_checklist.LockManager)
            {
                if (m_sysinfo.LockManager.Upgrade() != ReturnCode.OK)
                    throw new Exception("Klarte ikke å oppdatere LockManager.");
            }
            else if (row == m_checklist.MelrefenServer) UpgradeMelrefenServer();
            else if (row == m_checklist.DatabaseUpgrade) UpgradeDatabase(row);
            else if (row == m_checklist.StartSCPartner) StartPartner(m_sysinfo.SCPartner);
            else if (row == m_checklist.StartHandymanPartner) StartPartner(m_sysinfo.HandymanPartner);
            else if (row == m_checklist.StartHTServer) StartPartner(m_sysinfo.HTServer);
        }

        private DirectoryInfo MelrefenFolder
        {
            // A new DirectoryInfo on each call, built from the local path of the MelrefenDir URI.
            get { return new DirectoryInfo(m_sysinfo.MelrefenDir.LocalPath); }
        }

        private static void Extract(FileInfo zipfile, DirectoryInfo target)
        {
            using (ZipFile zip = ZipFile.Read(zipfile.FullName))
            {
                // Files already in the target are replaced without asking.
                zip.ExtractAll(target.FullName, ExtractExistingFileAction.OverwriteSilently);
            }
        }

        private static FileInfo Download(Uri url, DirectoryInfo folder, string name)
        {
            FileInfo file = new FileInfo(Path.Combine(folder.FullName, name));
            using (var client = Tools.WebClient)
            {
                client.DownloadFile(url, file.FullName);
            }
            return file;
        }

        private void Unpack()
        {
            // A GUID formatted with "N" gives each run its own temp folder, so leftovers from
            // earlier runs do not mix with this one.
            DirectoryInfo temp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "MelrefenOppdatering_" + Guid.NewGuid().ToString("N")));
            m_unpacked = temp.CreateSubdirectory("Melrefen");
            Extract(Download(m_release.MelrefenZipUrl, temp, "Melrefen.zip"), m_unpacked);

            // The server zip is optional; when present, both the zip and its extracted folder are
            // stored on m_sysinfo.MelrefenServer for the later server steps.
            if (m_release.MelrefenServerZipUrl != null)
            {
                FileInfo zip = Download(m_release.MelrefenServerZipUrl, temp, "MelrefenServer.zip");
                DirectoryInfo folder = temp.CreateSubdirectory("MelrefenServer");
                Extract(zip, folder);
                m_sysinfo.MelrefenServer.ZipFile = zip;
                m_sysinfo.MelrefenServer.TempFolder = folder;
            }

            DownloadPartner(m_sysinfo.SCPartner, m_release.SCPartnerZipUrl, temp);
            DownloadPartner(m_sysinfo.HandymanPartner, m_release.HandymanPartnerZipUrl, temp);
            DownloadPartner(m_sysinfo.HTServer, m_release.HTServerZipUrl, temp);
        }

        private static void DownloadPartner(Partner partner, Uri url, DirectoryInfo temp)
        {
            // A partner is downloaded only when the system has it and the release gives a URL for
            // it; otherwise its ZipFile is left as it was.
            if (partner != null && url != null)
                partner.ZipFile = Download(url, temp, partner.Name + ".zip");
        }

        private static void StopPartner(Partner partner)
        {
            // Stop alone is not trusted; the step fails unless Running reports the partner has
            // stopped.
            partner.Stop();
            if (partner.Running)
                throw new Exception(partner.Name + " kjører fortsatt.");
        }

        private static void StartPartner(Partner partner)
        {
            // Each partner is upgraded first, then started, and then checked; the step throws at
            // the first of these that fails.
            if (partner.Upgrade() != ReturnCode.OK)
                throw new Exception("Klarte ikke å oppdatere " + partner.Name + ".");
            partner.Start();
            if (!partner.Running)
                throw new Exception("Klarte ikke å starte " + partner.Name + ".");
        }

        private void CheckUsers()
        {
            // A null Users list means the lookup failed; a non-empty one aborts the upgrade and
            // shows the logged-in users joined by ", ".
            m_sysinfo.GetUsers();
            if (m_sysinfo.Users == null)
                throw new Exception("Klarte ikke å hente listen over brukere.");
            if (m_sysinfo.Users.Count > 0)
                throw new Exception("Pålogget: " + string.Join(", ", m_sysinfo.Users));
        }

        private void Backup()
        {
            DirectoryInfo folder = MelrefenFolder;
            string name = string.Format("MelrefenBackup_{0:yyyyMMdd_HHmmss}.zip", DateTime.Now);
            using (ZipFile zip = new ZipFile())
            {
                zip.AddDirectory(folder.FullName);
                // The archive is saved in the parent folder, so it is not written into the folder
                // being zipped.
                zip.Save(Path.Combine(folder.Parent.FullName, name));
            }
        }

        private void CheckOpenFiles()
        {
            foreach (FileInfo file in MelrefenFolder.GetFiles("*", SearchOption.AllDirectories))
            {
                try
                {
                    // Opening with FileShare.None throws IOException while another process holds
                    // the file open; the first such file aborts the step, and other exceptions
                    // propagate unchanged.
                    using (file.Open(FileMode.Open, FileAccess.Read, FileShare.None)) { }
                }
                catch (IOException)
                {
                    throw new Exception("Filen " + file.Name + " er i bruk.");
                }
            }
        }

        private void UpgradeMelrefenServer()
        {
            // With the No override the server step completes without doing anything.
            if (m_overrides.UpgradeMelrefenServer == Overrides.Choice.No)
                return;

            MelrefenServer server = m_sysinfo.MelrefenServer;
            // An installed service that can be found is upgraded directly; only otherwise is the
            // user asked to choose a server.
            if (server.FindService())
            {
                UpgradeService(server);
                return;
            }

            MelrefenServerBrowserItem item = new MelrefenServerBrowserItem();
            item.ServiceVersion = m_release.ServiceVersion;
            // The browser dialog has to be shown on the UI thread; Invoke runs it there and
            // returns its DialogResult to the worker.
            DialogResult result = (DialogResult)Invoke(new Func<DialogResult>(() =>
            {
                using (MelrefenServerBrowser browser = new MelrefenServerBrowser(item))
                    return browser.ShowDialog(this);
            }));
            if (result != DialogResult.OK)
                throw new Exception("Ingen MelrefenServer ble valgt.");

            server.Hostname = item.Hostname;
            server.MSGPort = item.MSGPort;
            server.TFSPort = item.TFSPort;
            // The host and ports chosen above are set in every case; server types other than New
            // and Existing get no further action.
            switch (item.Type)
            {
                case MelrefenServerBrowserItem.ServerType.New:
                    if (!server.Install(item) || !server.Start())
                        throw new Exception("Klarte ikke å installere MelrefenServer.");
                    break;
                case MelrefenServerBrowserItem.ServerType.Existing:
                    server.FindService(item.Name);
                    UpgradeService(server);
                    break;
            }
        }

        private void UpgradeService(MelrefenServer server)
        {
            // The short-circuit order means a failed Stop skips Upgrade and Start, and a failed
            // Upgrade skips Start.
            if (!server.Stop() || !server.Upgrade(m_release) || !server.Start())
                throw new Exception("Klarte ikke å oppdatere MelrefenServer.");
        }

        private void UpgradeDatabase(CheckListItem row)
        {
            MelrefenServer server = m_sysinfo.MelrefenServer;
            if (!server.Connect())
                throw new Exception("Får ikke kontakt med MelrefenServer på port " + server.MSGPort + ".");
            try
            {
                // After the start message, the server sends progress messages until it reports
                // completion.
                server.SendMessage(MelrefenServer.MSG_START_UPGRADE_DB);
                while (true)
                {
                    int msg = server.GetMessage();
                    if (msg == MelrefenServer.MSG_UPGRADE_COMPLETED)
                        return;
                    // Any message other than BEGINTASK ends the step, using the server's text as
                    // the error and a fallback when that text is null.
                    if (msg != MelrefenServer.MSG_UPGRADE_BEGINTASK)
                        throw new Exception(server.ReadString() ?? "Forbindelsen til MelrefenServer ble brutt.");
                    row.SetText(server.ReadString());
                }
            }
            finally
            {
                // The connection is closed on success, on failure and on exceptions alike.
                server.Close();
            }
        }
    }
}

using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using SyroTec;
using Xunit;

namespace Melrefen.Tests
{
    /// <summary>SyroTec's windows in this process, on the tests' own registry and setup folders.</summary>
    [Collection("Melrefen")]
    public class SyroTecWindowTests
    {
        /// <summary>
        /// Downloaded and installed setups live here under StartupPath. Tests delete it in finally
        /// so that later tests see no setups.
        /// </summary>
        private static readonly string SetupFiles2 = Path.Combine(Application.StartupPath, "SetupFiles2");

        private static void Server(string name, int tfPort, int msgPort, int dbVersion)
        {
            TestEnv.NewFolder("registry"); // sets up the tests' registry
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\" + name))
                key.SetValue("ImagePath", "\"/srv/" + name + "/MelrefenService.exe\" " + name);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\" + name + @"\Parameters"))
            {
                key.SetValue("TFServerPort", tfPort.ToString());
                key.SetValue("MessageServerPort", msgPort.ToString());
                key.SetValue("DbVersion", dbVersion.ToString());
                key.SetValue("DatabasePath", "/srv/data");
            }
        }

        private static string[] Row(ListView list, string name)
        {
            // Names are matched without case, as the registry treats key names.
            ListViewItem item = list.Items.Cast<ListViewItem>().Single(i => i.Text.ToLower() == name.ToLower());
            return item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
        }

        /// <summary>Closes the message boxes the download shows, and the progress dialog once it says the download failed, as the user does.</summary>
        private static Timer CloseMessages()
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Copied first, because Close changes OpenForms.
                foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                {
                    ListBox finished = open is frmDownloadProgress ? TestEnv.Find<ListBox>(open, "lbFinished") : null;
                    // Message boxes have an empty title. frmInfo stays open for the asserts, and
                    // the progress dialog is closed only once it lists "Nedlasting feilet".
                    // BeginInvoke runs Close after the tick instead of inside it.
                    if ((open.Text == "" && !(open is frmInfo) && !(open is frmDownloadProgress))
                        || (finished != null && finished.Items.Contains("Nedlasting feilet")))
                        open.BeginInvoke(new System.Action(open.Close));
                }
            };
            timer.Start();
            return timer;
        }

        [Fact]
        public void AdminWindowListsTheInstalledServers()
        {
            Server("AdminA", 21553, 1640, 12047);
            Server("AdminB", 21554, 1641, 11364);

            using (frmMelrefenServerAdmin form = new frmMelrefenServerAdmin())
            {
                form.Show();
                ListView list = TestEnv.Find<ListView>(form, "lvServers");
                // Columns 2 to 4 are the TF port, the message port and the database path.
                Assert.Equal(new[] { "21553", "1640", "/srv/data" }, Row(list, "AdminA").Skip(2).Take(3));
                // Column 6 shows dbversion 12047 as 2.0.47. AdminB's 11364 shows as 1.3.64.
                Assert.Equal("2.0.47", Row(list, "AdminA")[6]);
                Assert.Equal(new[] { "21554", "1641" }, Row(list, "AdminB").Skip(2).Take(2));
                Assert.Equal("1.3.64", Row(list, "AdminB")[6]);
            }
        }

        [Fact]
        public void NewServerDialogInstallsTheChosenSetup()
        {
            string setup = Path.Combine(SetupFiles2, "12047");
            TestEnv.Zip(Path.Combine(setup, "MelrefenService.zip"), "MelrefenService.exe", "tjeneste");
            // Writes the version info that lets GetAllLocalServiceSetups find the setup folder.
            tools.WriteVersionInfo(new SyroTec.Models.InstallItem(0, "12047", "2.0", "4", VersionType.MelrefenService) { ServiceVersion = 2, LocalPath = setup });
            string folder = Path.Combine(TestEnv.NewFolder("install"), "NyServer");
            try
            {
                using (frmNyMelrefenService form = new frmNyMelrefenService(21600, 1650, tools.GetAllLocalServiceSetups(Application.StartupPath)))
                {
                    form.Show();
                    TestEnv.Find<TextBox>(form, "txtServerName").Text = "NyServer";
                    TestEnv.Find<TextBox>(form, "txtInstallFolder").Text = folder;
                    TestEnv.Find<TextBox>(form, "txtDbPath").Text = "/srv/ny/Data";
                    TestEnv.Find<ComboBox>(form, "cmbLogglevel").SelectedIndex = 1;
                    TestEnv.Find<Button>(form, "btnInstallere").PerformClick();
                }
            }
            finally
            {
                // Deleted before the asserts, so a failed assertion still leaves no setup for
                // later tests.
                Directory.Delete(SetupFiles2, true);
            }

            Assert.Equal("tjeneste", File.ReadAllText(Path.Combine(folder, "MelrefenService.exe")));
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\NyServer"))
                Assert.EndsWith("MelrefenService.exe\" NyServer", (string)key.GetValue("ImagePath"));
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\NyServer\Parameters"))
            {
                Assert.Equal("/srv/ny/Data", key.GetValue("DatabasePath"));
                // Expected to be the parent of DatabasePath: "/srv/ny/Data" gives "/srv/ny".
                Assert.Equal("/srv/ny", key.GetValue("DocumentRootPath"));
                Assert.Equal("21600", key.GetValue("TFServerPort"));
                Assert.Equal("1650", key.GetValue("MessageServerPort"));
                Assert.Equal("1", key.GetValue("Logglevel"));
                Assert.Equal("V.2", key.GetValue("Installversion"));
                Assert.Equal(folder, key.GetValue("Installdir"));
                Assert.Equal("2", key.GetValue("Numsessions"));
            }
        }

        [Fact]
        public void DownloadDialogListsAndDownloadsTheChosenVersions()
        {
            TestEnv.UpdateServer();
            TestEnv.NoServicePackages();
            TestEnv.ServicePackage("dl-1", "12046", 0);
            TestEnv.ServicePackage("dl-2", "12047", 0);
            TestEnv.ServicePackage("dl-3", "12048", 1);
            try
            {
                using (frmInfo form = new frmInfo())
                {
                    form.Show();
                    CheckedListBox list = TestEnv.Find<CheckedListBox>(form, "lbService");
                    // The version list fills after the form is shown, so this waits until it has
                    // items.
                    TestEnv.WaitFor(() => list.Items.Count > 0);
                    // Without cbShowBeta only non-beta packages are listed. 12048 is beta.
                    Assert.Equal(new[] { "12046", "12047" }, list.Items.Cast<SyroTec.Models.InstallItem>().Select(i => i.dbVersion));
                    Assert.Equal("Service 2.0 (2.0.47) Release:3", list.Items[1].ToString());
                    // Only the last listed version, 12047, is checked at the start.
                    Assert.Equal(new[] { "12047" }, list.CheckedItems.Cast<SyroTec.Models.InstallItem>().Select(i => i.dbVersion));
                    TestEnv.Find<CheckBox>(form, "cbShowBeta").Checked = true;
                    Assert.Equal(new[] { "12048" }, list.Items.Cast<SyroTec.Models.InstallItem>().Select(i => i.dbVersion));
                    TestEnv.Find<CheckBox>(form, "cbShowBeta").Checked = false;

                    // The download ends with a message box, which the user closes.
                    using (CloseMessages())
                        TestEnv.Find<Button>(form, "btnDownloadMelrefenService").PerformClick();
                    // OK only after a download that succeeded.
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                }
                // Only the checked 12047 is expected as a local setup, not 12046.
                var setups = tools.GetAllLocalServiceSetups(Application.StartupPath);
                Assert.Equal("12047", setups.Single().dbVersion);
                Assert.Equal(2, setups.Single().ServiceVersion);
                Assert.False(setups.Single().Beta);
                Assert.True(File.Exists(Path.Combine(SetupFiles2, "12047", "MelrefenService.zip")));
            }
            finally
            {
                if (Directory.Exists(SetupFiles2)) Directory.Delete(SetupFiles2, true);
            }
        }

        [Fact]
        public void DownloadThatFailsIsNotKeptAsASetup()
        {
            TestEnv.UpdateServer();
            TestEnv.NoServicePackages();
            TestEnv.ServicePackage("dl-4", "12049", 0);
            File.Delete(Path.Combine(TestEnv.UpdateData, "services", "dl-4", "MelrefenService.zip"));
            try
            {
                using (frmInfo form = new frmInfo())
                {
                    form.Show();
                    TestEnv.WaitFor(() => TestEnv.Find<CheckedListBox>(form, "lbService").Items.Count > 0);
                    using (CloseMessages())
                        TestEnv.Find<Button>(form, "btnDownloadMelrefenService").PerformClick();
                    Assert.NotEqual(DialogResult.OK, form.DialogResult);
                }
                // The failed download must leave no setup behind.
                Assert.Empty(tools.GetAllLocalServiceSetups(Application.StartupPath));
            }
            finally
            {
                if (Directory.Exists(SetupFiles2)) Directory.Delete(SetupFiles2, true);
            }
        }

        [Fact]
        public void ClosingTheProgressDialogCancelsTheDownload()
        {
            TestEnv.UpdateServer();
            TestEnv.NoServicePackages();
            TestEnv.ServicePackage("dl-5", "12050", 0);
            using (FileStream zip = File.OpenWrite(Path.Combine(TestEnv.UpdateData, "services", "dl-5", "MelrefenService.zip")))
                zip.SetLength(400 << 20);
            try
            {
                using (frmInfo form = new frmInfo())
                using (Timer timer = new Timer { Interval = 100 })
                {
                    form.Show();
                    TestEnv.WaitFor(() => TestEnv.Find<CheckedListBox>(form, "lbService").Items.Count > 0);
                    timer.Tick += (s, e) => Application.OpenForms.OfType<frmDownloadProgress>().ToList().ForEach(f => f.Close());
                    timer.Start();
                    TestEnv.Find<Button>(form, "btnDownloadMelrefenService").PerformClick();
                }
                // Gives a download that was not cancelled two seconds to leave a setup behind
                // before the check.
                System.DateTime end = System.DateTime.Now.AddSeconds(2);
                TestEnv.WaitFor(() => System.DateTime.Now > end);
                Assert.Empty(tools.GetAllLocalServiceSetups(Application.StartupPath));
            }
            finally
            {
                if (Directory.Exists(SetupFiles2)) Directory.Delete(SetupFiles2, true);
            }
        }

        [Fact]
        public void NewServerDialogWithNoSetupSaysSo()
        {
            using (frmNyMelrefenService form = new frmNyMelrefenService(21600, 1650, tools.GetAllLocalServiceSetups(Application.StartupPath)))
            {
                form.Show();
                TestEnv.Find<Button>(form, "btnInstallere").PerformClick();
                // No local setups exist here, so installing must stop with this message.
                Assert.Equal("Ingen serviceversjon er valgt", TestEnv.Find<Label>(form, "lblInstallStatus").Text);
            }
        }
    }
}

/*
 * Drives Oppdatering's Form1 and its helper classes against Melrefen folders built on disk, with
 * the release list, release.xml and zips served through the UpdateServer program and, in one test,
 * a MelrefenService process on a free port. MelrefenFolder builds the folder and makes it the
 * current directory before Form1 or SystemInfo is created, and Dispose moves back after each test.
 * Release and ReleaseList write the files the server hands out, Open shows the form, and Upgrade
 * clicks Oppdater and then waits on the status line that StatusLine reads from pnlCheckList, next
 * to the rows that Rows returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using Oppdatering;
using Xunit;

namespace Melrefen.Tests
{
    /// <summary>Oppdatering.exe on Melrefen folders the tests make, its release list served by the update stand-in.</summary>
    [Collection("Melrefen")]
    public class OppdateringTests : IDisposable
    {
        /// <summary>
        /// Captured when xUnit builds the instance for a test, before MelrefenFolder moves the
        /// current directory; that directory is process-wide, which is why the class sits in a
        /// named collection, whose tests xUnit does not run in parallel.
        /// </summary>
        private readonly string workingFolder = Directory.GetCurrentDirectory();

        public void Dispose()
        {
            // xUnit calls Dispose after every test, so the next test starts from the original
            // directory even when this one failed after MelrefenFolder moved it.
            Directory.SetCurrentDirectory(workingFolder);
        }

        /// <summary>Makes a Melrefen folder and works from it: skw.exe names the RDM version, basidata.dat holds the revision.</summary>
        private static string MelrefenFolder(string rdmMarker, short revision, string sscfg)
        {
            string dir = TestEnv.NewFolder("melrefen");
            Directory.CreateDirectory(Path.Combine(dir, "data"));
            string skw = Path.Combine(dir, "skw.exe");
            // skw.exe is only text that begins with MZ and names the marker; tests pass rdm6.dll
            // or ss_rdm10.dbd here, and the fixed last-write time is what
            // StartShowsInstalledVersionReleasesAndChecklist expects to see in lblInstalled.
            File.WriteAllText(skw, "MZ " + rdmMarker);
            File.SetLastWriteTime(skw, new DateTime(2026, 1, 1));
            byte[] dbd = new byte[16];
            BitConverter.GetBytes((short)100).CopyTo(dbd, 6);
            File.WriteAllBytes(Path.Combine(dir, "data", "ss.dbd"), dbd);
            byte[] basidata = new byte[120];
            // BitConverter writes in the machine's byte order (little-endian on x86 and x64), so a
            // revision such as 11364 lands as two bytes at offsets 110 and 111 of the 120-byte
            // file, with all other bytes zero.
            BitConverter.GetBytes(revision).CopyTo(basidata, 110);
            File.WriteAllBytes(Path.Combine(dir, "data", "basidata.dat"), basidata);
            File.WriteAllText(Path.Combine(dir, "SS.cfg"), sscfg);
            // readme.txt holds "gammel" and is the file every release zip replaces, so tests read
            // it afterwards to see whether the files were updated.
            File.WriteAllText(Path.Combine(dir, "readme.txt"), "gammel");
            Directory.SetCurrentDirectory(dir);
            return dir;
        }

        /// <summary>One Release entry, its XML and zip served by the update stand-in.</summary>
        private static string Release(string name, string dbversion, string date, int rdm, string minimumdb = "1.3.0", string extra = "")
        {
            TestEnv.UpdateServer();
            // Each release gets its own folder, so when a list holds several releases, their
            // release.xml and Melrefen.zip files do not overwrite each other.
            string folder = Guid.NewGuid().ToString("N");
            string dir = Directory.CreateDirectory(Path.Combine(TestEnv.UpdateData, "UpdateServer", folder)).FullName;
            File.WriteAllText(Path.Combine(dir, "release.xml"), "<Release><exeversion>" + dbversion + "</exeversion><dbversion>" + dbversion
                + "</dbversion><date>" + date + "</date><rdm>" + rdm + "</rdm></Release>");
            // The zip holds readme.txt with "ny " plus the release name, and sub/ny.txt, so a test
            // can tell that files were replaced and that a subfolder was created.
            TestEnv.Zip(Path.Combine(dir, "Melrefen.zip"), "readme.txt", "ny " + name, "sub/ny.txt", "ny");
            // The path /UpdateServer/<folder>/... matches none of the .php names the UpdateServer
            // program answers, so it takes its plain-file branch and serves the file at that same
            // relative path under its data folder.
            string url = "http://update.vendor.example/UpdateServer/" + folder + "/";
            // The returned text is one Release entry for the list: name, zip and xml URLs,
            // minimumdb, and then any extra raw XML, such as a beta element.
            return "<Release><name>" + name + "</name><zip>" + url + "Melrefen.zip</zip><xml>" + url + "release.xml</xml><minimumdb>" + minimumdb + "</minimumdb>" + extra + "</Release>";
        }

        private static string ReleaseList(params string[] releases)
        {
            string xml = "<MelrefenUpdate>" + string.Concat(releases) + "</MelrefenUpdate>";
            // The list is written as MelrefenUpdate.xml beside the release folders, replacing any
            // earlier list; the same text is returned so a test can hand it straight to
            // MelrefenReleases without going through HTTP.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(TestEnv.UpdateData, "UpdateServer")).FullName, "MelrefenUpdate.xml"), xml);
            return xml;
        }

        private static Form1 Open()
        {
            Form1 form = new Form1();
            // Show rather than ShowDialog, so the call returns and the test can work the controls;
            // callers dispose the form through using.
            form.Show();
            return form;
        }

        private static CheckListItem[] Rows(Form1 form)
        {
            // Only CheckListItem children count as rows; the status line is another control in the
            // same panel.
            return TestEnv.Find<Panel>(form, "pnlCheckList").Controls.OfType<CheckListItem>().ToArray();
        }

        private static string StatusLine(Form1 form)
        {
            Panel panel = TestEnv.Find<Panel>(form, "pnlCheckList");
            return panel.Controls[panel.Controls.Count - 1].Text;
        }

        /// <summary>Presses Oppdater and waits until every row completed or one failed.</summary>
        private static void Upgrade(Form1 form)
        {
            TestEnv.Find<Button>(form, "btnOppdater").PerformClick();
            // The wait ends once the status line has any text, which happens both after a finished
            // run and after an interrupted one.
            TestEnv.WaitFor(() => StatusLine(form) != "");
        }

        [Fact]
        public void StartShowsInstalledVersionReleasesAndChecklist()
        {
            MelrefenFolder("rdm6.dll", 11364, "dbmodus=local");
            // The three releases carry rising minimumdb values of 1.3.0, 1.3.64 and 1.4.0.
            ReleaseList(
                Release("Melrefen 1.3c", "1.3.64", "01.12.2026 12:00", 6, "1.3.0"),
                Release("Melrefen 1.4", "1.4.10", "01.06.2026 12:00", 6, "1.3.64"),
                Release("Melrefen 1.5", "1.5.0", "01.06.2026 12:00", 6, "1.4.0"));

            using (Form1 form = Open())
            {
                Assert.StartsWith("Installert: Melrefen 1.3c (versjon 1.3, 01.01.2026)", TestEnv.Find<Label>(form, "lblInstalled").Text);
                ComboBox releases = TestEnv.Find<ComboBox>(form, "cbReleases");
                // Only 1.3c and 1.4 are expected in the list; 1.5, whose minimumdb is 1.4.0, is
                // not offered.
                Assert.Equal(new[] { "Melrefen 1.3c", "Melrefen 1.4" }, releases.Items.Cast<object>().Select(r => r.ToString()));
                Assert.Equal("Melrefen 1.3c", releases.SelectedItem.ToString());
                Assert.Equal(new[] { "Laster ned og pakker ut", "Ser etter åpne filer", "Oppdaterer filer" }, Rows(form).Select(r => r.Header));

                // Choosing 1.4, whose dbversion is 1.4.10, is expected to add the backup and
                // database rows and a description saying the database must be upgraded.
                releases.SelectedIndex = 1;
                Assert.Equal("Du har valgt oppgradering til Melrefen 1.4", TestEnv.Find<Label>(form, "lblHeader").Text);
                Assert.StartsWith("Denne versjonen krever at databasen oppdateres.", TestEnv.Find<TextBox>(form, "txtDescription").Text);
                Assert.Equal(new[] { "Laster ned og pakker ut", "Tar backup av Cordelmappe", "Ser etter åpne filer", "Oppdaterer filer", "Oppdaterer database" },
                    Rows(form).Select(r => r.Header));
                Assert.True(TestEnv.Find<Button>(form, "btnOppdater").Enabled);
            }
        }

        [Fact]
        public void UpgradeReplacesTheFiles()
        {
            string dir = MelrefenFolder("rdm6.dll", 11364, "dbmodus=local");
            ReleaseList(Release("Melrefen 1.3c", "1.3.64", "01.12.2026 12:00", 6));

            using (Form1 form = Open())
            {
                Upgrade(form);
                // The header passed as the message names the row that did not complete.
                Assert.All(Rows(form), r => Assert.True(r.Completed, r.Header));
                Assert.Equal("Oppdateringen er fullført.", StatusLine(form));
            }
            // Checked after the form is disposed: readme.txt must now hold the zip's text, and
            // sub/ny.txt must exist.
            Assert.Equal("ny Melrefen 1.3c", File.ReadAllText(Path.Combine(dir, "readme.txt")));
            Assert.True(File.Exists(Path.Combine(dir, "sub", "ny.txt")));
        }

        [Fact]
        public void ReleasesAreTrimmedHiddenAndMarked()
        {
            MelrefenFolder("rdm6.dll", 11364, "dbmodus=local");
            string xml = ReleaseList(
                Release("Melrefen 1.3a", "1.3.32", "01.06.2025 12:00", 6),
                Release("Melrefen 1.3c", "1.3.64", "01.06.2025 12:00", 6),
                Release("Melrefen 1.4 beta", "1.4.20", "01.06.2026 12:00", 6, "1.3.0", "<beta>ja</beta>"),
                Release("Melrefen 1.4", "1.4.10", "01.06.2026 12:00", 6),
                Release("Melrefen 1.5", "1.5.0", "01.06.2026 12:00", 6, "1.3.64"),
                Release("Melrefen 1.5 RDM", "1.5.0", "01.06.2026 12:00", 10),
                Release("Melrefen 1.6", "1.6.0", "01.06.2026 12:00", 6, "1.4.0"));
            SystemInfo sysinfo = new SystemInfo();
            MelrefenVersion installed = new MelrefenVersion();
            // The installed version is read from the folder before it is handed to
            // MelrefenReleases along with the XML.
            installed.CheckInstalledVersion(sysinfo);

            MelrefenReleases releases = new MelrefenReleases(xml, sysinfo, installed);

            var items = releases.Items.ToDictionary(r => r.Name);
            // Expected: 1.3a, 1.5 RDM (rdm 10) and 1.6 (minimumdb 1.4.0) are left out and
            // MoreAvailable is set; 1.3c stays but cannot be upgraded to; the beta and 1.4 are
            // hidden; 1.5 is shown and needs a database upgrade but no server upgrade.
            Assert.Equal(new[] { "Melrefen 1.3c", "Melrefen 1.4 beta", "Melrefen 1.4", "Melrefen 1.5" }, releases.Items.Select(r => r.Name));
            Assert.True(releases.MoreAvailable);
            Assert.False(items["Melrefen 1.3c"].Upgradeable);
            Assert.True(items["Melrefen 1.4 beta"].Hidden);
            Assert.True(items["Melrefen 1.4"].Hidden);
            Assert.False(items["Melrefen 1.5"].Hidden);
            Assert.True(items["Melrefen 1.5"].Upgradeable);
            Assert.True(items["Melrefen 1.5"].NeedDBUpgrade);
            Assert.False(items["Melrefen 1.5"].NeedServerUpgrade);
        }

        [Fact]
        public void RdmTenInstallationReadsTheServerAndUpgradesItsDatabase()
        {
            int port = FreePort();
            // Arguments are the port, held revision 11364 and program revision 12047;
            // UseShellExecute must be false for standard output to be redirected.
            using (Process server = Process.Start(new ProcessStartInfo("mono", "\"" + TestEnv.Exe("stubs/MelrefenService", "MelrefenService") + "\" " + port + " 11364 12047")
            { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                try
                {
                    // The program prints its "Lytter på port" line only after listener.Start, so
                    // reading that line waits until the port accepts connections.
                    server.StandardOutput.ReadLine();
                    MelrefenFolder("ss_rdm10.dbd", 0, "dbmodus=local\nlockname=localhost:21553\ncordelserverport=" + port + "\n");
                    ReleaseList(Release("Melrefen 2.0", "2.0.47", "01.06.2026 12:00", 10, "1.3.0"));

                    using (Form1 form = Open())
                    using (Timer timer = new Timer { Interval = 100 })
                    {
                        Assert.StartsWith("Installert: Melrefen 1.3c", TestEnv.Find<Label>(form, "lblInstalled").Text);
                        Assert.Equal(new[] { "Laster ned og pakker ut", "Tar backup av Cordelmappe", "Ser etter åpne filer", "Oppdaterer filer",
                            "Oppdaterer MelrefenServer", "Oppdaterer database" }, Rows(form).Select(r => r.Header));

                        // No server is known: the server step asks, and the host with its port is chosen.
                        timer.Tick += (s, e) =>
                        {
                            // The timer ticks on the UI thread every 100 ms and does nothing until
                            // the server browser form is open.
                            MelrefenServerBrowser browser = Application.OpenForms.OfType<MelrefenServerBrowser>().FirstOrDefault();
                            if (browser == null) return;
                            // Stopped first so that the browser is answered only once.
                            timer.Stop();
                            TestEnv.Find<RadioButton>(browser, "hostRadioButton").Checked = true;
                            TestEnv.Find<NumericUpDown>(browser, "msgNumericUpDown").Value = port;
                            TestEnv.Find<Button>(browser, "okButton").PerformClick();
                        };
                        timer.Start();
                        Upgrade(form);

                        Assert.All(Rows(form), r => Assert.True(r.Completed, r.Header + ": " + r.Text));
                        // "Bygger nokler" is the third and last MSG_UPGRADE_BEGINTASK string the
                        // MelrefenService program sends before MSG_UPGRADE_COMPLETED.
                        Assert.Equal("Bygger nokler", Rows(form).Last().Text);
                    }
                    MelrefenServer melrefenServer = new MelrefenServer { Hostname = "localhost", MSGPort = port };
                    // During the upgrade, the service program set its held revision from 11364 to
                    // 12047 and keeps it in memory across connections, so a fresh MSG_GETDBVERSION
                    // on a new connection is expected to return 12047.
                    Assert.Equal(12047, melrefenServer.GetServerVersion());
                }
                finally
                {
                    // Killed in finally because the service's accept loop never ends by itself.
                    server.Kill();
                }
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the OS pick a free port; stopping the listener frees that port so the
            // service process can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>A multi-user folder whose lock manager (the lmclear stand-in) lists these users.</summary>
        private static string MultiUserFolder(params string[] users)
        {
            // The lock host uses the reserved .invalid domain, which never resolves; the copied
            // lmclear.exe looks only at its -a argument and the users file.
            string dir = MelrefenFolder("rdm6.dll", 11364, "dbmodus=nc\nlockname=lockhost.invalid:1523\n");
            // Copied into the folder because lmclear reads lmclear.users from its own exe folder.
            File.Copy(TestEnv.Exe("stubs/lmclear", "lmclear"), Path.Combine(dir, "lmclear.exe"));
            File.WriteAllLines(Path.Combine(dir, "lmclear.users"), users);
            return dir;
        }

        [Fact]
        public void UsersAreReadFromTheLockManager()
        {
            // Each line of the users file becomes a "name: connected" line from lmclear; the test
            // expects anna and per, without the sswork_ prefix and without lmclear0.
            string dir = MultiUserFolder("sswork_anna", "lmclear0", "per");
            SystemInfo sysinfo = new SystemInfo();
            Assert.Equal(new[] { "anna", "per" }, sysinfo.Users);

            // An empty file makes lmclear print only its header lines; GetUsers reads the users
            // again, and the list is expected to be empty.
            File.WriteAllText(Path.Combine(dir, "lmclear.users"), "");
            sysinfo.GetUsers();
            Assert.Empty(sysinfo.Users);
        }

        [Fact]
        public void UpgradeStopsWhileUsersAreLoggedIn()
        {
            string dir = MultiUserFolder("sswork_anna");
            ReleaseList(Release("Melrefen 1.3c", "1.3.64", "01.12.2026 12:00", 6));

            using (Form1 form = Open())
            {
                // In this multi-user folder, the users check is expected as the second row.
                Assert.Equal(new[] { "Laster ned og pakker ut", "Sjekker om alle brukerne er logget ut", "Ser etter åpne filer", "Oppdaterer filer" },
                    Rows(form).Select(r => r.Header));
                Upgrade(form);
                CheckListItem[] rows = Rows(form);
                Assert.True(rows[1].Failed);
                Assert.Equal("Pålogget: anna", rows[1].Text);
                // The third row stays untouched, so the run is expected to stop at the first
                // failed step.
                Assert.False(rows[2].Completed || rows[2].Failed);
                Assert.Equal("Oppdateringen ble avbrutt.", StatusLine(form));
            }
            // readme.txt still holds "gammel", so no files were replaced.
            Assert.Equal("gammel", File.ReadAllText(Path.Combine(dir, "readme.txt")));
        }

        [Fact]
        public void TwoPartProgramVersionIsRaisedToTheDatabaseVersion()
        {
            string dir = MelrefenFolder("rdm6.dll", 11364, "dbmodus=local");
            // The text skw.exe is removed so that a real assembly can be saved under that name.
            File.Delete(Path.Combine(dir, "skw.exe"));
            var skw = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("skw"), System.Reflection.Emit.AssemblyBuilderAccess.Save, dir);
            skw.SetCustomAttribute(new System.Reflection.Emit.CustomAttributeBuilder(typeof(AssemblyFileVersionAttribute).GetConstructor(new[] { typeof(string) }), new object[] { "1.2" }));
            // DefineVersionInfoResource builds the unmanaged version resource from the assembly's
            // attributes, so the saved skw.exe reports file version 1.2 in its version info.
            skw.DefineVersionInfoResource();
            skw.DefineDynamicModule("skw.exe", "skw.exe");
            skw.Save("skw.exe");

            MelrefenVersion installed = new MelrefenVersion();
            installed.CheckInstalledVersion(new SystemInfo());
            // The two-part 1.2 is expected to come back as 1.3 for this folder, whose basidata.dat
            // holds revision 11364.
            Assert.Equal(new Version(1, 3), installed.ExeVersion);
        }

        [Fact]
        public void MessagePortCarriesNonAsciiAndLongStrings()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            MelrefenServer server = new MelrefenServer { Hostname = "localhost", MSGPort = ((IPEndPoint)listener.LocalEndpoint).Port };
            // Connect can succeed before AcceptTcpClient because the OS completes the handshake
            // into the listener's backlog.
            Assert.True(server.Connect());
            using (TcpClient peer = listener.AcceptTcpClient())
            {
                NetworkStream stream = peer.GetStream();
                // Stream.Read may return fewer bytes than asked for, so the helper keeps reading
                // until count bytes have arrived.
                Func<int, byte[]> read = count =>
                {
                    byte[] data = new byte[count];
                    for (int n = 0; n < count; n += stream.Read(data, n, count - n)) { }
                    return data;
                };
                // "Kjøkken" has 7 characters but 8 UTF-8 bytes, since ø takes two, so the
                // big-endian length must count bytes for the decoded text to match.
                server.WriteString("Kjøkken");
                int length = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(read(4), 0));
                Assert.Equal("Kjøkken", System.Text.Encoding.UTF8.GetString(read(length)));

                // HostToNetworkOrder makes the length big-endian; 40000 is above Int16.MaxValue
                // (32767), and 40000 zero bytes decode to 40000 characters.
                stream.Write(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(40000)), 0, 4);
                stream.Write(new byte[40000], 0, 40000);
                Assert.Equal(40000, server.ReadString().Length);
            }
            server.Dispose();
            listener.Stop();
        }

        [Fact]
        public void PathsCompareWithoutCaseOrTrailingSeparator()
        {
            Assert.True(Tools.ComparePaths(new Uri("/srv/Melrefen/"), new Uri("/srv/melrefen")));
            // Case and a trailing separator are expected to be ignored, but a longer last segment
            // (melrefen2) must still differ.
            Assert.False(Tools.ComparePaths(new Uri("/srv/melrefen2"), new Uri("/srv/melrefen")));
        }

        [Fact]
        public void EmptyDirectoryLeavesTheFolderEmpty()
        {
            DirectoryInfo dir = new DirectoryInfo(TestEnv.NewFolder("empty"));
            File.WriteAllText(Path.Combine(dir.FullName, "a.txt"), "a");
            Directory.CreateDirectory(Path.Combine(dir.FullName, "sub", "deeper"));
            // The folder itself must remain, while the file and the nested sub/deeper folders go.
            Tools.EmptyDirectory(dir);
            Assert.True(dir.Exists);
            Assert.Empty(dir.GetFileSystemInfos());
        }
    }
}

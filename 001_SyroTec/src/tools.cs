/*
 * Static helpers for installing, upgrading and inspecting service instances on this machine.
 * Installed instances are found by scanning the Services registry key for an ImagePath containing
 * MelrefenService.exe. Their settings are string values in each service's Parameters key, written
 * by WriteRegistrySettings and read back by GetServiceParam. Packages are listed and downloaded
 * over HTTP, unpacked with DotNetZip and described by a VersionInfo.xml in each local setup
 * folder. They are registered with Installutil, after which SetServiceParameter appends the
 * service name to the command line. Depending on the method, a failure gives a false or null
 * result, a message box, or a console line followed by ending the process with -1.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic; //for List
using System.Diagnostics; //for Process
using System.IO;
using System.Net; //for WebClient
using System.Security;
using System.ServiceProcess;
using System.Windows.Forms;
using VAkos;
using SyroTec.Models;
using Ionic.Zip;  // zip library DotNetZip

namespace SyroTec
{
    class tools
    {
        /// <summary>
        /// InstallService appends Installutil to this string directly, so it is expected to end
        /// with a path separator.
        /// </summary>
        public static readonly string _RuntimePath = System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory();
        /// <summary>
        /// Fallback location under Registry.CurrentConfig that OpenParametersKey tries when the
        /// service has no Parameters subkey.
        /// </summary>
        public const string _RegRootPath = "Software\\Melrefen\\Servers";
        public const string _RegAppPath = "Software\\Melrefen\\ServerInstall";
        public const string _RegServicesPath= @"SYSTEM\CurrentControlSet\services";
        public static List<cServers> ListInstalledServers()
        {
            List<cServers> l = new List<cServers>();
            // Instances are found by their executable rather than by name, because InstallService
            // registers each one under a name the caller chooses.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services"))
            {
                foreach (string k in key.GetSubKeyNames())
                {
                    // A service whose key cannot be read raises SecurityException and is skipped
                    // silently, so the list holds only readable instances.
                    try
                    {
                        using (RegistryKey subkey = key.OpenSubKey(k))
                        {
                            string imgPath = (string)subkey.GetValue("ImagePath");
                            if (!string.IsNullOrEmpty(imgPath) && imgPath.Contains("MelrefenService.exe"))
                            {
                                try
                                {
                                    l.Add(GetServiceParam(k));
                                }
                                catch (NullReferenceException ex)
                                {
                                    // A NullReferenceException while reading parameters is
                                    // rethrown with the service name attached, which aborts the
                                    // whole scan.
                                    throw new Exception("Nullreference ved lesing av service: " + k, ex);
                                }
                            }
                        }
                    }
                    catch (SecurityException)
                    {

                    }
                }
            }
            return l;
        }

        public static RegistryKey OpenServiceKey(string serviceName)
        {
            // Returns a read-only key, or null when the service is not registered; the caller must
            // dispose it.
            return Registry.LocalMachine.OpenSubKey(string.Format("SYSTEM\\CurrentControlSet\\Services\\{0}", serviceName));
        }

        public static RegistryKey OpenParametersKey(string serviceName, bool writeable)
        {
            // Tries the standard Parameters subkey first. If that is missing, it tries
            // _RegRootPath\serviceName under the CurrentConfig hive, and returns null when neither
            // exists.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(
                string.Format("SYSTEM\\CurrentControlSet\\Services\\{0}\\Parameters", serviceName), writeable);
            if (key == null)
            {
                key = Registry.CurrentConfig.OpenSubKey(string.Format("{0}\\{1}", _RegRootPath, serviceName), writeable);                  
            }
            return key;
        }

        public static RegistryKey CreateParametersKey(string serviceName)
        {
            RegistryKey key = OpenParametersKey(serviceName, true);
            // Creates the Parameters subkey only for a service that is already registered, so
            // InstallService must run first; otherwise the result is null.
            if (key == null && ServiceExists(serviceName))
            {
                key =
                    Registry.LocalMachine.CreateSubKey(string.Format("SYSTEM\\CurrentControlSet\\Services\\{0}\\Parameters",
                                                                     serviceName));
            }
            return key;
        }

        public static bool ServiceExists(string serviceName)
        {
            using (var key = OpenServiceKey(serviceName))
            {
                return key != null;
            }
        }

        public static cServers GetServiceParam(string _srvName)
        {
            // Starting each string as empty means callers never see null here, even when no
            // Parameters key exists. In that case ports and versions stay 0 and ServiceStatus
            // stays empty.
            cServers srv = new cServers
            {
                                Navn = _srvName,
                                DbPath = string.Empty,
                                DocumentRootPath = string.Empty,
                                Installdir = string.Empty,
                                ServerVersion = string.Empty,
                                ServiceStatus = string.Empty

            };
            srv.Navn = _srvName;

            using (RegistryKey kServer = tools.OpenParametersKey(_srvName, false))
            {
                if (kServer != null)
                {
                    // WriteRegistrySettings stores every value as a string, so each number is read
                    // through ToString and TryParse. A missing or non-numeric value, such as
                    // TFServerPort "abc", becomes 0.
                    srv.DbPath = kServer.GetValue("DatabasePath")?.ToString() ?? string.Empty;
                    srv.DocumentRootPath = kServer.GetValue("DocumentRootPath", "")?.ToString() ?? string.Empty;

                    int tfPort;
                    srv.TfPort = int.TryParse(kServer.GetValue("TFServerPort", 0).ToString(), out tfPort) ? tfPort : 0;
                    int msgPort;
                    srv.MsgPort = int.TryParse(kServer.GetValue("MessageServerPort", 0).ToString(), out msgPort) ? msgPort : 0;
                    int logglevel;
                    srv.Logglevel = int.TryParse(kServer.GetValue("Logglevel", 0).ToString(), out logglevel) ? logglevel : 0;
                    int dbv;
                    srv.DbVersion = int.TryParse(kServer.GetValue("DbVersion", 0).ToString(), out dbv) ? dbv : 0;
                    srv.ServiceStatus = CheckServiceStatus(_srvName); /* Sjekker service status */

                    // Installs made without an Installversion value count as "V.1".
                    srv.ServerVersion = kServer.GetValue("Installversion")?.ToString() ?? "V.1";

                    //GetServiceParam Versjon 2
                    if (srv.ServerVersion.Equals("V.2"))
                    {
                        int numsess;
                        srv.Numsessions = int.TryParse(kServer.GetValue("Numsessions", 0).ToString(), out numsess) ? numsess : 0;
                        // A missing Installdir yields "0", the string form of the default passed
                        // to GetValue.
                        srv.Installdir = kServer.GetValue("Installdir", 0).ToString();
                    }
                }
            }
            return srv;
        }
        /// <summary>
        /// Maps the service state to display text: Running gives "Kjører", Stopped gives "Stoppet",
        /// and any pending or paused state gives "Ukjent".
        /// </summary>
        public static string CheckServiceStatus(string name)
        {
            
            try
            {
                using (ServiceController sc = new ServiceController(name))
                {
                    switch (sc.Status)
                    {
                        case ServiceControllerStatus.Running:
                            return "Kjører";
                        case ServiceControllerStatus.Stopped:
                            return "Stoppet";
                        default:
                            return "Ukjent";
                    }
                }
            }
            catch (InvalidOperationException)
            {
                // ServiceController raises InvalidOperationException when Status is read for a
                // service that does not exist, and this is reported as not installed.
                return "Ikke installert";
            }
            catch (Exception)
            {
                return "Ukjent";
            }
        }
        public static string TrimServicePath(string imgPath)
        {
            // A quoted path ends at its closing quote, so spaces inside it are kept.
            var arr = imgPath.StartsWith("\"") ? imgPath.Substring(1).Split('"') : imgPath.Split(" ".ToCharArray());
            // Example: a quoted ImagePath "C:\A B\MelrefenService.exe" followed by inst1 yields
            // C:\A B, while an unquoted C:\Svc\MelrefenService.exe inst1 splits at the space and
            // yields C:\Svc. Trailing arguments have to be dropped because SetServiceParameter
            // appends the service name to ImagePath.
            var path = arr[0].TrimStart('"').TrimEnd('"');
            return Path.GetDirectoryName(path);
        }
        public static bool RestartService(string srvname)
        {
            bool r = true;
            try
            {
                using (ServiceController sc = new ServiceController(srvname))
                {
                    // Waits up to 5 seconds for the stop and 3 for the start. A timeout or any
                    // other failure in either step is shown in a message box and gives false;
                    // success is also announced in a message box.
                    TimeSpan timeout = TimeSpan.FromMilliseconds(5000);
                    sc.Stop();
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    timeout = TimeSpan.FromMilliseconds(3000);
                    sc.Start();
                    sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                    MessageBox.Show("Restart vellykket", "Restart status:");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Restart status:");
                r = false;
            }
            return r;
        }
        public static bool StartService(string srvname, bool runFromConsole = false)
        {
            var r = true;
            try
            {
                using (var sc = new ServiceController(srvname))
                {
                    // Waits up to 6 seconds for the Running state.
                    var timeout = TimeSpan.FromMilliseconds(6000);
                    sc.Start();
                    sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                }
            }
            catch (Exception ex)
            {
                // In console mode a failure ends the process with -1, so false is returned only on
                // the GUI path.
                if (runFromConsole)
                {
                    Console.WriteLine("FEIL: " + ex.Message);
                    Environment.Exit(-1);
                }
                else
                {
                    MessageBox.Show(ex.Message);
                    r = false;
                }
            }
            return r;

        }
        public static bool StopService(string srvname)
        {
            var r = true;
            try
            {
                using (var sc = new ServiceController(srvname))
                {
                    // Follows the StartService pattern but always reports through a message box; a
                    // stop that does not finish within 5 seconds gives false.
                    var timeout = TimeSpan.FromMilliseconds(5000);
                    sc.Stop();
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                r = false;
            }
            return r;

        }
        public static string getServicePath(string _servName)
        {
            // Reads ImagePath from the service key and returns its folder through TrimServicePath,
            // or null when the service is not registered.
            using (RegistryKey kServer = OpenServiceKey(_servName))
            {
                if (kServer != null)
                {
                    var fullname = kServer.GetValue("ImagePath", "").ToString();
                    return TrimServicePath(fullname);
                }
                else
                    return null;

            }
        }
        public static bool PrepareLocalPath(string LocalPath)
        {
            var r = true;
            // Returns false only when the folder was missing and could not be created; an existing
            // folder is left as it is.
            if (!System.IO.Directory.Exists(LocalPath))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(LocalPath);
                }
                catch (Exception)
                {

                    r = false;
                }
            }
            return r;
        }
        public static bool WriteVersionInfo(Models.InstallItem Item)
        {
            var r = true;
            // The section name follows Item.Type, but GetLocalServiceSetups reads only the Service
            // section, so only service items written here are found again later.
            var filename = Item.LocalPath + "\\VersionInfo.xml";
            string type = (Item.Type == VersionType.Melrefen) ? "Melrefen" : "Service";
            try
            {
                Xmlconfig xconfig = new Xmlconfig(filename, true);
                xconfig.Settings[type]["dbVersion"].Value = Item.dbVersion;
                xconfig.Settings[type]["MelrefenVersion"].Value = Item.MelrefenVersion;
                xconfig.Settings[type]["Release"].Value = Item.Release;
                xconfig.Settings[type]["ServiceVersion"].Value = Item.ServiceVersion.ToString();
                // bool.ToString writes True or False, the form Convert.ToBoolean accepts when
                // GetLocalServiceSetups reads the value back.
                xconfig.Settings[type]["Beta"].Value = Item.Beta.ToString();
                xconfig.Commit();
            }
            catch (Exception)
            {
                r = false;
            }
            return r;
        }
        //list alle tilgjenglige versioner
        public static List<Models.InstallItem> GetAllLocalServiceSetups(string directory)
        {
            // Scans only immediate subfolders whose name contains setupfiles in any letter case,
            // and appends their setups in directory listing order.
            string[] dirs = System.IO.Directory.GetDirectories(directory);
            List<Models.InstallItem> il = new List<Models.InstallItem>();
            foreach (var item in dirs)
            {
                var k = item.Split('\\');
                var dir = k[k.Length - 1];
                if (dir.ToLower().Contains("setupfiles"))
                {
                    var r = GetLocalServiceSetups(Path.Combine(directory, dir));
                    il.AddRange(r);
                }
            }
            return il;
        }
        public static List<Models.InstallItem> GetLocalServiceSetups(string LocalPath)
        {
            List<Models.InstallItem> list = new List<Models.InstallItem>();
            // Creates LocalPath if it is missing, so GetDirectories below does not fail on a fresh
            // machine; an empty folder yields an empty list.
            PrepareLocalPath(LocalPath);

            var dirs = System.IO.Directory.GetDirectories(LocalPath);
            foreach (var dir in dirs)
            {
                if (dir != "." && dir != "..")
                {
                    // GetDirectories already returns each subfolder with LocalPath in front. When
                    // that path is rooted, Path.Combine keeps only the rooted part, so this points
                    // inside the subfolder.
                    var filename2 = Path.Combine(LocalPath, dir, "VersionInfo.xml");
                    if (File.Exists(filename2))
                    {
                        Xmlconfig xconfig = new Xmlconfig(filename2, false);
                        string type = "Service";
                        Models.InstallItem r = new Models.InstallItem();
                        r.dbVersion = xconfig.Settings[type]["dbVersion"].Value;
                        r.MelrefenVersion = xconfig.Settings[type]["MelrefenVersion"].Value;
                        r.Release = xconfig.Settings[type]["Release"].Value;
                        // ServiceVersion and Beta are read only when ServiceVersion is present;
                        // otherwise they keep 0 and false.
                        if (xconfig.Settings[type]["ServiceVersion"].Value.Length > 0)
                        {
                            r.ServiceVersion = Convert.ToInt32(xconfig.Settings[type]["ServiceVersion"].Value);
                            r.Beta = Convert.ToBoolean(xconfig.Settings[type]["Beta"].Value);
                        }
                        r.LocalPath = System.IO.Path.Combine(LocalPath, dir);

                        list.Add(r);
                        xconfig.Dispose();
                    }
                }
            }
            return list;
        }
        public static bool CopyServiceToFolder(string targetPath, string srcPath)
        {
            try
            {
                // A missing archive gives false. Entries are extracted one at a time, overwriting
                // existing files without asking, and only ZipException is caught and shown.
                if (File.Exists(srcPath))
                {
                    using (ZipFile zfile = ZipFile.Read(srcPath))
                    {
                        foreach (ZipEntry e in zfile)
                        {
                            e.Extract(targetPath, ExtractExistingFileAction.OverwriteSilently);
                        }
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (ZipException ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        public static bool EmptyDirectory(DirectoryInfo folder,bool silently)
        {
            var r = true;
            // Deletes the folder's files, then its subfolders recursively, but keeps the folder
            // itself. A failure on one item is recorded and the remaining items are still tried. A
            // folder that does not exist gives false.
            if (folder.Exists)
            {
                FileInfo[] files = folder.GetFiles();
                DirectoryInfo[] subFolders = folder.GetDirectories();
                foreach (FileInfo file in files)
                {
                    try
                    {
                        file.Delete();
                    }
                    catch (Exception ex)
                    {
                        r = false;
                        if (!silently)
                        {
                            MessageBox.Show("Klarte ikke å slette filen " + file.Name + ": " + ex.Message);
                        }
                    }
                }
                foreach (DirectoryInfo subFolder in subFolders)
                {
                    try
                    {
                        subFolder.Delete(true);
                    }
                    catch (Exception ex)
                    {
                        r = false;
                        if (!silently)
                        {
                            MessageBox.Show("Klarte ikke å slette mappen " + subFolder.Name + ": " + ex.Message);
                        }
                    }
                }
            }
            else
            {
                r = false;
            }
            return r;
        }
        public static bool WriteRegistrySettings(MelrefenServerSettings settings, Models.InstallItem item)
        {
            try
            {
                using (RegistryKey kServer = tools.CreateParametersKey(settings.ServiceName))
                {
                    // Every value, numbers included, is written as a string, which is why
                    // GetServiceParam parses with TryParse. Logglevel and DbVersion are reset to 0
                    // on every write.
                    kServer.SetValue("DatabasePath", settings.DatabasePath, RegistryValueKind.String);
                    kServer.SetValue("DocumentRootPath", settings.DocumentPath, RegistryValueKind.String);
                    kServer.SetValue("TFServerPort", settings.MelrefenPort.ToString(), RegistryValueKind.String);
                    kServer.SetValue("MessageServerPort", settings.ServerPort.ToString(), RegistryValueKind.String);
                    kServer.SetValue("Logglevel", "0", RegistryValueKind.String);
                    kServer.SetValue("DbVersion", "0", RegistryValueKind.String);
                    // Version-2 packages also get Installdir and Numsessions and are marked V.2,
                    // the marker GetServiceParam checks before reading those two values.
                    if (item.ServiceVersion == 2)
                    {
                        kServer.SetValue("Installversion", "V.2", RegistryValueKind.String);
                        kServer.SetValue("Installdir", settings.InstallPath, RegistryValueKind.String);
                        kServer.SetValue("Numsessions", settings.Sessions.ToString(), RegistryValueKind.String);
                    }
                    else
                    {
                        kServer.SetValue("Installversion", "V.1", RegistryValueKind.String);
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                // If CreateParametersKey returned null because the service is not registered, the
                // first SetValue throws and ends up here, giving false.
                Console.WriteLine("INFO: " + ex.Message);
                return false;
            }

        }
        public static void DownloadFile(string version, string _localPath, Models.InstallItem _item, string _user = null, string _pass = null)
        {
            // The package is selected by the item's dbVersion and ServiceVersion, passed as query
            // values.
            string _url = "http://update.vendor.example/MelrefenServer/DownloadServiceEx.php?dbver=" + _item.dbVersion + "&servicever=" + _item.ServiceVersion;
            using (WebClient wc = new WebClient())
            {
                // A null Proxy makes the request connect directly, bypassing any configured proxy.
                wc.Proxy = null;
                try
                {
                    // Credentials are attached only when both the user and the password are given.
                    if (_user != null && _pass != null)
                    {
                        wc.Credentials = new NetworkCredential(_user, _pass);
                    }
                    wc.DownloadFile(new Uri(_url), _localPath);
                }
                catch (UriFormatException ex)
                {
                    Console.WriteLine("FEIL: " + ex.Message);
                    Environment.Exit(-1);
                }
                catch (Exception ex)
                {
                    // Any download failure prints the reason and ends the process with -1, so this
                    // method returns only on success.
                    Console.WriteLine("FEIL: " + ex.Message);
                    Environment.Exit(-1);
                }
            }
        }
        public static int InstallService(string ServiceName, string ServicePath, bool runFromConsole = false)
        {
            int exitCode = 0;
            try
            {
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = _RuntimePath + "Installutil";
                    // Quotes are stripped from both inputs so that they cannot close the quoted
                    // arguments early, and null becomes empty. With name inst1 and path C:\Svc the
                    // arguments are "/name=inst1" /LogToConsole=false
                    // "C:\Svc\MelrefenService.exe".
                    process.StartInfo.Arguments = string.Format("\"/name={0}\" /LogToConsole=false \"{1}\\MelrefenService.exe\"",
                        (ServiceName ?? string.Empty).Replace("\"", string.Empty),
                        (ServicePath ?? string.Empty).Replace("\"", string.Empty));
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.Start();
                    // Blocks until Installutil finishes and returns its exit code. A failure to
                    // start it is handled below as in StartService, giving -1 in GUI mode.
                    process.WaitForExit();
                    exitCode = process.ExitCode;
                }
            }
            catch (Exception ex)
            {
                if (runFromConsole)
                {
                    Console.WriteLine("FEIL: " + ex.Message);
                    Environment.Exit(-1);
                }
                else
                {
                    MessageBox.Show(ex.Message);
                    exitCode = -1;
                }
            }
            return exitCode;
        }
        public static void SetServiceParameter(string serviceName)
        {
            // CreateSubKey opens the existing service key. The service name is added to ImagePath
            // after a space, and each call appends it again; TrimServicePath later strips such
            // arguments.
            using (RegistryKey subKey = Registry.LocalMachine.CreateSubKey(_RegServicesPath + "\\" + serviceName))
            {
                var fullname = subKey.GetValue("ImagePath", "").ToString();
                subKey.SetValue("ImagePath", string.Format("{0} {1}", fullname, serviceName));
            }
        }
        public static bool ExtractZip(string sourcePath, string destinationPath)
        {
            try
            {
                var r = false;
                // A missing archive gives false. Any failure while reading or extracting ends the
                // process with -1, so a value is returned only when no exception occurred.
                if (File.Exists(sourcePath))
                {
                    using (ZipFile zfile = ZipFile.Read(sourcePath))
                    {
                        zfile.ExtractAll(destinationPath, ExtractExistingFileAction.OverwriteSilently);
                        r = true;
                    }
                }
                return r;
            }
            catch (Exception ex)
            {
                Console.WriteLine("FEIL: " + ex.Message);
                Environment.Exit(-1);
            }
            return false;
        }

        public static List<Models.InstallItem> GetVersions(VersionType vt)
        {
            List<Models.InstallItem> versions = new List<Models.InstallItem>();
            using (WebClient wc = new WebClient())
            {
                wc.Proxy = null;
                try
                {
                    Stream s;
                    // Each VersionType has its own listing endpoint and root element, and any
                    // other type gives null. Any download or parse failure also gives null and is
                    // only printed to the console.
                    if (vt == VersionType.MelrefenService)
                    {
                        s = wc.OpenRead("http://update.vendor.example/MelrefenServer/GetAvailableServiceVersions.php?ver=2");
                    }
                    else if (vt == VersionType.Melrefen)
                    {
                        s = wc.OpenRead("http://update.vendor.example/MelrefenServer/GetAvailableMelrefenVersions.php");
                    }
                    else
                    {
                        return null;
                    }
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    using (s)
                        doc.Load(s);
                    System.Xml.XmlNodeList nodes;
                    if (vt == VersionType.MelrefenService)
                    {
                        nodes = doc.SelectNodes("/Services/Service");
                    }
                    else
                    {
                        nodes = doc.SelectNodes("/Cordels/Melrefen");
                    }
                    foreach (System.Xml.XmlNode item in nodes)
                    {
                        Models.InstallItem i = new Models.InstallItem();
                        i.Type = vt;
                        foreach (System.Xml.XmlNode node in item.ChildNodes)
                        {
                            // Element names are compared in lower case. Both version and release
                            // fill Release, cordelversion fills MelrefenVersion, and unknown
                            // elements are ignored.
                            switch (node.Name.ToLower())
                            {
                                case "dbversion":
                                    i.dbVersion = node.InnerText;
                                    break;
                                case "version":
                                case "release":
                                    i.Release = node.InnerText;
                                    break;
                                case "cordelversion":
                                    i.MelrefenVersion = node.InnerText;
                                    break;
                                case "beta":
                                    if(node.InnerText.Length > 0)
                                    {
                                        // Beta arrives as a number: "0" gives false and any other
                                        // number gives true; an empty value gives false.
                                        i.Beta = Convert.ToBoolean(Convert.ToInt16(node.InnerText));
                                    }
                                    else
                                    {
                                        i.Beta = false;
                                    }
                                    break;
                                case "serviceversion":
                                    if (node.InnerText.Length > 0)
                                    {
                                        i.ServiceVersion = Convert.ToInt32(node.InnerText);
                                    }
                                    else
                                    {
                                        // An empty serviceversion counts as 1, while an item with
                                        // no such element keeps 0.
                                        i.ServiceVersion = 1;
                                    }
                                    break;
                            }
                        }
                        versions.Add(i);
                    }
                    return versions;
                }
                catch (UriFormatException ex)
                {
                    Console.WriteLine("INFO: " + ex.Message);
                    return null;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("INFO: " + ex.Message);
                    return null;
                }
            }
        }
        public static string FormatDBVersion(int dbVersion)
        {
            // Both 0 and -1 show as 0.0.00; -1 is what cNetwork.GetServerVersion returns when it
            // cannot connect.
            if (dbVersion!=0 && dbVersion !=-1)
            {
                var dbv = dbVersion.ToString();
                var c = dbv.ToCharArray();
                // Drops the first digit and uses the next four, so 12345 gives 2.3.45; the number
                // needs at least five characters.
                return c[1] + "." + c[2] + "." + c[3] + c[4];
            }
            else
            {
                return "0.0.00";
            }
        }
    }
}

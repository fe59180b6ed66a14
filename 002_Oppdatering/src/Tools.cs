/*
 * Static helpers for the updater: user and trace messages, revision-to-Version parsing, HTTP
 * clients, admin checks, directory copy, empty and size, free disk space, Windows service status,
 * process detection by file description, path comparison and checks on whether a host is local.
 * Apart from ShowMessage, none of them touches the UI.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using System.Windows.Forms;

namespace Oppdatering
{
    /// <summary>
    /// Shared helpers for messages, versions, downloads and file work.
    /// </summary>
    public static class Tools
    {
        public static void ShowMessage(string text)
        {
            // Every message uses the updater's title as its caption.
            MessageBox.Show(text, "Oppdatering");
        }

        public static void DebugMessage(string text)
        {
            Trace.WriteLine(text);
        }

        /// <summary>
        /// Reads the revision as SyroTec's FormatDBVersion does: 11364 gives 1.3.64.
        /// </summary>
        public static Version ShortToVersion(short rev)
        {
            string s = rev.ToString();
            // The first digit is skipped, digits two and three become major and minor, and digits
            // four and five become the build; 12507 gives 2.5.7, and fewer than five digits makes
            // indexing throw.
            return new Version(s[1] - '0', s[2] - '0', int.Parse(s.Substring(3, 2)));
        }

        public static WebClient WebClient
        {
            // Each read builds a new client with no proxy and UTF-8 text, so each caller owns and
            // can dispose its own instance.
            get { return new WebClient { Proxy = null, Encoding = Encoding.UTF8 }; }
        }

        public static bool HasAdminRights()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        public static void EmptyDirectory(DirectoryInfo folder)
        {
            // Only the contents are removed; the folder itself is kept.
            foreach (FileInfo file in folder.GetFiles())
                file.Delete();
            foreach (DirectoryInfo subFolder in folder.GetDirectories())
                subFolder.Delete(true);
        }

        public static void CopyDirectory(DirectoryInfo source, DirectoryInfo target, bool overwrite)
        {
            // Create does nothing if the target exists; the method then recurses per subfolder,
            // and with overwrite false an existing target file makes CopyTo throw.
            target.Create();
            foreach (FileInfo file in source.GetFiles())
                file.CopyTo(Path.Combine(target.FullName, file.Name), overwrite);
            foreach (DirectoryInfo subFolder in source.GetDirectories())
                CopyDirectory(subFolder, new DirectoryInfo(Path.Combine(target.FullName, subFolder.Name)), overwrite);
        }

        public static long GetFreeDiskSpace(Uri path)
        {
            // Free space is taken from the drive holding the path; C:\Melrefen\Data is checked as
            // C:\.
            return new DriveInfo(Path.GetPathRoot(path.LocalPath)).AvailableFreeSpace;
        }

        public static long CalculateDiskSpace(DirectoryInfo folder)
        {
            long size = 0;
            // A folder that does not exist counts as 0 bytes; otherwise every file at every depth
            // is summed.
            if (folder.Exists)
                foreach (FileInfo file in folder.GetFiles("*", SearchOption.AllDirectories))
                    size += file.Length;
            return size;
        }

        public static bool ServiceRunning(string name)
        {
            // Any error, such as a service that is not installed, is logged and reported as not
            // running, so the caller cannot tell it apart from a stopped service.
            try
            {
                using (ServiceController sc = new ServiceController(name))
                    return sc.Status == ServiceControllerStatus.Running;
            }
            catch (Exception ex)
            {
                DebugMessage("Klarte ikke å lese status for " + name + ": " + ex.Message);
                return false;
            }
        }

        public static List<string> DetectProcessByDesc(string description)
        {
            List<string> names = new List<string>();
            foreach (Process p in Process.GetProcesses())
            {
                try
                {
                    // Reading MainModule can throw for processes this one may not inspect or that
                    // have exited; the catch below skips them.
                    string desc = p.MainModule.FileVersionInfo.FileDescription;
                    // The match is a case-insensitive substring test, and a name appears once per
                    // matching process, so duplicates are possible.
                    if (desc != null && desc.IndexOf(description, StringComparison.OrdinalIgnoreCase) >= 0)
                        names.Add(p.ProcessName);
                }
                catch (Exception)
                {
                    // Processes that may not be read are passed over.
                }
            }
            return names;
        }

        public static bool ComparePaths(Uri a, Uri b)
        {
            char[] separators = { '\\', '/' };
            // Trailing slashes are trimmed and case is ignored, so C:\Melrefen\ and c:/melrefen
            // are equal.
            return string.Equals(a.LocalPath.TrimEnd(separators), b.LocalPath.TrimEnd(separators), StringComparison.OrdinalIgnoreCase);
        }

        public static bool HostIsLocal(string host)
        {
            try
            {
                IPAddress[] local = Dns.GetHostAddresses(Dns.GetHostName());
                foreach (IPAddress a in Dns.GetHostAddresses(host))
                {
                    // A host counts as local if any of its addresses is loopback or one of this
                    // machine's own addresses; a lookup failure is logged and gives false.
                    if (IPAddress.IsLoopback(a) || Array.IndexOf(local, a) >= 0)
                        return true;
                }
            }
            catch (Exception ex)
            {
                DebugMessage("Klarte ikke å slå opp " + host + ": " + ex.Message);
            }
            return false;
        }
    }
}

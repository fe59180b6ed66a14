/*
 * Finds and, when needed, replaces the lock manager service that serves a configured host and
 * port. Check resolves the host in Name and decides whether it is this machine. If it is, Check
 * scans running Windows services for one whose port matches Socket and records that service, its
 * install folder and the IsRDM6 flag. Upgrade relies on that state: when IsRDM6 is set, it
 * uninstalls the recorded service, copies new binaries into the folder, writes a registry entry,
 * then installs and starts a new service. FindLocation turns a service name into its folder
 * through a WMI query.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Linq;
using System.ServiceProcess;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Management;
using Microsoft.Win32;

namespace Oppdatering
{
    public class LockManager
    {
        /// <summary>
        /// Holds "host" or "host:port"; Hostname and Socket both split it on ':'.
        /// </summary>
        private String m_name;
        private ServiceController m_service = null;
        /// <summary>
        /// Limits that Upgrade writes as DWORD values into the new registry entry.
        /// </summary>
        private int m_maxfiles = 400, m_maxqueues = 512, m_maxusers = 32;
        private DirectoryInfo m_location = null;
        private bool m_isLocal = false;
        /// <summary>
        /// When true, Upgrade reinstalls the service; when false, Upgrade returns OK at once. Check
        /// sets it for a local host and clears it only when the matching running service is found
        /// by its first name-prefix branch.
        /// </summary>
        private bool m_isRDM6 = false;

        public String Name { get { return m_name; } set { m_name = value; } }
        public ServiceController Service { get { return m_service; } }
        /// <summary>
        /// Text before the first ':', e.g. "srv01:1600" gives "srv01"; a null Name throws here.
        /// </summary>
        public String Hostname { get { return m_name.Split(':')[0]; } }
        public int Socket
        {
            get
            {
                try
                {
                    // Example: "srv01:1600" gives 1600 and "srv01" gives 1523. A ':' at index 0 is
                    // ignored, so the default stays.
                    int socket = 1523;
                    int ix = m_name.LastIndexOf(":");
                    if (ix > 0)
                    {

                        socket = Convert.ToInt32(m_name.Split(':')[1]);
                    }
                    return socket;
                }
                catch (Exception ex)
                {
                    // Any failure, such as a null Name or text like "srv01:abc", is logged and the
                    // default 1523 is returned.
                    Tools.DebugMessage("Klarte ikke lese LM portnummer fra konfigfil: " + ex.Message);
                    return 1523;
                }
            }
        }
        public int MaxFiles { get { return m_maxfiles; } }
        public int MaxQueues { get { return m_maxqueues; } }
        public int MaxUsers { get { return m_maxusers; } }
        public DirectoryInfo Location { get { return m_location; } }
        public Boolean IsLocal { get { return m_isLocal; } set { m_isLocal = value; } }
        public Boolean IsRDM6 { get { return m_isRDM6; } }

        public LockManager()
        {
        }

        public void Check()
        {
            // With no Name, nothing is checked and every field keeps its value.
            if (!String.IsNullOrEmpty(m_name))
            {
                try
                {
                    // The host counts as local when any resolved address is a loopback address or
                    // equals an address of this machine; the breaks stop at the first hit. A DNS
                    // failure is logged and leaves m_isLocal as it was.
                    IPAddress[] dnsA = Dns.GetHostAddresses(this.Hostname);
                    IPAddress[] localIP = Dns.GetHostAddresses(Dns.GetHostName());
                    foreach (IPAddress a in dnsA)
                    {
                        if (IPAddress.IsLoopback(a))
                        {
                            m_isLocal = true;
                            break;
                        }

                        foreach (IPAddress l in localIP)
                        {
                            if (a.Equals(l))
                            {
                                m_isLocal = true;
                                break;
                            }
                        }

                        if (m_isLocal) break;
                    }
                }
                catch (SocketException ex)
                {
                    Tools.DebugMessage("Feil ved tilkobling til LM: " + ex.Message);
                }

                if (m_isLocal)
                {
                    // Starts out true for a local host, so it stays true when no running service
                    // on the same port is found, and m_service and m_location then keep their
                    // previous values.
                    m_isRDM6 = true;
                    ServiceController[] services = ServiceController.GetServices();
                    foreach (ServiceController s in services)
                    {
                        if (s.ServiceName.StartsWith("RDM Embedded") && s.Status == ServiceControllerStatus.Running)
                        {
                            // The port is the text between the last ':' and the last ')', e.g. a
                            // name ending "(LockManager:1600)" gives 1600. A name without ':'
                            // counts as 1523, which matches the names Upgrade creates.
                            int socket = 1523;
                            int ix = s.ServiceName.LastIndexOf(":");
                            int ix2 = s.ServiceName.LastIndexOf(")");
                            if (ix > 0)
                            {
                                socket = Convert.ToInt32(s.ServiceName.Substring((ix + 1), ix2 - ix - 1));
                            }
                            // The first running service on the same port wins, and this branch
                            // marks it as needing no Upgrade.
                            if (this.Socket == socket)
                            {
                                m_isRDM6 = false;
                                m_location = FindLocation(s.ServiceName);
                                m_service = s;
                                return;
                            }
                        }
                        else if (s.ServiceName.StartsWith("LockManager") && s.Status == ServiceControllerStatus.Running)
                        {
                            // For these services the port comes from the registry rather than from
                            // the name, and a match leaves IsRDM6 set so that Upgrade replaces the
                            // service.
                            string subkeyName = string.Format("SYSTEM\\CurrentControlSet\\Services\\{0}\\Parameters", s.ServiceName);
                            string appPara;
                            // The port is the text after the last ":" in AppParameters. Without a
                            // ":", or without a Parameters key, it stays 1523.
                            using (RegistryKey rmKey = Registry.LocalMachine.OpenSubKey(subkeyName, false))
                                appPara = rmKey == null ? "" : (string)rmKey.GetValue("AppParameters", "");
                            int socket = 1523;
                            int ix = appPara.LastIndexOf(":");
                            if (ix > 0)
                            {
                                socket = Convert.ToInt32(appPara.Substring((ix + 1)));
                            }
                            if (this.Socket == socket)
                            {
                                m_isRDM6 = true;
                                m_location = FindLocation(s.ServiceName);
                                m_service = s;
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs Check to have run, since it uses m_service, m_location and IsRDM6. When a step
        /// inside the outer try throws, it logs and returns Error, and the steps already done are
        /// not undone.
        /// </summary>
        public Form1.ReturnCode Upgrade()
        {
            if (this.IsRDM6 == false) return Form1.ReturnCode.OK; //Already upgraded. Skip it.

            if (m_location == null)
            {
                // With no folder found, one named after the port is made, e.g. C:\LockManager1600.
                // This runs outside the try, so a failure here reaches the caller instead of
                // returning Error.
                m_location = new DirectoryInfo("C:\\LockManager" + this.Socket);
                m_location.Create();
            }

            try
            {
                try
                {
                    // Removes the recorded service; a failure is only logged, and the install
                    // still goes ahead.
                    ServiceInstaller si = new ServiceInstaller();
                    si.ServiceName = m_service.ServiceName;
                    si.Context = new InstallContext();
                    si.Uninstall(null);
                }
                catch (Exception ex)
                {
                    Tools.DebugMessage("Feil ved sletting av gammel LM: " + ex.Message);
                }

                // Clears the folder before the copy; any file that cannot be deleted is skipped
                // silently.
                foreach (FileInfo f in m_location.GetFiles())
                {
                    try
                    {
                        f.Delete();
                    }
                    catch { }
                }

                // All three files come from the working directory; a missing one makes CopyTo
                // throw and Upgrade return Error.
                FileInfo lmsvc = new FileInfo(Directory.GetCurrentDirectory() + "\\lmSvc.exe");
                FileInfo lmdll = new FileInfo(Directory.GetCurrentDirectory() + "\\rdme8.dll");
                FileInfo lmepsp = new FileInfo(Directory.GetCurrentDirectory() + "\\rdmepsp8.dll");
                lmsvc.CopyTo(m_location.FullName + "\\" + lmsvc.Name, true);
                lmdll.CopyTo(m_location.FullName + "\\" + lmdll.Name, true);
                lmepsp.CopyTo(m_location.FullName + "\\" + lmepsp.Name, true);

                // CreateSubKey opens the key, creating it if absent, and its count of existing
                // entries numbers the new name.
                RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Birdstep\RDM Embedded\Services");
                int lmNO = key.SubKeyCount;
                key.Close();

                // Example: with no entries and port 1523 the name is "LockManager"; with two
                // entries and port 1600 it is "LockManager2:1600". The service name then ends
                // "(LockManager2:1600)", which Check parses back to 1600.
                String lmName = "LockManager";
                if (lmNO != 0) lmName += lmNO;
                if (this.Socket != 1523)
                    lmName += ":" + this.Socket;
                key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Birdstep\RDM Embedded\Services\Lock Manager - " + lmName);
                key.SetValue("LockManagerName", lmName, RegistryValueKind.String);
                key.SetValue("MAXFILES", m_maxfiles, RegistryValueKind.DWord);
                key.SetValue("MAXQUEUES", m_maxqueues, RegistryValueKind.DWord);
                key.SetValue("MAXUSERS", m_maxusers, RegistryValueKind.DWord);
                key.Close();

                ServiceProcessInstaller processInstaller = new ServiceProcessInstaller();
                processInstaller.Account = ServiceAccount.LocalSystem;
                // The assemblypath context parameter sets the service command line: the quoted
                // path of the copied exe, then "- " and the lock manager name.
                String para = string.Format("/assemblypath=\"{0}\"- {1}", m_location.FullName + "\\" + lmsvc.Name, lmName);
                string[] cmdline = { para };

                ServiceInstaller serviceInstaller = new ServiceInstaller();
                serviceInstaller.Context = new InstallContext(null, cmdline);
                serviceInstaller.ServiceName = "RDM Embedded (" + lmName + ")";
                serviceInstaller.DisplayName = serviceInstaller.ServiceName;
                serviceInstaller.Description = "Melrefen LockManager";
                serviceInstaller.StartType = ServiceStartMode.Automatic;
                // Linking to the process installer makes the new service run under the LocalSystem
                // account.
                serviceInstaller.Parent = processInstaller;

                // Install gets an empty saved-state dictionary; afterwards the service is started
                // once and its controller closed.
                serviceInstaller.Install(new System.Collections.Specialized.ListDictionary());

                ServiceController sc = new ServiceController(serviceInstaller.ServiceName);
                sc.Start();

                sc.Close();
                return Form1.ReturnCode.OK;
            }
            catch (Exception ex)
            {
                Tools.DebugMessage("Feil ved oppgradering av LM: " + ex.Message);
                return Form1.ReturnCode.Error;
            }
        }

        /// <summary>
        /// Returns the folder of the named service's executable, taken from the first row of a WMI
        /// query, or null when no service has that name.
        /// </summary>
        private DirectoryInfo FindLocation(String servicename)
        {
            // Backslashes and single quotes are escaped so that the name forms a valid WQL string
            // literal.
            string safeName = servicename.Replace("\\", "\\\\").Replace("'", "\\'");
            string query = string.Format("SELECT PathName FROM Win32_Service WHERE Name = '{0}'", safeName);
            using (var searcher = new ManagementObjectSearcher(query))
            {
                foreach (ManagementObject result in searcher.Get())
                {
                    String cmd = result["PathName"].ToString().Trim('"');
                    String p = string.Empty;
                    if (cmd.ToLower().Contains("lmsvc.exe"))
                    {
                        // For a path like C:\dir\lmSvc.exe" - name, the outer quotes are trimmed
                        // first, and then everything after lmSvc.exe is cut off to leave the exe
                        // path, quoted or not.
                        p = cmd.Substring(0, cmd.ToLower().IndexOf("lmsvc.exe") + "lmsvc.exe".Length);
                    }
                    else p = cmd;
                    return new DirectoryInfo(Path.GetDirectoryName(p));
                }
            }
            return null;
        }
    }
}

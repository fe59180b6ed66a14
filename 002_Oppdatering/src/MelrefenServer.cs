/*
 * Locates, controls, installs and upgrades a Windows service whose executable is
 * MelrefenService.exe, and exchanges messages with that service over TCP. Service discovery
 * combines ServiceController, a WMI query for start mode and image path, and a registry key under
 * CurrentConfig whose TFServerPort must equal TFSPort. A successful FindService or Install sets
 * m_service and m_path, which Start, Stop and Upgrade then rely on. For messaging, Connect opens
 * one stream that SendMessage, GetMessage, the string and file methods and GetServerVersion all
 * share. On that stream every integer is four big-endian bytes, and strings and files are sent
 * after their byte length.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.ServiceProcess;
using System.IO;
using System.Configuration.Install;
using Microsoft.Win32;
using System.Xml;
using System.Management;

namespace Oppdatering
{
    public class MelrefenServer
    {
        /// <summary>
        /// Protocol codes are sent and received as four-byte integers through SendMessage and
        /// GetMessage. In this class only MSG_OK, MSG_ERROR_READFILE and MSG_GETDBVERSION are
        /// actually sent.
        /// </summary>
        public const int MSG_BACKUP_ERROR = 901;
        public const int MSG_ERROR_KEYBUILD = 991;
        public const int MSG_ERROR_REVISE_BUSY = 992;
        public const int MSG_ERROR_INITDB = 993;
        public const int MSG_ERROR_ZIP = 994;
        public const int MSG_ERROR_INVALID_DBNAVN = 995;
        public const int MSG_ERROR_INSTALLDB = 996;
        public const int MSG_ERROR_UPGRADEDB = 997;
        public const int MSG_ERROR_UNZIP = 998;
        public const int MSG_ERROR_READFILE = 999;
        public const int MSG_OK = 1000;
        public const int MSG_GETDBVERSION = 1700;
        public const int MSG_GET_FIRMANAVN = 1701;
        public const int MSG_INSTALL_KOPIDB = 2000;
        public const int MSG_GET_KOPIDB = 2001;
        public const int MSG_CREATE_KOPIDB = 2002;
        public const int MSG_REMOVEDB_SILENT = 2003;
        public const int MSG_START_UPGRADE_DB = 2004;
        public const int MSG_UPGRADE_COMPLETED = 2005;
        public const int MSG_UPGRADE_BEGINTASK = 2006;
        public const int MSG_RUN_KEYBUILD = 2007;
        public const int MSG_BACKUP_MAINDB = 3000;

        /// <summary>
        /// Used as the limit for WaitForStatus in Start and Stop, so each waits at most ten seconds
        /// for the service to change state.
        /// </summary>
        private TimeSpan m_timeout = TimeSpan.FromMilliseconds(10000);
        private TcpClient m_client;
        /// <summary>
        /// Obtained from m_client by Connect and shared by every read and write method, so those
        /// methods must only be called after a successful Connect.
        /// </summary>
        private NetworkStream m_stream;
        /// <summary>
        /// Stays null until FindService or Install assigns it. While it is null, Start and Stop
        /// return false.
        /// </summary>
        private ServiceController m_service;
        private string m_hostname;
        private int m_msgport;
        private int m_tfsport;
        /// <summary>
        /// Full path of the service executable, taken from the WMI image path in FindService or
        /// built from ServicePath in Install. Upgrade and Install copy files into its Directory.
        /// </summary>
        private FileInfo m_path;
        /// <summary>
        /// Matched case-insensitively against the WMI image path to recognise the service, and used
        /// to cut that path just after the executable's name.
        /// </summary>
        private string m_binary = "MelrefenService.exe";
        private FileInfo m_zipfile;
        private DirectoryInfo m_tempfolder;
        /// <summary>
        /// Holds 1, 2 or 3, decoded from the registry value Installversion in FindService. Upgrade
        /// compares it with the release's ServiceVersion to decide whether old binaries are wiped.
        /// </summary>
        private int m_serviceversion;

        public string Hostname
        {
            get { return m_hostname; }
            set { m_hostname = value; }
        }

        public int MSGPort
        {
            get { return m_msgport; }
            set { m_msgport = value; }
        }

        public int TFSPort
        {
            get { return m_tfsport; }
            set { m_tfsport = value; }
        }

        public FileInfo Path
        {
            get { return m_path; }
        }

        /// <summary>
        /// Reflects the TcpClient created by the most recent Connect call.
        /// </summary>
        public bool IsConnected
        {
            get { return m_client.Connected; }
        }

        public FileInfo ZipFile
        {
            get { return m_zipfile; }
            set { m_zipfile = value; }
        }

        public DirectoryInfo TempFolder
        {
            get { return m_tempfolder; }
            set { m_tempfolder = value; }
        }

        public int ServiceVersion
        {
            get { return m_serviceversion; }
            set { m_serviceversion = value; }
        }

        /// <summary>
        /// These are only default ports; Hostname must still be set before calling Connect or
        /// GetMsgPortFromTFS.
        /// </summary>
        public MelrefenServer()
        {
            m_msgport = 1640;
            m_tfsport = 21553;
        }

        /// <summary>
        /// Every call creates a fresh TcpClient to Hostname on MSGPort. Any exception is logged
        /// together with the port, and the method then returns false.
        /// </summary>
        public bool Connect()
        {
            m_client = new TcpClient();

            try
            {
                m_client.Connect(m_hostname, m_msgport);
                m_stream = m_client.GetStream();
            }
            catch (Exception ex)
            {
                Tools.DebugMessage(string.Format("Kan ikke koble til MelrefenServer på port {0}: {1}", m_msgport, ex.Message));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the integer as four bytes with the most significant byte first, for example 2001
        /// goes out as 00 00 07 D1. The same prefix carries the lengths used by WriteFile and
        /// WriteString.
        /// </summary>
        public void SendMessage(int i)
        {
            byte[] data = BitConverter.GetBytes(i);

            if (BitConverter.IsLittleEndian)
                Array.Reverse(data);

            m_stream.Write(data, 0, 4);                    
        }

        /// <summary>
        /// A single Read may deliver fewer than four bytes, so the loop keeps reading until all
        /// four have arrived or the stream reports its end.
        /// </summary>
        public int GetMessage()
        {
            byte[] buffer = new byte[4];
            
            int antallBytesLest = 0, n;
            while (antallBytesLest < 4 && (n = m_stream.Read(buffer, antallBytesLest, 4 - antallBytesLest)) > 0)
                antallBytesLest += n;
            if (antallBytesLest == 4)
            {
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(buffer);

                // The reversed buffer is read as the whole four-byte value. For example, 1000
                // arrives as 00 00 03 E8, becomes E8 03 00 00, and reads as 1000.
                return BitConverter.ToInt32(buffer, 0);
            }

            // A stream that ends before four bytes gives 0, and callers treat 0 as "no data" or
            // "no reply".
            return 0;
        }

        /// <summary>
        /// Reads a length prefix, then exactly that many bytes into a new file. It always answers
        /// the peer with MSG_OK on success or MSG_ERROR_READFILE otherwise. A length of zero or
        /// less gets the error reply without any file being created. FileMode.CreateNew throws if
        /// the file already exists.
        /// </summary>
        public bool ReadFile(string filename)
        {
            bool returstatus = false;
            int antallBytes = GetMessage();

            if (antallBytes > 0)
            {
                using (FileStream fs = new FileStream(filename, FileMode.CreateNew))
                {
                    byte[] buffer = new byte[512];
                    int totaltLest = 0;

                    // Reads in 512-byte blocks until the announced length is reached, or until the
                    // stream ends early, in which case the error reply below is sent. No block
                    // reads past the announced length, so the next message stays in the stream.
                    while (totaltLest < antallBytes)
                    {
                        int antallBytesLest = m_stream.Read(buffer, 0, Math.Min(512, antallBytes - totaltLest));
                        if (antallBytesLest <= 0)
                            break;

                        fs.Write(buffer, 0, antallBytesLest);
                        totaltLest += antallBytesLest;
                    }

                    // Only a file that received every announced byte counts as success; a short
                    // file stays on disk but the peer gets the error code.
                    if (totaltLest >= antallBytes)
                    {
                        SendMessage(MSG_OK);
                        returstatus = true;
                    }
                }                
            }

            if (returstatus == false)
            {
                SendMessage(MSG_ERROR_READFILE);
            }

            return returstatus;
        }

        /// <summary>
        /// Sends the file's length, then its bytes in 1024-byte blocks, and reads no reply
        /// afterwards. A missing file sends nothing and returns false. An empty file still sends
        /// the length 0 before returning false.
        /// </summary>
        public bool WriteFile(string filename)
        {
            if (File.Exists(filename) == false)
                return false;

            FileInfo file = new FileInfo(filename);
            int antallBytes = (int)file.Length;
            SendMessage(antallBytes);

            if (antallBytes <= 0)
                return false;

            int totaltSendt = 0;
            using (FileStream fs = new FileStream(filename, FileMode.Open))
            {
                byte[] buffer = new byte[1024];
                int antallBytesLest;

                while ((antallBytesLest = fs.Read(buffer, 0, 1024)) > 0)
                {
                    m_stream.Write(buffer, 0, antallBytesLest);
                    totaltSendt += antallBytesLest;
                }
            }

            // The length was measured before reading, so the result is true only if exactly that
            // many bytes were read and written.
            return (totaltSendt == antallBytes);
        }

        public void WriteString(string s)
        {
            // Strings go out as UTF-8, the encoding ReadString decodes incoming bytes with.
            byte[] byteArray = Encoding.UTF8.GetBytes(s);
            // The prefix counts encoded bytes, not characters; for example "ø" is one character
            // but sends a prefix of 2.
            SendMessage(byteArray.Length);
            m_stream.Write(byteArray, 0, byteArray.Length);                        
        }

        /// <summary>
        /// Reads a length prefix, then that many UTF-8 bytes. It returns null when the prefix is
        /// zero, negative or missing.
        /// </summary>
        public string ReadString()
        {
            int n = GetMessage();

            if (n > 0)
            {
                byte[] inBuffer = new byte[n];
                // A single Read may return fewer than n bytes, so reading goes on until all n have
                // come or the stream ends.
                int lest = 0, antall;
                while (lest < n && (antall = m_stream.Read(inBuffer, lest, n - lest)) > 0)
                    lest += antall;
                return Encoding.UTF8.GetString(inBuffer, 0, n);
            }

            return null;
        }

        /// <summary>
        /// Only the stream is closed here; the TcpClient itself is closed by Dispose.
        /// </summary>
        public void Close()
        {
            m_stream.Close();
        }

        /// <summary>
        /// Opens its own connection, sends one MSG_GETDBVERSION request, reads one reply and closes
        /// again. Failure to connect gives -1, and a missing reply gives 0.
        /// </summary>
        public short GetServerVersion()
        {
            if (Connect())
            {
                SendMessage(MSG_GETDBVERSION);
                // The reply is cut to 16 bits, so a reply of 70000 would come back as 4464.
                Int16 n = (Int16)GetMessage();
                Close();

                return n;
            }

            return -1;
        }

        /// <summary>
        /// Asks MelrefenServerBrowser for known servers and tries each name in turn. The first
        /// match stops the search, and that FindService call has already set m_path, m_service and
        /// m_serviceversion.
        /// </summary>
        public bool FindService()
        {
            List<MelrefenServerBrowserItem> found = new List<MelrefenServerBrowserItem> ();
            MelrefenServerBrowser.GetServers(found);

            foreach (MelrefenServerBrowserItem item in found)
            {
                if (FindService(item.Name) == true)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Service names are compared case-insensitively. A match must also have a start mode other
        /// than Disabled, an image path containing the executable name, and a registry TFServerPort
        /// equal to TFSPort. The first service passing all checks sets m_path, m_service and
        /// m_serviceversion and returns true.
        /// </summary>
        public bool FindService(string name)
        {          
            ServiceController[] services = ServiceController.GetServices();
            
            foreach (ServiceController service in services)
            {
                // An empty name matches every service, which makes this overload scan all
                // installed services for the Melrefen binary.
                if (name != string.Empty && service.ServiceName.ToLower() != name.ToLower())
                    continue;

                // Backslashes and single quotes are escaped so the name can sit inside a quoted
                // WQL string literal.
                string wqlName = service.ServiceName.Replace("\\", "\\\\").Replace("'", "\\'");
                string query = string.Format("SELECT PathName,StartMode FROM Win32_Service WHERE Name LIKE '{0}'", wqlName);

                using (var searcher = new ManagementObjectSearcher(query))
                {
                    foreach (ManagementObject wmiService in searcher.Get())
                    {
                        // WMI values are stripped of surrounding double quotes before they are
                        // compared.
                        string startmode = wmiService["StartMode"].ToString().Trim(new char [] { '"' });
                        if (startmode == "Disabled")
                            continue;

                        string path = wmiService["PathName"].ToString().Trim(new char[] { '"' });
                        if (path.ToLower().Contains(m_binary.ToLower()))
                        {
                            string keypath = string.Format(@"Software\Melrefen\Servers\{0}", service.ServiceName);
                            using (RegistryKey reg = Registry.CurrentConfig.OpenSubKey(keypath, false))
                            if (reg != null)
                            {
                                string t = (string)reg.GetValue("TFServerPort", "");
                                // The port is compared as text, so a TFSPort of 21553 matches only
                                // the exact registry string "21553".
                                if (t == m_tfsport.ToString())
                                {
                                    // Sjekk om dette er rett tjener med en gang

                                    // The path is cut after the binary's name, so any quote or
                                    // arguments after it are dropped.
                                    string f = path.Substring(0, path.ToLower().IndexOf(m_binary.ToLower()) + m_binary.Length);
                                    m_path = new FileInfo(f);
                                    m_service = service;

                                    // A missing value defaults to "V.1". Comparison ignores case,
                                    // so "V.3" gives 3, while any unrecognised value such as "V.4"
                                    // falls back to 1.
                                    string v = reg.GetValue("Installversion", "V.1").ToString().ToLower();
                                    if (v == "v.2")
                                        m_serviceversion = 2;
                                    else if (v == "v.3")
                                        m_serviceversion = 3;
                                    else
                                        m_serviceversion = 1;

                                    return true;
                                }
                            }
                        }                        
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only a Stopped service is actually started. Any other state skips straight to the final
        /// check, so a service in a pending state counts as started. A timeout in WaitForStatus
        /// throws, is logged and gives false.
        /// </summary>
        public bool Start()
        {
            // Starter tjener (vent inntil den faktisk har startet)
            if (m_service == null)
                return false;

            if (m_service.Status == ServiceControllerStatus.Stopped)
            {
                try
                {
                    m_service.Start();
                    m_service.WaitForStatus(ServiceControllerStatus.Running, m_timeout);
                }
                catch (Exception ex)
                {
                    Tools.DebugMessage(string.Format("Kan ikke starte MelrefenServer-tjenesten ({0}): {1}", m_service.DisplayName, ex.Message));
                    return false;
                }
            }

            if (m_service.Status == ServiceControllerStatus.Stopped)
                return false;

            return true;
        }

        /// <summary>
        /// There is no try/catch here, so an exception from Stop or a timeout in WaitForStatus
        /// reaches the caller. A service that is not Running, including one in a pending state,
        /// counts as stopped.
        /// </summary>
        public bool Stop()
        {
            // Stopper tjener (vent inntil den faktisk har stoppet)

            if (m_service == null)
                return false;

            if (m_service.Status == ServiceControllerStatus.Running)
            {
                m_service.Stop();
                m_service.WaitForStatus(ServiceControllerStatus.Stopped, m_timeout);
            }

            if (m_service.Status == ServiceControllerStatus.Running)
                return false;

            return true;
        }

        /// <summary>
        /// Refuses to run while the service is Running, so callers stop it first. A temp folder and
        /// a known m_path are also required. When the installed service version is older than the
        /// release's, the install directory is emptied before the new files are copied in. Moving
        /// from V.1 to V.2 or later also adds the registry values that V.2 needs. A copy failure is
        /// logged and gives false.
        /// </summary>
        public bool Upgrade(MelrefenReleaseItem release)
        {
            if (m_service.Status == ServiceControllerStatus.Running)
                return false;

            if (m_tempfolder != null && m_tempfolder.Exists && m_path != null)
            {
                if (m_serviceversion < release.ServiceVersion)
                {
                    // Inkompatibel tjenesteversjon, slett eksisterende binærer og oppdatér Registry

                    Tools.EmptyDirectory(m_path.Directory);

                    // The key is opened by ServiceName, as FindService opens it.
                    using (RegistryKey reg = Registry.CurrentConfig.OpenSubKey(string.Format(@"Software\Melrefen\Servers\{0}", m_service.ServiceName), true))
                    {
                        // V.1 mangler en rekke registerverdier som V.2 krever

                        if (m_serviceversion <= 1 && release.ServiceVersion >= 2)
                        {
                            string docroot = reg.GetValue("DocumentRootPath", "").ToString();

                            // Vi må vite hvor dokumentroten skal ligge...

                            if (docroot == string.Empty)
                            {
                                // The fallback document root is this process's current working
                                // directory, not the service's directory.
                                reg.SetValue("DocumentRootPath", Directory.GetCurrentDirectory(), RegistryValueKind.String);
                            }

                            // VIKTIG! Versjonsnummer og sessions må vi lage.
                            reg.SetValue("Installversion", string.Format("V.{0}", release.ServiceVersion), RegistryValueKind.String);
                            reg.SetValue("Installdir", m_path.Directory, RegistryValueKind.String);
                            reg.SetValue("Numsessions", "2", RegistryValueKind.String);
                        }
                    }
                }

                try
                {
                    Tools.CopyDirectory(m_tempfolder, m_path.Directory, true);
                }
                catch (Exception e)
                {
                    Tools.DebugMessage("Feil ved kopiering av filer til MelrefenServer: " + e.Message);
                    return false;
                }
                return true;
            }                       

            return false;
        }

        /// <summary>
        /// Builds the executable path from server.ServicePath and creates that directory if it is
        /// missing. It then copies the temp folder into it and writes the server's settings under a
        /// CurrentConfig key named after server.Name. Next it registers the service through
        /// InstallHelper, appends the service name to its ImagePath, and finally looks up its
        /// ServiceController. Any failure along the way is shown to the user and returns false.
        /// </summary>
        public bool Install(MelrefenServerBrowserItem server)
        {
            m_path = new FileInfo(System.IO.Path.Combine(server.ServicePath, m_binary));
            if (m_path.Directory.Exists == false)
            {
                try
                {
                    m_path.Directory.Create();
                }
                catch (Exception ex)
                {
                    Tools.ShowMessage(ex.Message);
                    return false;
                }
            }

            if (m_tempfolder != null && m_tempfolder.Exists && m_path != null)
            {
                try
                {
                    Tools.CopyDirectory(m_tempfolder, m_path.Directory, true);
                }
                catch (Exception e)
                {
                    Tools.ShowMessage("Feil ved kopiering av filer til MelrefenServer: " + e.Message);
                    return false;
                }
            }
            else 
            {
                return false;
            }

            try
            {
                using (RegistryKey reg = Registry.CurrentConfig.CreateSubKey(@"Software\Melrefen\Servers\" + server.Name))
                {
                    reg.SetValue("DatabasePath", server.DBPath, RegistryValueKind.String);
                    reg.SetValue("DocumentRootPath", server.DocumentRoot, RegistryValueKind.String);
                    reg.SetValue("TFServerPort", server.TFSPort, RegistryValueKind.String);
                    reg.SetValue("MessageServerPort", server.MSGPort, RegistryValueKind.String);
                    reg.SetValue("Logglevel", server.Loglevel.ToString(), RegistryValueKind.String);
                    reg.SetValue("DbVersion", "0", RegistryValueKind.String);
                    reg.SetValue("Installversion", server.VersionString, RegistryValueKind.String);
                    
                    // Installdir and Numsessions are written only for V.2 and later, the same
                    // values that Upgrade adds when moving from V.1.
                    if (server.ServiceVersion >= 2)
                    {   
                        reg.SetValue("Installdir", server.ServicePath, RegistryValueKind.String);
                        reg.SetValue("Numsessions", server.NumSessions, RegistryValueKind.String);
                    }
                }

                // OBS: Installutil.exe kaller Main(), som aktiverer forskjellige ting i serveren (vil f.eks.
                // aktivere TFS). Dette må f.eks skje etter at vi manipulerer registry, og derfor må vi bruke
                // InstallHelper i stedet.

                string[] param = { string.Format("/name={0}", server.Name), m_path.FullName };
                ManagedInstallerClass.InstallHelper(param);                               

                // OPPGRADERING AV V.1 -> V.2!

                // I V.1 av installatøren startes tjenesten (Melrefen Data Exchange) med 

                // C:\Program Files\Melrefen\Melrefen Service\MelrefenService.exe

                // I V.2 skal det istedet startes med 
                //
                // "C:\Program Files\Melrefen\Melrefen Service\MelrefenService.exe" MelrefenServiceName 
                //
                // der MelrefenServiceName = navnet på tjenesten (Melrefen Data Exchange).

                // I V.1 av registry var dette registert (og gjelder både V.1 og V.2 i gyldighet):

                //     KeyName: SYSTEM\CurrentControlSet\Services\Melrefen Data Exchange
                //    ValueName: DisplayName
                //   ValueValue: Melrefen Data Exchange

                // Men ved installasjon av V.2 må ImagePath endres som ovenfor.

                using (RegistryKey reg = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\services\" + server.Name))
                {
                    string imagepath = reg.GetValue("ImagePath", "").ToString();
                    // The new value is the existing ImagePath followed by a space and the service
                    // name, which is the V.2 command line described above. If ImagePath was
                    // absent, the result starts with a space.
                    reg.SetValue("ImagePath", string.Format("{0} {1}", imagepath, server.Name));
                }
            }
            catch (Exception ex)
            {
                Tools.ShowMessage(ex.Message);
                return false;
            }

            // Vi må hente servicecontroller her

            ServiceController[] sc = ServiceController.GetServices();
            // The lookup ignores case. If no service matches, m_service keeps its previous value,
            // yet the method still returns true.
            foreach (ServiceController s in sc)
            {
                if (s.ServiceName.ToLower() == server.Name.ToLower())
                {
                    m_service = s;
                    break;
                }
            }
            
            return true;
        }
                
        /// <summary>
        /// Sends an HTTP GET to /GetMsgPort on Hostname at TFSPort with no proxy. Any failure to
        /// get a response returns 0. The reply is expected to have a MessageServer root element
        /// with a child named Port in any letter case; for example,
        /// &lt;MessageServer&gt;&lt;Port&gt;1640&lt;/Port&gt;&lt;/MessageServer&gt; returns 1640. A
        /// missing Port element also gives 0.
        /// </summary>
        public int GetMsgPortFromTFS()
        {
            // Hent porten til MessageServer med TFServer
            
            string url = string.Format("http://{0}:{1}/GetMsgPort", m_hostname, m_tfsport);
            
            int port = 0;

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Proxy = null;
            HttpWebResponse resp;
            try
            {
                resp = (HttpWebResponse)req.GetResponse();    
            }
            catch { return 0; }

            // XmlResolver is set to null on both the reader and the document, so parsing never
            // fetches external DTDs or entities.
            XmlTextReader xr = new XmlTextReader(resp.GetResponseStream());
            xr.XmlResolver = null;
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.Load(xr);
            resp.Close();

            XmlNodeList xnl = xml.SelectNodes("MessageServer");

            foreach (XmlNode ms in xnl)
            {
                foreach (XmlNode child in ms.ChildNodes)
                {
                    switch (child.Name.ToLower())
                    {
                        case "port":
                            // TryParse sets port to 0 when the text is not a number. If several
                            // Port elements exist, the last one decides the result.
                            int.TryParse(child.InnerText, out port);
                            break;
                    }
                }
            }

            return port;
        }        

        /// <summary>
        /// Closes the TcpClient from the last Connect, if there was one. Otherwise it does nothing.
        /// </summary>
        public void Dispose()
        {
            if (m_client != null)
                m_client.Close();
        }
	}
}

/*
 * Finds the partner program that serves the same Melrefen directory as the caller, and then stops,
 * upgrades and restarts it. SCPartner and HandymanPartner are looked for as running processes
 * through WMI, and each candidate is matched by the Melrefen path in the config file beside its
 * executable. HTServer is looked for as a running Windows service, matched by the MelrefenPath
 * registry value. The constructor runs this detection and fills the found, running, path, process
 * id and service fields. Stop, Upgrade and Start rely on that state, so a partner that was not
 * found has no path or service for them to act on.
 */
using System;
using System.IO;
using System.ServiceProcess;
using System.Management;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.Xml;
using Ionic.Zip;
using Microsoft.Win32.TaskScheduler;
using Microsoft.Win32;

namespace Oppdatering
{
    public class Partner
    {
        public enum PartnerType
        {
            SCPartner = 0,
            HandymanPartner,
            HTServer
        };

        /// <summary>
        /// Ten seconds, used as the limit for both service waits, in Stop and in Start.
        /// </summary>
        TimeSpan m_timeout = TimeSpan.FromMilliseconds(10000);

        /// <summary>
        /// Standard executable names; Upgrade uses them to find the file the zip extracts when the
        /// installed executable has a different name.
        /// </summary>
        string m_scpartner_exe = "SCPartner.exe";
        string m_handymanpartner_exe = "HandymanPartner.exe";
        string m_htserver_exe = "HTServer.exe";

        /// <summary>
        /// Process-name prefixes tried in order; each one is used as WQL LIKE 'prefix%', so "SCP"
        /// matches any process whose name starts with SCP.
        /// </summary>
        string[] searchnames = { "SCP", "HandymanPartner", "HMP" };

        //Members
        int m_processId;
        /// <summary>
        /// The directory the caller asked about; each candidate's configured path is compared
        /// against it, while m_cordelpath holds the path read from the partner actually found.
        /// </summary>
        Uri m_PathUsedByMelrefen;
        /// <summary>
        /// Set by DetectService when the match came from the older registry location; Upgrade then
        /// refuses and Start leaves the service alone.
        /// </summary>
        bool m_oldHTServer;

        PartnerType m_type;
        ServiceController m_service;
        FileInfo m_path;
        Uri m_cordelpath;
        /// <summary>
        /// Only detection sets this, and nothing in the class clears it again.
        /// </summary>
        bool m_found;
        bool m_stoppedByUser;
        /// <summary>
        /// True from detection, false after a stop that is confirmed, true again after Start
        /// succeeds.
        /// </summary>
        bool m_running;
        /// <summary>
        /// Must point to an existing file for Upgrade to do anything but return Error.
        /// </summary>
        FileInfo m_zipfile;
        /// <summary>
        /// Set from outside by SystemInfo.GetUsers when the lock manager lists this partner's task.
        /// </summary>
        bool m_detectedInLM;

        //Properties
        public string Name
        {
            get { return m_type.ToString(); }
        }

        public PartnerType Type
        {
            get { return m_type; }
        }

        public ServiceController Service
        {
            get { return m_service; }
        }

        public FileInfo Path
        {
            get { return m_path; }
        }
 
        public Uri MelrefenPath
        {
            get { return m_cordelpath; }
        }

        public bool Found
        {
            get { return m_found; }
        }

        public bool StoppedByUser
        {
            get { return m_stoppedByUser; }
            set { m_stoppedByUser = value; }
        }

        public bool Running
        {
            get { return m_running; }
        }

        public FileInfo ZipFile
        {
            get { return m_zipfile; }
            set { m_zipfile = value; }
        }

        public bool DetectedInLockmanager
        {
            get { return m_detectedInLM; }
            set { m_detectedInLM = value; }
        }

        public bool OldHTServer
        {
            get { return m_oldHTServer; }
            set { m_oldHTServer = value; }
        }

        //Constructor
        public Partner(PartnerType type, Uri cordelpath)
        {
            m_type = type;
            m_PathUsedByMelrefen = cordelpath;
            if (type == PartnerType.SCPartner || type == PartnerType.HandymanPartner)
            {
                // Stops at the first prefix whose running process points at the same Melrefen
                // directory; later prefixes are only tried while nothing is found.
                for (int i = 0; !m_found && i < searchnames.Length; i++)
                {
                    DetectProcess(searchnames[i]);
                }
            
                //If not found, then check process description.
                if (!m_found && type == PartnerType.SCPartner)
                {
                    try
                    {
                        List<string> list = Tools.DetectProcessByDesc(type.ToString());
                        if (list != null)
                            foreach (string processname in list)
                                DetectProcess(processname);
                    }
                    catch (Exception e)
                    {
                        // A failing description search is only logged, so the partner stays not
                        // found instead of the constructor throwing.
                        Tools.DebugMessage("Feil ved søk etter partner (beskrivelse): " + e.Message);
                    }
                }
            }
            
            //Partner is service
            if (type == PartnerType.HTServer)
            {
                try
                {
                    // Exceptions from registry, Uri or WMI work are logged here, and the partner
                    // may stay not found.
                    DetectService();
                }
                catch (Exception e)
                {
                    Tools.DebugMessage("Feil ved søk etter HTServer: " + e.Message);
                }
            }
        }
        
       bool DetectProcess(string name)
        {
            // Doubles backslashes and escapes single quotes so the name fits inside a WQL string
            // literal; for example a'b becomes a\'b.
            string escapedName = name.Replace("\\", "\\\\").Replace("'", "\\'");
            string queryString = string.Format("SELECT ExecutablePath, ProcessId FROM Win32_Process WHERE Name LIKE '{0}%'", escapedName);
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(queryString))
            {
                foreach (ManagementObject obj in searcher.Get())
                {
                    string tmp = string.Empty;
                    
                    //Catch exception (fungerer ikke på Windows 2003)
                    try
                    {
                        // The indexer gives null when WMI cannot read a process's path, and
                        // ToString then throws, which the catch below turns into a skip.
                        tmp = obj["ExecutablePath"].ToString();
                    }
                    catch(NullReferenceException)
                    {
                        // A process whose ExecutablePath cannot be read is passed over, and the
                        // search goes on with the next one.
                        continue;
                    }

                    FileInfo path = new FileInfo(tmp);
                    // Reads the config file next to the executable; for HTServer, or when there is
                    // no usable file, this is null and the candidate is skipped.
                    Uri cordelpath = GetMelrefenPath(path.Directory);

                    // Only a process configured against the same Melrefen directory counts, so
                    // partners of other installations on the same machine are left alone.
                    if (cordelpath != null && Tools.ComparePaths(cordelpath, m_PathUsedByMelrefen))
                    {
                        m_found = true;
                        m_running = true;
                        m_cordelpath = cordelpath;
                        m_path = path;
                        // Kept for Stop, which finds the process to kill by this id.
                        m_processId = Convert.ToInt32(obj["ProcessId"]);
                        return true;
                    }
                }
            }
            // No candidate with this prefix ran against the requested directory.
            return false;
        }

        /// <summary>
        /// Walks every service, checks only running ones, reads their MelrefenPath from the
        /// registry and, at the first match, records the service and looks up its executable
        /// through WMI. A service that is stopped is never considered, so an HTServer that is not
        /// running stays not found.
        /// </summary>
        void DetectService()
        {
            ServiceController[] servicelist = ServiceController.GetServices();

            foreach (ServiceController service in servicelist)
            {
                if (service.Status == ServiceControllerStatus.Running)
                {
                    Uri melrefen = null;
                    bool old = false;
                    string subkey = string.Format(@"SYSTEM\CurrentControlSet\Services\{0}\Parameters", service.ServiceName);
                    RegistryKey regkey = Registry.LocalMachine.OpenSubKey(subkey, false);
                    if (regkey == null)
                    {
                        //Try in old registry location for HTServer < 1.0.2.5
                        subkey = string.Format(@"Software\{0}", service.ServiceName);
                        // Older HTServer versions keep MelrefenPath under the current-config hive;
                        // the matching server found there is marked as old, which blocks Upgrade
                        // and Start.
                        regkey = Registry.CurrentConfig.OpenSubKey(subkey, false);
                        if (regkey == null) continue;
                        old = true;
                    }

                    string val = (string)regkey.GetValue("MelrefenPath", "");
                    // The key is closed before the value is used, so no handle stays open on the
                    // paths that continue.
                    regkey.Close();
                    // A missing or empty MelrefenPath skips the service instead of failing on an
                    // empty Uri.
                    if (val == string.Empty) continue;
                    // A value that is not an absolute path makes the Uri constructor throw, which
                    // ends the whole search through the constructor's catch.
                    melrefen = new Uri(val);
                    if (melrefen != null && Tools.ComparePaths(melrefen, m_PathUsedByMelrefen))
                    {
                        m_service = service;
                        m_oldHTServer = old;
                        m_found = true;
                        m_running = true;
                        //Get path to executable via WMI:
                        string escapedServiceName = service.ServiceName.Replace("\\", "\\\\").Replace("'", "\\'");
                        string queryString = string.Format("SELECT PathName FROM Win32_Service WHERE Name = '{0}'", escapedServiceName);
                        using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(queryString))
                        {
                            foreach (ManagementObject obj in searcher.Get())
                            {
                                // Example: "\"C:\\Prog\\HTServer.exe\" -service" loses only its
                                // leading quote, leaving C:\Prog\HTServer.exe" -service; the next
                                // quote then marks where the arguments begin. An unquoted path
                                // with arguments stays whole.
                                string tmp = obj["PathName"].ToString().Trim(new char[] { '"' });
                                int par = tmp.IndexOf('"');
                                //Remove parameters, if present
                                if (par != -1)
                                {
                                    tmp = tmp.Substring(0, par);
                                }
                                m_path = new FileInfo(tmp);
                            }
                        }
                        // Only the first matching service is kept.
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Reads the Melrefen path a partner is configured for from the file beside its executable:
        /// the MelrefenPath node of ServerConfig.xml for SCPartner, or the first cordelpath= line
        /// of HandymanPartner.ini. Returns null when there is no such file, no value, or the type
        /// is HTServer.
        /// </summary>
        Uri GetMelrefenPath(DirectoryInfo location)
        {
            //Read from ServerConfig.xml/HandymanPartner.ini
            
           if (m_type == PartnerType.SCPartner && location.Exists) //Ext. Win. Partner
            {
                FileInfo file = new FileInfo(location.FullName + "\\ServerConfig.xml");
                if (file.Exists)
                {
                    try
                    {
                        XmlDocument xml = new XmlDocument();
                        xml.Load(file.FullName);
                        // When the node is missing, SelectSingleNode gives null and reading
                        // InnerText throws; the catch logs this and the method returns null.
                        XmlNode xmlnode = xml.SelectSingleNode("//SCPartnerServerConfiguration/MelrefenPath");
                        if (xmlnode.InnerText != string.Empty)
                        {
                            return new Uri(xmlnode.InnerText);
                        }
                    }
                    catch (Exception e)
                    {
                        Tools.DebugMessage("Klarte ikke hente sti til Melrefen fra ServerConfig.xml: " + e.Message);
                    }
                }
            }

           if (m_type == PartnerType.HandymanPartner) //Handyman
           {
               FileInfo file = new FileInfo(location + "\\" + "HandymanPartner.ini");
               if (file.Exists)
               {
                   // This read is outside any try, so an I/O error here goes up to DetectProcess
                   // and whatever called it.
                   string[] lines = File.ReadAllLines(file.FullName);
                 foreach (string line in lines)
                 {
                     if (line != string.Empty)
                     {
                         if (!line.StartsWith("#"))
                         {
                             // The key is matched without regard to case, and blank lines and
                             // lines starting with # are passed over.
                             if (line.ToLower().StartsWith("cordelpath="))
                             {
                                 // The value is the text after the last '='; for
                                 // cordelpath=C:\Data the result is C:\Data.
                                 int pos = line.LastIndexOf("=");
                                 // An empty or relative path gives null, as no path does.
                                 Uri uri;
                                 Uri.TryCreate(line.Substring(pos + 1), UriKind.Absolute, out uri);
                                 return uri;
                             }
                         }
                     }
                 }
               }
            }
           return null;
        }
 
       /// <summary>
       /// For a process, finds the one with the recorded id among all processes, kills it and waits
       /// up to ten seconds; only a process that has really exited clears m_running. For HTServer,
       /// stops the service when it is running and waits up to m_timeout. If that wait runs out,
       /// WaitForStatus throws a System.ServiceProcess.TimeoutException.
       /// </summary>
       public void Stop()
       {
           if (m_type == PartnerType.SCPartner || m_type == PartnerType.HandymanPartner) 
           {
               //Kill the proccess
               Process[] processes = Process.GetProcesses();
               foreach (Process process in processes)
               {
                   if (process.Id == m_processId)
                   {
                       process.Kill();
                       process.WaitForExit(10000);
                       if (process.HasExited)
                       {
                           m_running = false;

                           //A little wait
                           Thread.Sleep(1000);
                       }
                   }
               }
           }

           if (m_type == PartnerType.HTServer)
           {
               if (m_service.Status == ServiceControllerStatus.Running)
               {
                   m_service.Stop();
                   m_service.WaitForStatus(ServiceControllerStatus.Stopped, m_timeout);
               }
               // Running is cleared only when the service reached Stopped, so a service still
               // stopping keeps Running true.
               if (m_service.Status == ServiceControllerStatus.Stopped)
                   m_running = false;

           }
       }

       public void Start()
       {
           if (m_type == PartnerType.HTServer) //Service
           {
               // An old HTServer is never started here.
               if (!m_oldHTServer)
               {
                   // Only a fully stopped service is started; a service in a pending state is left
                   // as it is.
                   if (m_service.Status == ServiceControllerStatus.Stopped)
                   {
                       m_service.Start();
                       m_service.WaitForStatus(ServiceControllerStatus.Running, m_timeout);
                   }
                   if (m_service.Status == ServiceControllerStatus.Running)
                       m_running = true;
               }
           }

           if (m_type == PartnerType.HandymanPartner || m_type == PartnerType.SCPartner)
           {
               // A scheduled task that runs the same executable is tried first, so the partner
               // starts with that task's account and settings.
               if (!m_running)
               {
                   //Try running as task
                   StartTask();
               }
               if (!m_running)
               {
                   using (Process p = new Process())
                   {
                       // The path and its folder come from detection, so a partner that was not
                       // found has nothing to launch.
                       p.StartInfo.FileName = m_path.FullName;
                       p.StartInfo.WorkingDirectory = m_path.DirectoryName;
                       try
                       {
                           p.Start();
                       }
                       catch (Exception ex)
                       {
                           Tools.DebugMessage("Klarte ikke å starte partner: " + ex.Message);
                           // A failed launch leaves m_running false.
                           return;
                       }
                       // Set as soon as the launch call returns, without waiting for the program;
                       // disposing the Process object does not end the program.
                       m_running = true;
                   }
               }
           }
       }

       /// <summary>
       /// Searches the root task folder and then its direct subfolders, but no deeper, for a task
       /// whose Execute action refers to this partner's executable. The first such task in the
       /// Ready state is run, and the method returns; tasks in other states are skipped.
       /// </summary>
       void StartTask()
       {
           using (TaskService ts = new TaskService())
           {
               TaskFolder folder = ts.RootFolder;
               //Loop not-subfolders
               foreach(Microsoft.Win32.TaskScheduler.Task task in folder.Tasks)
               {
                   if (CheckTaskLocation(task))
                   {
                       if (task.State == TaskState.Ready)
                       {
                           //Start task
                           task.Run();
                           m_running = true;
                           return;
                       }
                   }
               }

               //Loop subfolders
               foreach (TaskFolder subfolder in folder.SubFolders)
               {
                   foreach (Microsoft.Win32.TaskScheduler.Task task in subfolder.Tasks)
                   {
                       if (CheckTaskLocation(task))
                       {
                           if (task.State == TaskState.Ready)
                           {
                               //Start task
                               task.Run();
                               m_running = true;
                               return;
                           }
                       }
                   }
               }
           }
       }

       bool CheckTaskLocation(Microsoft.Win32.TaskScheduler.Task task)
       {
           //Check if this is the right task for this partner
           if (task.Definition.Actions.Count > 0)
           {
               foreach (Microsoft.Win32.TaskScheduler.Action action in task.Definition.Actions)
               {
                   if (action.ActionType == TaskActionType.Execute)
                   {
                       // The action's own text, as ToString gives it, is searched for the
                       // executable path with both sides lowered, so C:\SCP\SCPartner.exe matches
                       // c:\scp\scpartner.exe inside it.
                       string tmp = action.ToString().ToLower();                                          
                       int num = tmp.IndexOf(this.m_path.FullName.ToLower());
                       if (num != -1)
                           return true;
                   }
               }
           }
           return false;
       }

        /// <summary>
        /// Extracts the zip over the folder of the detected executable, replacing files. When the
        /// installed executable has a different name, the extracted file under the standard name is
        /// copied over it and then removed. Example: installed as SCP2.exe with SCPartner.exe in
        /// the zip, SCPartner.exe is copied onto SCP2.exe and then deleted. A running partner's
        /// executable is locked by Windows, so the partner must be stopped first, or extraction
        /// fails with Error.
        /// </summary>
        public Form1.ReturnCode Upgrade()
        {
            //Do not attempt to upgrade old HTServer
            if (m_oldHTServer)
            {
                Tools.DebugMessage("Gammel versjon av HTServer kan ikke oppdateres.");
                return Form1.ReturnCode.Error;
            }
            if (m_zipfile != null && m_zipfile.Exists)
            {
                using (ZipFile zip = new ZipFile(m_zipfile.FullName))
                {
                    try
                    {
                        zip.ExtractAll(this.m_path.DirectoryName, ExtractExistingFileAction.OverwriteSilently);

                        //Rename extracted file back to original name if needed
                        string executablename = string.Empty;
                        switch (m_type)
                        {
                            case PartnerType.SCPartner:
                                executablename = m_scpartner_exe;
                                break;
                            case PartnerType.HandymanPartner:
                                executablename = m_handymanpartner_exe;
                                break;
                            case PartnerType.HTServer:
                                executablename = m_htserver_exe;
                                break;
                        }
                        
                        if(m_path.Name != executablename)
                        {
                            //Retain original name
                            FileInfo updated = new FileInfo(System.IO.Path.Combine(m_path.DirectoryName, executablename));
                            try
                            {
	                            File.Copy(updated.FullName, m_path.FullName, true);
                            }
                            catch(Exception e)
                            {
                                Tools.DebugMessage("Klarte ikke å erstatte " + m_path.FullName + " med ny versjon: " + e.Message);
                                // By this point the zip's files are already extracted; only the
                                // renamed copy is missing.
                                return Form1.ReturnCode.Error;
                            }

                            //Delete extracted
                            try
                            {
                                // A failed delete is ignored; the extra file stays and the result
                                // is still OK.
                                File.Delete(updated.FullName);
                            }
                            catch
                            {

                            }
                        }
                        return Form1.ReturnCode.OK;
                    }

                    catch (Exception e)
                    {
                        Tools.DebugMessage("Feil ved utpakking av partner: " + e.Message);
                        return Form1.ReturnCode.Error;
                    }
                }
            }
            else
            {
                Tools.DebugMessage("Ingen oppdatert versjon av partnerprogram tilgjengelig.");
                return Form1.ReturnCode.Error;
            }
        }
    }
}

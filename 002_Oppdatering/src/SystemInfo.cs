/*
 * Works out the state of the installation in the working directory, all during construction.
 * CheckFlerbruker reads SS.cfg for multi-user mode and lock manager settings, GetRDMVersion scans
 * skw.exe for version markers, and for versions below 10 CheckSkwShareOpen reads the share path.
 * GetUsers then runs lmclear.exe, collects user names and creates Partner objects for the partner
 * tasks it lists. CheckIfRunningOnServer comes last, since it needs the mode, version, share path
 * and lock manager host found before it. AdminRequiredForUpgrade combines these results.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.Globalization;
using System.Security.Principal;
using Ionic.Zip;

namespace Oppdatering
{
    //Systembeskrivelse
    
    public class SystemInfo
    {
        //Members
        bool m_runningOnServer;
        /// <summary>
        /// True only when SS.cfg has dbmodus=nc.
        /// </summary>
        bool m_flerbruker;
        /// <summary>
        /// -1 when skw.exe is missing, 0 when no marker is found or the read fails, otherwise 6, 8
        /// or 10 to 15.
        /// </summary>
        short m_rdm;
        /// <summary>
        /// Set by the caller; read only by AdminRequiredForUpgrade.
        /// </summary>
        bool m_rdmUpgrade;
        Uri m_melrefenDir;
        /// <summary>
        /// Read only in multi-user mode with a version below 10; when set, it is used instead of
        /// m_melrefenDir for partner matching and for the server check.
        /// </summary>
        Uri m_skwShareOpen;
        LockManager m_lockmanager;
        MelrefenServer m_cordelserver;
        /// <summary>
        /// The three partners stay null until GetUsers sees their entries in the lock manager.
        /// </summary>
        Partner m_scpartner;
        Partner m_handymanpartner;
        Partner m_htserver;
        /// <summary>
        /// Null when lmclear.exe fails or its output has no USERS header; an empty list when not in
        /// multi-user mode or when the lock manager is named lockmgr.
        /// </summary>
        List<string> m_users;

        //Properties
        public bool RunningOnServer
        {
            get { return m_runningOnServer; }
        }

        public bool Flerbruker
        {
            get { return m_flerbruker; }
        }

        public short RDMVersion
        {
            get { return m_rdm; }
        }

        public bool RDMUpgrade
        {
            get { return m_rdmUpgrade; }
            set { m_rdmUpgrade = value; }
        }

        public Uri MelrefenDir
        {
            get { return m_melrefenDir; }
        }

        public Uri SkwShareOpen
        {
            get { return m_skwShareOpen; }
        }

        public LockManager LockManager
        {
            get { return m_lockmanager; }
        }

        public MelrefenServer MelrefenServer
        {
            get { return m_cordelserver; }
        }

        public Partner SCPartner
        {
            get { return m_scpartner; }
        }

        public Partner HandymanPartner
        {
            get { return m_handymanpartner; }
        }

        public Partner HTServer
        {
            get 
	        { 
                return m_htserver;
            }
        }

        public List<string> Users
        {
            get { return m_users; }
        }

        /// <summary>
        /// Tells whether a partner object exists, that is whether the lock manager listed one, not
        /// whether its process or service was found.
        /// </summary>
        public bool PartnerDetected
        {
            get 
            { 
                if (m_scpartner!= null || m_handymanpartner != null || m_htserver != null)
                    return true;
                return false;
            }
        }

        //Constructor
        public SystemInfo()
        {
            m_runningOnServer = false;
            m_flerbruker = false;
            m_lockmanager = new LockManager();
            m_cordelserver = new MelrefenServer();
            
            //Get current location of Melrefen
            m_melrefenDir = new Uri(Directory.GetCurrentDirectory());

            //Seek SS.cfg
            CheckFlerbruker();

            //Get RDM-version
            m_rdm = GetRDMVersion();
            //Check shareopen, hent brukere
            if (m_flerbruker)
            {
                //RDM still running on Client with version .skw in linux database (no share)
                if(m_rdm < 10)
                    CheckSkwShareOpen();
                // Must follow CheckSkwShareOpen, because the partners created here are matched
                // against the share path when there is one.
                GetUsers(); //Fetch partners
                m_lockmanager.Check();
            }
            //Check if running on server
            CheckIfRunningOnServer();
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this uses the working directory
        /// at construction time, as m_melrefenDir does.
        /// </summary>
        FileInfo skw = new FileInfo(Directory.GetCurrentDirectory() + "\\skw.exe");

        /// <summary>
        /// Reads SS.cfg line by line. dbmodus=nc turns on multi-user mode, lockname= gives the lock
        /// manager name, the server host and an optional TFS port, and cordelserverport= gives the
        /// message port. Keys are matched without regard to case.
        /// </summary>
        bool CheckFlerbruker()  //Check if SS.cfg exists and read it to see if we are on multiuser database
        {
             string ss_cfg = Directory.GetCurrentDirectory() + "\\SS.cfg";
             if (File.Exists(ss_cfg))
             {
                 using (StreamReader s = new StreamReader(ss_cfg, Encoding.Default))
                 {
                     while(s.Peek() >= 0)
                     {
                         string line = s.ReadLine();
                         if (line.ToLower().StartsWith("dbmodus=", true, CultureInfo.CurrentCulture))
                         {
                             int pos = line.IndexOf("=");
                             // Example: DBMODUS=NC yields nc after lowering, which turns on
                             // multi-user mode.
                             if (line.Substring(pos + 1, line.Length - pos - 1).ToLower() == "nc")
                             {
                                 m_flerbruker = true;
                             }
                         }
                         else if (line.ToLower().StartsWith("lockname=", true, CultureInfo.CurrentCulture))
                         {
                             // Example: lockname=srv:1234 sets Name to srv:1234, Hostname to srv
                             // and TFSPort to 1234; without a colon, or with nothing after it,
                             // TFSPort is left as it was.
                             m_lockmanager.Name = line.Split('=')[1];
                             m_cordelserver.Hostname = line.Split('=')[1].Split(':')[0];
                             if (line.Contains(":")) {
                                 string port=line.Split(':')[1];
                                 if (!string.IsNullOrEmpty(port)) m_cordelserver.TFSPort = Convert.ToInt32(port);
                             }
                         }
                         else if (line.ToLower().StartsWith("cordelserverport=", true, CultureInfo.CurrentCulture))
                         {
                             // A value that is not a number makes int.Parse throw, and nothing in
                             // this file catches it.
                             m_cordelserver.MSGPort = int.Parse(line.Split('=')[1]);
                         }
                     }
                 }
             }
             return m_flerbruker;
        }
        
        /// <summary>
        /// Can be called again to refresh the data, so it first clears every partner's
        /// DetectedInLockmanager flag. It runs lmclear.exe -s -a with the lock manager name, takes
        /// the lines after the USERS header, keeps each entry's name up to its first colon, and
        /// turns partner task names into Partner objects and all other names into users.
        /// </summary>
        public void GetUsers()
        {
            string output = string.Empty;
			m_users = new List<string>();

            if (m_scpartner != null)
                m_scpartner.DetectedInLockmanager = false;
            if (m_handymanpartner != null)
                m_handymanpartner.DetectedInLockmanager = false;
            if (m_htserver != null)
                m_htserver.DetectedInLockmanager = false;

            if (!m_flerbruker)
                return;

            //Clear users in Lockmanager, if Lockmanager
            if (m_lockmanager.Name == "lockmgr")
                return;

            try
            {
                using (Process p = new Process())
                {
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    p.StartInfo.FileName = Directory.GetCurrentDirectory() + "\\lmclear.exe";
                    p.StartInfo.Arguments = "-s -a " + m_lockmanager.Name;
                    p.StartInfo.RedirectStandardOutput = true;
                    p.StartInfo.UseShellExecute = false;
                    p.Start();
                    // Output is read fully before waiting, so a full output pipe cannot block the
                    // child while this waits for it to exit.
                    output = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                }

                string[] lines = output.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                int index = -1;
                for (int i = 0; i < lines.Count(); i++)
                {
                    int num = lines[i].IndexOf("USERS");
                    if (num >= 0)
                    {
                        //CPU TIME   USERS
                        index = i + 2;
                        break;
                    }
                }

                List<string> tmp = new List<string>();
                if (index != -1)
                {
                    for (int i = index; i < (lines.Count()); i++)
                    {
                        // Lines holding "address:" after their first character are dropped; lines
                        // without it are kept.
                        if (lines[i].ToLower().IndexOf("address:") <= 0)
                        {
                            int colon = lines[i].IndexOf(":");
                            if (colon >= 0)
                            {
                                tmp.Add(lines[i].Substring(0, colon).Trim());
                            }
                            else
                            {
                                tmp.Add(lines[i].Trim());
                            }
                        }
                    }
                }
                else
                {
                    m_users = null;
                    return;
                }

                foreach (string item in tmp)
                {
                    string name = string.Empty;
                    if (item.StartsWith("sswork_"))
                    {
                        // Drops the seven-character prefix: sswork_pc12 becomes pc12.
                        name = item.Substring(7, item.Length - 1 - 6);
                    }
                    else
                    {
                        name = item;
                    }

                    if (!item.StartsWith("local"))
                    {
                        // The switch tests the whole lowered entry, not the shortened name.
                        switch (item.ToLower())
                        {
                            case "lmclear0":
                                continue;
                            case "scptask":
                                // A partner is created once, with the share path when known and
                                // the working directory otherwise, and its constructor runs
                                // detection; later calls only set the flag again.
                                if (m_scpartner == null)
                                    m_scpartner = new Partner(Partner.PartnerType.SCPartner, m_skwShareOpen!=null? m_skwShareOpen:m_melrefenDir);
                                m_scpartner.DetectedInLockmanager = true;
                                continue;
                            case "hmptask":
                                if (m_handymanpartner == null)
                                    m_handymanpartner = new Partner(Partner.PartnerType.HandymanPartner, m_skwShareOpen != null ? m_skwShareOpen : m_melrefenDir);
                                m_handymanpartner.DetectedInLockmanager = true;
                                continue;
                            case "htermserver":
                                if (m_htserver == null)
                                    m_htserver = new Partner(Partner.PartnerType.HTServer, m_skwShareOpen != null ? m_skwShareOpen : m_melrefenDir);
                                m_htserver.DetectedInLockmanager = true;
                                continue;
                            default:
                            bool exists = false;
                            //Fix to double names in list on Windows 2000
                            foreach (string s in m_users)
                            {
                                if (s == name)
                                {
                                    exists = true;
                                }
                            }

                            if(item != "" && ! exists)
                                    m_users.Add(name);
                            continue;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On failure the user list becomes null, while partner objects created before the
                // error remain.
                Tools.DebugMessage("Klarte ikke å hente liste over brukere: " + e.Message);
                m_users = null;
            }
        }
        

        /// <summary>
        /// Reads all of skw.exe and looks for version markers in a fixed order, from 6 up to 15;
        /// the first one found decides, so a file holding several markers reports the lowest. Byte
        /// matching is case-sensitive.
        /// </summary>
        short GetRDMVersion() //By searching in binary SKW.EXE for string of rdm-dll or tableversion
        {
            if (!skw.Exists)
                return -1;
            try
            {
                byte[] content = File.ReadAllBytes(skw.FullName);
                
                //RDM 6
                if (SearchBuffer("rdm6.dll", ref content))
                {
                    return 6;
                }
                //RDM 8
                if (SearchBuffer("RDME8.DLL", ref content))
                {
                    return 8;
                }
                //RDM 10
                if (SearchBuffer("ss_rdm10.dbd", ref content))
                {
                    return 10;
                }
                //RDM 11
                if (SearchBuffer("ss_RDM11.dbd", ref content))
                {
                    return 11;
                }
                //RDM 12
                if (SearchBuffer("ss_RDM12.dbd", ref content))
                {
                    return 12;
                }
                //RDM 13
                if (SearchBuffer("ss_RDM13.dbd", ref content))
                {
                    return 13;
                }
                //RDM 14
                if (SearchBuffer("ss_RDM14.dbd", ref content))
                {
                    return 14;
                }
                //RDM 15?
                if (SearchBuffer("ss_RDM15.dbd", ref content))
                {
                    return 15;
                }
                
                else
                {
                    content=null;
                    return 0;
                }
            }

            catch (Exception e)
            {
                Tools.DebugMessage("Klarte ikke lese RDM-versjon fra SKW.EXE: " + e.Message);
                return 0;
            }
        }

        /// <summary>
        /// A plain byte-by-byte search for the UTF-8 bytes of the string. The outer bound keeps i+j
        /// inside the buffer: with a 10-byte buffer and a 3-byte pattern, i goes up to 7.
        /// </summary>
        bool SearchBuffer(string searchstring, ref byte[] buffer)
        {
            byte[] searchdata = Encoding.UTF8.GetBytes(searchstring);
            for (int i = 0; i <= buffer.Length - searchdata.Length; i++)
            {
                if (buffer[i]==searchdata[0])
                {
                    int j = 1;
                    while (j < searchdata.Length && buffer[i+j]==searchdata[j])
                    {
                        j++;
                    }
                    if (j == searchdata.Length)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Takes the first line of SkwShareOpen.000 as the share path. FileShare.ReadWrite lets the
        /// file be read while another process has it open for writing. Read errors and a value that
        /// is not an absolute path are logged, and m_skwShareOpen stays null.
        /// </summary>
        void CheckSkwShareOpen() //For RDM 6 and 8: Check current shareopen by reading .shareopen file
        {
            FileInfo shareopen = new FileInfo(Directory.GetCurrentDirectory() + "\\SkwShareOpen.000");
            if (shareopen.Exists)
            {
                try
                {
                    using (FileStream fs = File.Open(shareopen.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (StreamReader sr = new StreamReader(fs, Encoding.Default))
                    {
                        string path = sr.ReadLine();
                        if (path != null) m_skwShareOpen = new Uri(path);
                    }
                }

                catch (Exception e)
                {
                    Tools.DebugMessage("Klarte ikke å lese SkwShareOpen: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Decides whether this machine is the server. For version 10 and up with a known lock
        /// manager host, that host decides. Otherwise the host of a UNC directory decides, and a
        /// directory whose Uri reports loopback counts as local. Anything else leaves the false set
        /// by the constructor.
        /// </summary>
        void CheckIfRunningOnServer() //Check on what pc we are running on
        { 
            //First off, uri to check depends on if we are in multi-user mode and if rdm is 6/8
            Uri dir;
            if (m_flerbruker && m_skwShareOpen != null)
                dir = m_skwShareOpen;
            else
                dir = m_melrefenDir;

            if (m_rdm >= 10 && m_lockmanager.Hostname != null)
            {
                m_runningOnServer = Tools.HostIsLocal(m_lockmanager.Hostname);
                return;
            }

            if (dir.IsUnc)
            {
                m_runningOnServer = Tools.HostIsLocal(dir.Host);
                return;
            }
            if (dir.IsLoopback)
            {
                m_runningOnServer = true;
            }
        }

        /// <summary>
        /// Requires admin only on the server, and there only when a partner object exists, the lock
        /// manager reports IsRDM6, or a database upgrade was requested.
        /// </summary>
        public bool AdminRequiredForUpgrade() //If we are running on server we need local admin rights to be able to stop partners
        {
            if (RunningOnServer)
            {
                if (m_handymanpartner != null || m_htserver != null || m_scpartner != null)
                    return true;

                if (m_lockmanager.IsRDM6)
                    return true;

                if (m_rdmUpgrade)
                    return true;
            }
            return false;
        }
    }
}

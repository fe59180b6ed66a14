/*
 * Works out which release is installed in the working directory. CheckInstalledVersion takes the
 * RDM version from SystemInfo and reads the database version, either from two local data files or
 * from the server. It then reads the program version from skw.exe, adjusts it against the database
 * version and builds the display name. UpdateNameAndVersion later overwrites the name and
 * major.minor but keeps the build. A failed or missing read sets the affected version to 0.0.
 */
using System;
using System.ServiceProcess;
using System.IO;
using System.Diagnostics;

namespace Oppdatering
{
    class MelrefenVersion
    {
        private Version m_exeVersion;
        private DateTime m_exeDate;
        private Version m_dbVersion;
        private Int16 m_rdm;
        private String m_name;
        /// <summary>
        /// The paths are fixed from the working directory when the object is created, so a later
        /// directory change does not move them.
        /// </summary>
        private FileInfo skw = new FileInfo(Directory.GetCurrentDirectory() + "\\skw.exe");
        private FileInfo basidata = new FileInfo(Directory.GetCurrentDirectory() + "\\data\\basidata.dat");
        private FileInfo databaseskjema = new FileInfo(Directory.GetCurrentDirectory() + "\\data\\ss.dbd");

        public Version ExeVersion { get { return m_exeVersion; } set { m_exeVersion = value; } }
        public DateTime ExeDate { get { return m_exeDate; } }
        public Version DBVersion { get { return m_dbVersion; } }
        public Int16 RDMVersion { get { return m_rdm; } }
        public String Name { get { return m_name; } set { m_name = value; } }

        /// <summary>
        /// Needs m_exeVersion set first, by CheckInstalledVersion or the setter, or it throws.
        /// Example: 1.5.30 with ver 1.6 becomes 1.6.30, and 1.5 without a build becomes 1.6.
        /// </summary>
        public void UpdateNameAndVersion(String name, Version ver)
        {
            m_name = name;
            if (m_exeVersion.Build == -1) m_exeVersion = new Version(ver.Major, ver.Minor);
            else m_exeVersion = new Version(ver.Major, ver.Minor, m_exeVersion.Build);
        }

        public void CheckInstalledVersion(SystemInfo sysinfo)
        {
            m_rdm = sysinfo.RDMVersion;
            // RDM versions below 10 read the version from local files. Otherwise the MelrefenServer
            // is asked.
            if (m_rdm < 10)
            {
                Int16 rev = 0;

                if (databaseskjema.Exists)
                {
                    try
                    {
                        using (FileStream sr = File.OpenRead(databaseskjema.FullName))
                        {
                            // A little-endian 16-bit value at byte 6 of ss.dbd serves as an
                            // offset. The 16-bit value 10 bytes past that offset in basidata.dat
                            // is what gets converted to the version.
                            sr.Seek(6, SeekOrigin.Begin);
                            BinaryReader br = new BinaryReader(sr);
                            rev = br.ReadInt16();
                        }

                        Int16 brev = 0;
                        if (basidata.Exists)
                        {
                            // FileShare.ReadWrite lets the read work while another process has the
                            // file open for writing.
                            using (FileStream sr = File.Open(basidata.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                sr.Seek((rev + 10), SeekOrigin.Begin);
                                BinaryReader br = new BinaryReader(sr);
                                brev = br.ReadInt16();
                            }

                            // Values below 10000, negative ones included, count as no version and
                            // give 0.0.
                            if (brev < 10000)
                            {
                                m_dbVersion = new Version();
                            }
                            else
                            {
                                m_dbVersion = Tools.ShortToVersion(brev);
                            }
                        }
                        else
                        {
                            Tools.ShowMessage("Finner ikke Basidata.dat! Klarer ikke å hente versjon fra installerte Melrefen.");
                            m_dbVersion = new Version();
                        }
                    }
                    catch (Exception e)
                    {
                        Tools.ShowMessage("Klarer ikke hente databaserevisjon. Exception: " + e.Message);
                        m_dbVersion = new Version();
                    }
                }
                else
                {
                    Tools.ShowMessage("Finner ikke databaseskjema (ss.dbd)! Klarer ikke å hente versjon fra installerte Melrefen.");
                    m_dbVersion = new Version();
                }
            }
            else
            {
                // A result of 0 or less counts as failure: the version becomes 0.0 and a message
                // box names the server's message port.
                Int16 rev = sysinfo.MelrefenServer.GetServerVersion();
                if (rev > 0)
                {
                    m_dbVersion = Tools.ShortToVersion(rev);
                }
                else
                {
                    m_dbVersion = new Version();
                    String mes = String.Format("Klarte ikke å hente versjon av Melrefen fra server (port {0}). MelrefenServer må trolig oppdateres manuelt for at dette programmet skal fungere.", sysinfo.MelrefenServer.MSGPort);
                    System.Windows.Forms.MessageBox.Show(mes);
                }
            }
            
            if (skw.Exists)
            {
                try
                {
                    FileVersionInfo fv = FileVersionInfo.GetVersionInfo(skw.FullName);
                    if (fv.FileVersion != null)
                    {
                        m_exeVersion = new Version(fv.FileVersion);
                    }
                    else
                    {
                        m_exeVersion = new Version();
                    }
                    m_exeDate = skw.LastWriteTime;
                }
                catch (Exception)
                {
                    m_exeVersion = new Version();
                }
            }
            else
            {
                m_exeVersion = new Version();
            }

            // When no program version was found, major.minor of the database version is used, e.g.
            // database 1.6.40 gives 1.6.
            if (m_exeVersion.Major == 0)
            {
                m_exeVersion = new Version(m_dbVersion.Major, m_dbVersion.Minor);
            }

            // The program version is raised to match a newer database minor version, keeping the
            // build if it has one.
            if (m_dbVersion.Minor > m_exeVersion.Minor)
            {
                // Only the minor numbers are compared, e.g. program 1.5.30 with database 1.6.40
                // becomes 1.6.30.
                if (m_exeVersion.Build == -1) m_exeVersion = new Version(m_dbVersion.Major, m_dbVersion.Minor);
                else m_exeVersion = new Version(m_dbVersion.Major, m_dbVersion.Minor, m_exeVersion.Build);
            }

            // Below minor 6, only major.minor is kept, e.g. 1.5.30 becomes 1.5.
            if (m_exeVersion.Minor < 6)
            {
                m_exeVersion = new Version(m_exeVersion.Major, m_exeVersion.Minor);
            }

            // At minor 6 the build is dropped when it is 1 to 21 or 99, e.g. 1.6.15 becomes 1.6,
            // while 1.6.22 and 1.6.0 keep theirs.
            if (m_exeVersion.Minor == 6)
            {
                if (m_exeVersion.Build < 22 && m_exeVersion.Build > 0 || m_exeVersion.Build == 99)
                {
                    m_exeVersion = new Version(m_exeVersion.Major, m_exeVersion.Minor);
                }
            }

            // Example: database 1.6.40 gives the prefix followed by 1.6, and 0.0 after a failed
            // read gives the prefix followed by 0.0.
            m_name = "Melrefen " + m_dbVersion.ToString(2);
            // Exact three-part database versions map to lettered release names. All others use
            // "Melrefen major.minor".
            switch (m_dbVersion.ToString())
            {
                case "1.3.32":
                    m_name = "Melrefen 1.3a";
                    break;
                case "1.3.45":
                    m_name = "Melrefen 1.3b";
                    break;
                case "1.3.64":
                    m_name = "Melrefen 1.3c";
                    break;
            }
        }
    }
}

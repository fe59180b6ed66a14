/*
 * Plain holder for one service instance's settings: name, ports, paths, log level, session count,
 * status text, host and server kind. Each is a field behind a get/set property with no checks.
 * VersionString is the only derived value, and the constructor supplies every default except Type.
 */
using System;
using System.IO;

namespace Oppdatering
{
    /// <summary>
    /// Describes one MelrefenServer service instance; the constructor fills in defaults for a new
    /// install, all of which callers may overwrite through the setters.
    /// </summary>
    public class MelrefenServerBrowserItem
    {
        private int m_serviceversion;
        private string m_name;
        private int m_msgport;
        private int m_tfsport;
        private string m_servicePath;
        private string m_dbPath;
        private string m_documentRoot;
        private int m_loglevel;
        private string m_servicestatus;
        private string m_hostname;
        /// <summary>
        /// Not set by the constructor, so it starts at New, the enum's first value.
        /// </summary>
        private ServerType m_type;
        private int m_numsessions;

        public int ServiceVersion
        {
            get { return m_serviceversion; }
            set { m_serviceversion = value; }
        }

        /// <summary>
        /// Formats the service version with a V. prefix; for example, 1 gives "V.1".
        /// </summary>
        public string VersionString
        {
            get { return String.Format("V.{0}", m_serviceversion); }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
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

        public string ServicePath
        {
            get { return m_servicePath; }
            set { m_servicePath = value; }
        }

        public string DBPath
        {
            get { return m_dbPath; }
            set { m_dbPath = value; }
        }

        public string DocumentRoot
        {
            get { return m_documentRoot; }
            set { m_documentRoot = value; }
        }

        public int Loglevel
        {
            get { return m_loglevel; }
            set { m_loglevel = value; }
        }

        public string ServiceStatus
        {
            get { return m_servicestatus; }
            set { m_servicestatus = value; }
        }

        public string Hostname
        {
            get { return m_hostname; }
            set { m_hostname = value; }
        }

        public ServerType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public int NumSessions
        {
            get { return m_numsessions; }
            set { m_numsessions = value; }
        }

        public enum ServerType
        {
            New,
            Existing,
            Host
        }

        public MelrefenServerBrowserItem()
        {
            m_name = "MelrefenServer";
            m_tfsport = 21553;
            m_msgport = 1640;
            m_loglevel = 0;
            m_numsessions = 2;
            // Both paths come from the process's working directory at construction time, so an
            // item built after the directory changes gets different paths. With working directory
            // D, DBPath is D\Data and DocumentRoot is D.
            m_dbPath = Path.Combine(Directory.GetCurrentDirectory(), "Data");
            m_documentRoot = Directory.GetCurrentDirectory();
            m_servicePath = @"C:\MelrefenServers\MelrefenServer";
            // Placeholder status text that stays until a caller sets a real one.
            m_servicestatus = "Ukjent";
            m_hostname = "localhost";
            // Matches the service version that MelrefenReleases assigns to a release with no
            // serviceversion element.
            m_serviceversion = 1;
        }
    }
}

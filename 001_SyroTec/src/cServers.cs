/*
 * Holds the configuration and status of one server instance, such as ports, paths, versions and
 * session count, as plain properties with no checks or derived values. The two constructors differ
 * only in what they fill in: one blanks strings and zeroes numbers, the other copies every
 * argument and marks the status as "Ukjent".
 */
namespace SyroTec
{
    class cServers
   {
        
        string _Navn;
        int _TfPort;
        int _MsgPort;
        string _DbPath;
        string _DocPath;
        int _Logglevel;
        /// <summary>
        /// Only the full constructor gives this a value; after the empty one it stays null until
        /// set.
        /// </summary>
        string _ServiceStatus;
        int _DbVersion;
        string _InstallVersion;
        int _Numsessions;
        string _Installdir;

        public int Numsessions
        {
            get { return _Numsessions; }
            set { _Numsessions = value; }
        }

        public string Installdir
        {
            get { return _Installdir; }
            set { _Installdir = value; }
        }
    
        public string Navn
        {
            get { return _Navn; }
            set { _Navn = value; }
        }

        public int TfPort
        {
            get { return _TfPort; }
            set { _TfPort = value; }
        }

        public int MsgPort
        {
            get { return _MsgPort; }
            set { _MsgPort = value; }
        }

        public string DbPath
        {
            get { return _DbPath; }
            set { _DbPath = value; }
        }

        public string DocumentRootPath
        {
            get { return _DocPath; }
            set { _DocPath = value; }
        }

        public int Logglevel
        {
            get { return _Logglevel; }
            set { _Logglevel = value; }
        }

        public string ServiceStatus
        {
            get { return _ServiceStatus; }
            set { _ServiceStatus = value; }
        }

        public int DbVersion
        {
            get { return _DbVersion; }
            set { _DbVersion = value; }
        }

        /// <summary>
        /// Backed by _InstallVersion, which the full constructor fills from its serverversion
        /// parameter.
        /// </summary>
        public string ServerVersion
        {
            get { return _InstallVersion; }
            set { _InstallVersion = value; }
        }
        

        /// <summary>
        /// Every string field except _ServiceStatus starts empty rather than null, and _Logglevel
        /// keeps its default 0.
        /// </summary>
        public cServers()
        {
            _Navn = "";
            _TfPort = 0;
            _MsgPort = 0;
            _DbPath = "";
            _DocPath = "";
            _DbVersion = 0;
            _InstallVersion = "";
            _Numsessions = 0;
            _Installdir = "";
        }

        /// <summary>
        /// Each argument is stored as given, with no range or null check. Logglevel is not a
        /// parameter and stays 0 unless set later.
        /// </summary>
        public cServers(string name, int tfport, int msgport, string dbpath, string docpath, int dbver, string serverversion, int numsessions, string installdir)
        {
             _Navn = name;
            _TfPort = tfport;
            _MsgPort = msgport;
            _DbPath = dbpath;
            _DocPath = docpath;
            ServiceStatus = "Ukjent";
            _DbVersion = dbver;
            _InstallVersion = serverversion;
            _Numsessions = numsessions;
            _Installdir = installdir;
    
        }
    }
}

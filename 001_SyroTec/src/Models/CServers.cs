/*
 * Plain data holder for one installed service instance. It holds the name, the two ports, the
 * database and document paths, log level, status text, database version and install version, plus
 * the session count and install folder for version-2 installs. tools.GetServiceParam fills one
 * from the service's registry Parameters key, and tools.ListInstalledServers collects them into a
 * list. No member checks or converts its input.
 */
namespace SyroTec.Models
{
    public class cServers
    {
        /// <summary>
        /// Service name; GetServiceParam sets it from the registry subkey name, so it matches the
        /// name ServiceController uses for the same service.
        /// </summary>
        private string _Navn;
        private int _TfPort;
        private int _MsgPort;
        private string _DbPath;
        private string _DocPath;
        private int _Logglevel;
        /// <summary>
        /// Display text such as the values tools.CheckServiceStatus returns; the parameterless
        /// constructor leaves it null.
        /// </summary>
        private string _ServiceStatus;
        private int _DbVersion;
        /// <summary>
        /// Backs ServerVersion; GetServiceParam stores the registry Installversion value here, or
        /// "V.1" when that value is absent.
        /// </summary>
        private string _InstallVersion;
        /// <summary>
        /// Together with _Installdir, only read from the registry when ServerVersion is "V.2";
        /// otherwise it stays at its initial value.
        /// </summary>
        private int _Numsessions;
        private string _Installdir;

        /// <summary>
        /// Antall sesjoner (v2)
        /// </summary>
        public int Numsessions
        {
            get { return _Numsessions; }
            set { _Numsessions = value; }
        }
        /// <summary>
        /// Installasjonsmappe (v2)
        /// </summary>
        public string Installdir
        {
            get { return _Installdir; }
            set { _Installdir = value; }
        }

        /// <summary>
        /// Navn på Serveren (Servicenavn)
        /// </summary>
        public string Navn
        {
            get { return _Navn; }
            set { _Navn = value; }
        }
        /// <summary>
        /// Portnummer til Melrefen
        /// </summary>
        public int TfPort
        {
            get { return _TfPort; }
            set { _TfPort = value; }
        }
        /// <summary>
        /// Portnummer til meldingsserveren
        /// </summary>
        public int MsgPort
        {
            get { return _MsgPort; }
            set { _MsgPort = value; }
        }
        /// <summary>
        /// Sti til databasen
        /// </summary>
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
        /// <summary>
        /// Loggleveloen
        /// </summary>
        public int Logglevel
        {
            get { return _Logglevel; }
            set { _Logglevel = value; }
        }
        /// <summary>
        /// Statusen til servicen
        /// </summary>
        public string ServiceStatus
        {
            get { return _ServiceStatus; }
            set { _ServiceStatus = value; }
        }
        /// <summary>
        /// Databaseversjon
        /// </summary>
        public int DbVersion
        {
            get { return _DbVersion; }
            set { _DbVersion = value; }
        }
        /// <summary>
        /// Serverversjon
        /// </summary>
        public string ServerVersion
        {
            get { return _InstallVersion; }
            set { _InstallVersion = value; }
        }


        /// <summary>
        /// Sets every string field except _ServiceStatus to empty and the numbers to 0, so
        /// ServiceStatus stays null until something assigns it.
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
        /// Sets ServiceStatus to "Ukjent" and leaves Logglevel at 0; no argument is checked.
        /// </summary>
        public cServers(string name, int tfport, int msgport, string dbpath, string docpath,int dbver,string serverversion,int numsessions,string installdir)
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

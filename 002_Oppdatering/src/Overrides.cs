/*
 * Holds user-selectable switches for how the update runs, each a plain field behind a get/set
 * property. CheckList reads UpgradeMelrefenServer: Yes can add the server row on RDM 10 or newer,
 * while No only changes that row's text.
 */
namespace Oppdatering
{
    public class Overrides
    {
        private bool m_rename;
        private bool m_showAllVersions;
        private bool m_skipBackup;
        private bool m_rdmUpgrade;
        private Choice m_upgradeMelrefenServer;
        private bool m_debugInfo;
        private bool m_forceUpgrade;

        public bool Rename
        {
            get { return m_rename; }
            set { m_rename = value; }
        }

        public bool ShowAllVersions
        {
            get { return m_showAllVersions; }
            set { m_showAllVersions = value; }
        }

        public bool SkipBackup
        {
            get { return m_skipBackup; }
            set { m_skipBackup = value; }
        }

        public bool RdmUpgrade
        {
            get { return m_rdmUpgrade; }
            set { m_rdmUpgrade = value; }
        }

        public Choice UpgradeMelrefenServer
        {
            get { return m_upgradeMelrefenServer; }
            set { m_upgradeMelrefenServer = value; }
        }

        public bool DebugInfo
        {
            get { return m_debugInfo; }
            set { m_debugInfo = value; }
        }

        public bool ForceUpgrade
        {
            get { return m_forceUpgrade; }
            set { m_forceUpgrade = value; }
        }

        /// <summary>
        /// Auto is the constructor's default and adds no server row by itself.
        /// </summary>
        public enum Choice { Auto, Yes, No }

        /// <summary>
        /// RdmUpgrade is not assigned here and keeps the bool default of false.
        /// </summary>
        public Overrides()
        {
            m_rename = false;
            m_showAllVersions = false;
            m_skipBackup = false;
            m_debugInfo = false;
            m_upgradeMelrefenServer = Choice.Auto;
            m_forceUpgrade = false;
        }
    }
}

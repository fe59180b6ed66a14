/*
 * Carries the description of one release as settable properties: program and database versions
 * with the program date, download addresses for several zip packages and a changelog, display
 * text, and flags for the database, lock manager and server upgrades it needs. No property checks
 * its value, and the reference-typed ones stay null until set.
 */
using System;

namespace Oppdatering
{
    public class MelrefenReleaseItem
    {
        private String m_name;
        private Version m_exeVersion;
        private DateTime m_exeDate;
        private Version m_dbVersion;
        private Int16 m_rdm;
        private Boolean m_hidden;
        /// <summary>
        /// MelrefenServerZipUrl reads and writes m_cordelserverZipUrl; each of the other four
        /// fields backs the property of matching name.
        /// </summary>
        private Uri m_melrefenZipUrl, m_scPartnerZipUrl, m_handymanPartnerZipUrl, m_htserverZipUrl, m_cordelserverZipUrl;
        /// <summary>
        /// Starts at 0 explicitly; the other value fields take their type defaults, such as false
        /// and DateTime.MinValue.
        /// </summary>
        private Int32 m_serviceversion = 0;
        private Boolean m_needDBUpgrade;
        private Boolean m_needLockManagerUpgrade;
        private Boolean m_needServerUpgrade;
        private Uri m_changelogUrl;
        private Version m_requiredDBVersion;
        private String m_upgradeInfo, m_description;
        private String m_Header;
        private Boolean m_upgradeable;

        public String Name { get { return m_name; } set { m_name = value; } }
        public Version ExeVersion { get { return m_exeVersion; } set { m_exeVersion = value; } }
        public DateTime ExeDate { get { return m_exeDate; } set { m_exeDate = value; } }
        public Version DBVersion { get { return m_dbVersion; } set { m_dbVersion = value; } }
        /// <summary>
        /// Kept as a 16-bit value, the same type MelrefenVersion uses for its RDM version.
        /// </summary>
        public Int16 RDMVersion { get { return m_rdm; } set { m_rdm = value; } }
        public Boolean Hidden { get { return m_hidden; } set { m_hidden = value; } }
        public Uri MelrefenZipUrl { get { return m_melrefenZipUrl; } set { m_melrefenZipUrl = value; } }
        public Uri SCPartnerZipUrl { get { return m_scPartnerZipUrl; } set { m_scPartnerZipUrl = value; } }
        public Uri HandymanPartnerZipUrl { get { return m_handymanPartnerZipUrl; } set { m_handymanPartnerZipUrl = value; } }
        public Uri HTServerZipUrl { get { return m_htserverZipUrl; } set { m_htserverZipUrl = value; } }
        public Uri MelrefenServerZipUrl { get { return m_cordelserverZipUrl; } set { m_cordelserverZipUrl = value; } }
        public Int32 ServiceVersion { get { return m_serviceversion; } set { m_serviceversion = value; } }
        public Boolean NeedDBUpgrade { get { return m_needDBUpgrade; } set { m_needDBUpgrade = value; } }
        public Boolean NeedLockManagerUpgrade { get { return m_needLockManagerUpgrade; } set { m_needLockManagerUpgrade = value; } }
        public Boolean NeedServerUpgrade { get { return m_needServerUpgrade; } set { m_needServerUpgrade = value; } }
        public Uri ChangelogUrl { get { return m_changelogUrl; } set { m_changelogUrl = value; } }
        public Version RequiredDBVersion { get { return m_requiredDBVersion; } set { m_requiredDBVersion = value; } }
        public String UpgradeInfo { get { return m_upgradeInfo; } set { m_upgradeInfo = value; } }
        public String Description { get { return m_description; } set { m_description = value; } }
        public String Header { get { return m_Header; } set { m_Header = value; } }
        public Boolean Upgradeable { get { return m_upgradeable; } set { m_upgradeable = value; } }

        /// <summary>
        /// Returns the name, so controls that list items through ToString, such as a list box, show
        /// it; returns null when no name is set.
        /// </summary>
        public override string ToString()
        {
            return this.m_name;
        }
    }
}

/*
 * Turns the update configuration XML into the list of releases offered for the installed version.
 * The constructor runs three steps in order. GetReleases parses each configured release and
 * downloads its own release XML for version, date and RDM data. TrimReleases drops releases that
 * cannot apply to this install. ProcessItems marks the rest hidden or upgradeable, sets the flags
 * CheckList reads and composes each header and description. Between trimming and processing, the
 * installed version's name and exe version are taken from the first configured release with the
 * same DB version.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Globalization;

namespace Oppdatering
{
    internal class MelrefenReleases
    {
        /// <summary>
        /// Name and exe version of the first release seen for a DB version, stored per DB version
        /// in m_releaseNames.
        /// </summary>
        private struct NameAndVerStruct
        {
            public string Name;
            public Version ExeVersion;
        }

        private MelrefenVersion m_installed;
        private SystemInfo m_sysinfo;

        /// <summary>
        /// Filled in GetReleases before trimming, so a release that TrimReleases later removes can
        /// still name the installed version.
        /// </summary>
        private Dictionary<Version, NameAndVerStruct> m_releaseNames = new Dictionary<Version, NameAndVerStruct>();
        private List<MelrefenReleaseItem> m_items = new List<MelrefenReleaseItem>();
        public List<MelrefenReleaseItem> Items
        {
            get { return m_items; }
        }

        private string m_configXml;

        /// <summary>
        /// Set by TrimReleases when a release passed every other rule but needs a newer DB than the
        /// one installed.
        /// </summary>
        private bool m_moreAvailable;
        public bool MoreAvailable
        {
            get { return m_moreAvailable; }
        }

        public MelrefenReleases(string xmldata, SystemInfo sysinfo, MelrefenVersion cordelversion)
        {
            m_configXml = xmldata;
            m_sysinfo = sysinfo;
            m_installed = cordelversion;

            // Installs below DB 1.3 leave Items empty and MoreAvailable false.
            if (m_installed.DBVersion < new Version(1, 3))
            {
                return;
            }

            GetReleases();

            // With no releases parsed, no names are looked up and nothing is processed.
            if (m_items.Count > 0)
            {
                TrimReleases();
                if (m_releaseNames.ContainsKey(m_installed.DBVersion))
                {
                    NameAndVerStruct release = m_releaseNames[m_installed.DBVersion];
                    m_installed.UpdateNameAndVersion(release.Name, release.ExeVersion);
                }
                ProcessItems();
            }
        }

        /// <summary>
        /// Read available versions from XML configuration file
        /// </summary>
        private void GetReleases()
        {
            XmlDocument d = new XmlDocument();
            d.LoadXml(m_configXml);
            // Each Release element under the MelrefenUpdate root becomes one item; child element
            // names are matched case-insensitively, and unknown children are ignored.
            XmlNodeList nodes = d.SelectNodes("/MelrefenUpdate/Release");
            foreach (XmlNode node in nodes)
            {
                MelrefenReleaseItem r = new MelrefenReleaseItem();
                // Default when the element is missing; 0 marks a value that did not parse as an
                // integer.
                r.ServiceVersion = 1;
                string releaseinfo = "";
                foreach (XmlNode child in node.ChildNodes)
                {
                    switch (child.Name.ToLower())
                    {
                        case "name":
                            r.Name = child.InnerText;
                            break;

                        case "zip":
                            if (child.InnerText != String.Empty)
                            {
                                r.MelrefenZipUrl = new Uri(child.InnerText);
                            }
                            break;

                        case "xml":
                            // Address of the release's own XML, downloaded only after all children
                            // are read.
                            releaseinfo = child.InnerText;
                            break;

                        case "changelog":
                            if (child.InnerText != String.Empty)
                            {
                                r.ChangelogUrl = new Uri(child.InnerText);
                            }
                            break;

                        case "info":
                            if (child.InnerText != String.Empty)
                            {
                                r.UpgradeInfo = child.InnerText;
                            }
                            break;

                        case "minimumdb":
                            if (child.InnerText != String.Empty)
                            {
                                r.RequiredDBVersion = new Version(child.InnerText);
                            }
                            break;

                        case "beta":
                            // Either "ja" or "yes", in any case, hides the release; any other
                            // value leaves Hidden as it was.
                            if (child.InnerText.ToLower() == "ja")
                            {
                                r.Hidden = true;
                            }
                            if (child.InnerText.ToLower() == "yes")
                            {
                                r.Hidden = true;
                            }
                            break;

                        case "scpartner":
                            if (child.InnerText != String.Empty)
                            {
                                r.SCPartnerZipUrl = new Uri(child.InnerText);
                            }
                            break;

                        case "handymanpartner":
                            if (child.InnerText != String.Empty)
                            {
                                r.HandymanPartnerZipUrl = new Uri(child.InnerText);
                            }
                            break;

                        case "htserver":
                            if (child.InnerText != String.Empty)
                            {
                                r.HTServerZipUrl = new Uri(child.InnerText);
                            }
                            break;

                        case "cordelserver":
                            if (child.InnerText != String.Empty)
                            {
                                r.MelrefenServerZipUrl = new Uri(child.InnerText);
                            }
                            break;

                        case "serviceversion":
                            if (child.InnerText != String.Empty)
                            {
                                try
                                {
                                    r.ServiceVersion = int.Parse(child.InnerText);
                                }
                                catch (Exception)
                                {
                                    r.ServiceVersion = 0;
                                }
                            }
                            break;
                    }
                }

                // read from original XML release info
                XmlDocument source = new XmlDocument();
                // If downloading or loading fails, this release is skipped entirely: it is added
                // neither to Items nor to m_releaseNames.
                try
                {
                    source.LoadXml(Tools.WebClient.DownloadString(releaseinfo));
                }
                catch 
                {
                    continue;
                }

                XmlNodeList sourceNodes = source.SelectNodes("/Release");
                foreach (XmlNode sourceNode in sourceNodes)
                {
                    foreach (XmlNode child in sourceNode.ChildNodes)
                    {
                        switch (child.Name.ToLower())
                        {
                            // Unlike the download, failures in these parses are not caught here
                            // and leave the constructor as exceptions.
                            case "exeversion":
                                r.ExeVersion = new Version(child.InnerText);
                                break;

                            case "dbversion":
                                r.DBVersion = new Version(child.InnerText);
                                break;

                            case "date":
                                // Dates use Norwegian (nb-NO) formatting with a colon as time
                                // separator and are read as local time.
                                CultureInfo c = new CultureInfo("nb-NO");
                                c.DateTimeFormat.TimeSeparator = ":";
                                r.ExeDate = DateTime.Parse(child.InnerText, c, DateTimeStyles.AssumeLocal);
                                break;

                            case "rdm":
                                // Accepts a bare number or one prefixed with rdm in any case; for
                                // example "RDM10" and "10" both give 10.
                                if (child.InnerText.ToLower().StartsWith("rdm"))
                                {
                                    r.RDMVersion = Convert.ToInt16(child.InnerText.Substring(3));
                                }
                                else
                                {
                                    r.RDMVersion = Convert.ToInt16(child.InnerText);
                                }
                                break;
                        }
                    }
                }

                m_items.Add(r);
                // Only the first release seen for each DB version supplies that version's name.
                // Releases with no dbversion element all share the DB version that
                // MelrefenReleaseItem gives them by default.
                if (!m_releaseNames.ContainsKey(r.DBVersion))
                {
                    NameAndVerStruct tmp = new NameAndVerStruct();
                    tmp.ExeVersion = r.ExeVersion;
                    tmp.Name = r.Name;
                    m_releaseNames.Add(r.DBVersion, tmp);
                }
            }
        }

        /// <summary>
        /// Removal waits for a second loop because m_items cannot change while it is being
        /// enumerated. Rules are checked in order and the first match drops the release, so
        /// MoreAvailable is only set for releases that passed every earlier rule.
        /// </summary>
        private void TrimReleases()
        {
            List<MelrefenReleaseItem> toTrim = new List<MelrefenReleaseItem>();
            foreach (MelrefenReleaseItem i in m_items)
            {
                // Releases with an older database than the installed one are never offered.
                if (i.DBVersion < m_installed.DBVersion)
                {
                    toTrim.Add(i);
                    continue;
                }

                // Outside an RDM upgrade, an install below RDM 10 is never offered an RDM 10 or
                // newer release.
                if ((m_installed.RDMVersion < 10) && (i.RDMVersion >= 10 && !m_sysinfo.RDMUpgrade))
                {
                    toTrim.Add(i);
                    continue;
                }

                // An RDM upgrade keeps only RDM 10 or newer releases on exactly the installed DB
                // version. Example: with DB 1.5 installed, a 1.5 release on RDM 10 stays and a 1.6
                // release is dropped.
                if (m_sysinfo.RDMUpgrade)
                {
                    if (i.RDMVersion < 10 || i.DBVersion != m_installed.DBVersion)
                    {
                        toTrim.Add(i);
                        continue;
                    }
                }

                // An install already on RDM 10 or newer is never offered an older RDM.
                if ((m_installed.RDMVersion >= 10) && (i.RDMVersion < 10))
                {
                    toTrim.Add(i);
                    continue;
                }

                // Example: with DB 1.5 installed, a release requiring DB 1.6 is dropped and
                // MoreAvailable becomes true.
                if (m_installed.DBVersion < i.RequiredDBVersion)
                {
                    m_moreAvailable = true;
                    toTrim.Add(i);
                    continue;
                }
            }
            if (toTrim.Count > 0)
            {
                foreach (MelrefenReleaseItem t in toTrim)
                {
                    m_items.Remove(t);
                }
            }
        }

        /// <summary>
        /// Works in two passes. The first counts the visible releases and finds the highest visible
        /// DB version; the second updates each release using those totals. Both totals are taken
        /// before the second pass hides anything, so availableVersions still includes releases
        /// hidden there.
        /// </summary>
        private void ProcessItems()
        {
            short availableVersions = 0;
            // A parameterless Version is 0.0, below any parsed DB version.
            Version highestAvailableDBVersion = new System.Version();
            foreach (MelrefenReleaseItem i in m_items)
            {
                if (!i.Hidden && i.DBVersion > highestAvailableDBVersion)
                    highestAvailableDBVersion = i.DBVersion;

                if (!i.Hidden)
                    availableVersions++;
            }

            StringBuilder desc = new StringBuilder();
            // Not cleared between releases, so each description repeats the upgrade info of every
            // earlier release whose DB minor exceeds the installed one, plus its own. Example: if
            // release A carries info a and release B carries info b, A shows a and B shows a and
            // b.
            StringBuilder upgradeInfo = new StringBuilder();
            foreach (MelrefenReleaseItem i in m_items)
            {
                // Example for the hide rule below: with DB 1.5 installed and visible releases at
                // 1.6 and 1.7, the 1.6 release is hidden, while releases at 1.5 or 1.7 are not.
                desc.Clear();

                //
                // Hide:
                //  - If DBVersion is higher than installed but isn't highest available version (i.e. 1.9.9.0 is higher than 1.9.0.0, but don't show this since it is not official release - we need our beta's)
                //
                if (i.DBVersion > m_installed.DBVersion && i.DBVersion < highestAvailableDBVersion)
                    i.Hidden = true;

                //
                // Check if version is upgradeable:
                // - If installed DB version is equal to or higher than DB version needed for version, then version is upgradeable
                // BUT
                // - A release of the same minor version dated earlier than the installed one is not upgradeable

                if (m_installed.DBVersion >= i.RequiredDBVersion)
                {
                    // In the same-minor case only the exe minor version and date are compared;
                    // build numbers play no part in upgradeability here.
                    i.Upgradeable = true;
                    if (m_installed.ExeVersion.Minor == i.ExeVersion.Minor)
                    {
                        if (i.ExeDate < m_installed.ExeDate)
                        {
                            i.Upgradeable = false;
                        }
                    }
                }
                else
                {
                    i.Upgradeable = false;
                }

                // If we are performing RDM upgrade, a release with a higher RDM version
                // is always upgradeable no matter what DB and EXE versions
                if (m_sysinfo.RDMUpgrade && i.RDMVersion > m_installed.RDMVersion)
                {
                    // Runs after the DB check but before the LockManager checks further down,
                    // which can still clear it.
                    i.Upgradeable = true;
                }

                // Special description need to be shown if user manually chooses to upgrade
                // from UF-15 => UF-16, or vice versa
                if (m_installed.ExeVersion.Minor == i.ExeVersion.Minor)
                {
                    // The same exe minor counts as the installed line. A later date gives a
                    // revision header, while an equal or earlier date gives the no-new-revisions
                    // header.
                    if (i.ExeDate > m_installed.ExeDate)
                    {
                        if (m_installed.ExeVersion.Build == i.ExeVersion.Build)
                        {
                            // Exe revision unchanged, but DB version has been increased
                            i.Header = "Revisjon " + i.ExeVersion.Build + " av " + i.Name +
                                " er tilgjengelig med nyere dato enn installert.";
                        }
                        else
                        {
                            // Exe revision increased, changes to program
                            i.Header = "Ny revisjon " + i.ExeVersion.Build + " av " + i.Name +
                                " er tilgjengelig.";
                        }
                    }
                    else
                    {
                        i.Header = "Ingen nye revisjoner er tilgjengelig for installert versjon av Melrefen.";
                    }
                    // Uses the first-pass count, in which releases already hidden are excluded;
                    // when only one release is visible, the note is left out.
                    if (availableVersions > 1)
                    {
                        desc.AppendLine("Ny hovedversjon av Melrefen er nå tilgjengelig." +
                            " Du kan velge denne via nedtrekksmenyen oppe til høyre.");
                        desc.AppendLine();
                    }
                }
                else
                {
                    // A release with any other exe minor version is presented as an explicit
                    // upgrade choice.
                    i.Header = "Du har valgt oppgradering til " + i.Name;
                }

                //
                // Get more detailed upgrade infomation regarding this version
                //
                if (!String.IsNullOrEmpty(i.UpgradeInfo) && i.DBVersion.Minor > m_installed.DBVersion.Minor)
                {
                    // Only the minor DB parts are compared: with 1.5 installed, 1.6 qualifies but
                    // 1.5.2 does not.
                    upgradeInfo.AppendLine(i.UpgradeInfo);
                }

                //
                // Release upgrade notes
                //
                if (i.DBVersion > m_installed.DBVersion)
                {
                    // CheckList reads this flag to add the partner stop and restart rows, the
                    // backup row and the database row.
                    i.NeedDBUpgrade = true;
                    if (m_sysinfo.RunningOnServer)
                    {
                        desc.Append("Denne versjonen krever at databasen oppdateres.");
                    }
                    else
                    {
                        desc.Append("Denne versjonen krever at databasen oppdateres. Oppdateringen bør derfor kjøres på serveren.");
                    }

                    // Example: installed DB 1.3 with release 1.4 crosses this boundary, while 1.4
                    // to 1.5 does not.
                    if (m_sysinfo.Flerbruker)
                    {
                        // Test for major DB version
                        if (m_installed.DBVersion.Minor < 4 && i.DBVersion.Minor >= 4)
                        {
                            desc.Append(Environment.NewLine);
                            desc.Append("Ny versjon av LockManager må installeres.");
                            // Only an RDM6 LockManager sets the flag that adds CheckList's
                            // LockManager row, although the notice above is shown either way.
                            if (m_sysinfo.LockManager.IsRDM6)
                            {
                                i.NeedLockManagerUpgrade = true;
                            }
                            if (m_sysinfo.LockManager.IsLocal)
                            {
                                if (Tools.HasAdminRights())
                                {
                                    desc.Append(" LockManager vil bli forsøkt oppdatert automatisk.");
                                }
                                else
                                {
                                    desc.Append(" Adminrettigheter er nødvendig for å oppdatere LockManager." +
                                        " Oppdatering ikke mulig, da dette ville ha hindret brukere i å logge seg på Melrefen");
                                    // Clears Upgradeable even if the RDM-upgrade rule above had
                                    // set it.
                                    i.Upgradeable = false;
                                }
                            }
                            else
                            {
                                desc.Append(" Oppdateringen MÅ derfor kjøres der LM er installert ("
                                    + m_sysinfo.LockManager.Hostname.ToUpper() + ")" +
                                    " slik at denne kan oppdateres.");
                                desc.Append(" Prøv å start oppdateringsprogrammet på server.");
                                // A LockManager on another host cannot be updated from here, so
                                // the release is not upgradeable; the hostname tells the user
                                // where to run the update.
                                i.Upgradeable = false;
                            }
                        }
                    }
                    if (m_sysinfo.PartnerDetected)
                    {
                        if (m_sysinfo.RunningOnServer)
                        {
                            if (Tools.HasAdminRights())
                            {
                                desc.AppendLine(" Partnerprogram vil bli forsøkt oppdatert.");
                            }
                            else
                            {
                                desc.AppendLine(" Partnerprogram må oppdateres. Dersom du kjører oppdateringen som administrator, vil dette skje automatisk.");
                            }
                        }
                        else
                        {
                            desc.AppendLine(" Partnerprogram må oppdateres manuelt (skjer automatisk når oppdatering kjøres på server).");
                        }
                    }
                    else
                    {
                        // Without partner programs, this only ends the database line.
                        desc.AppendLine();
                    }
                }

                // CheckList shows its MelrefenServer row whenever NeedServerUpgrade is set,
                // whatever the server override says.
                if ((i.NeedDBUpgrade) && (m_installed.RDMVersion >= 10))
                {
                    // Større DB-oppdatering og Melrefen kjøres på RDM 
                    // Vi må alltid oppdatere MelrefenServer.exe
                    i.NeedServerUpgrade = true;
                }

                //
                // If license will be invalid due to upgrade
                //
                if (i.DBVersion.Major == 1 && i.DBVersion.Minor > 7 && m_installed.DBVersion.Major == 1 && m_installed.DBVersion.Minor < 7)
                {
                    // Example: installed 1.6 with release 1.8 shows the licence note, but
                    // installed 1.7, or a 1.7 release, does not, since both comparisons are
                    // strict.
                    desc.AppendLine("Lisensen må lastes ned på nytt. Pass derfor på at du har lisens-id klar før oppdatering. Denne finner du blant" +
                        " annet på lisensarket.");
                }

                //
                // Append collected upgrade information
                //
                if (upgradeInfo.Length > 0)
                {
                    desc.AppendLine();
                    // The blank line before separates the accumulated upgrade info from the notes
                    // above it.
                    desc.AppendLine(upgradeInfo.ToString());
                }

                i.Description = desc.ToString();
            }
        }
    }
}

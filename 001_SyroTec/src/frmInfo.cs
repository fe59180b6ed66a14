/*
 * Fetches the available service versions from an update server as XML, lets the user tick versions
 * in a checked list, and hands the ticked ones to frmDownloadProgress. On Shown, the form loads
 * the list once, stores every parsed entry in the InstallServices field, shows only the non-beta
 * entries and ticks the last one shown. The check button and the beta checkbox re-query the server
 * and rebuild the list with either beta or non-beta entries. Before downloading, each ticked item
 * gets a LocalPath under a setup folder chosen by ServiceVersion, and any item whose dbVersion
 * resolves outside that folder is skipped. When the download dialog returns OK, this form's
 * DialogResult is set to OK too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Net;
using System.IO;

namespace SyroTec
{
    public partial class frmInfo : Form
    {
        /// <summary>
        /// Count of beta entries from the most recent GetVersion call; it is reset at the start of
        /// each call.
        /// </summary>
        private int numberOfBetas;

        /// <summary>
        /// Filled in Shown with every parsed entry, beta or not, each tagged with its ItemIndex.
        /// The check button handler uses its own local list of the same name instead.
        /// </summary>
        List<Models.InstallItem> InstallServices;

        public frmInfo()
        {
            InitializeComponent();
            InstallServices = new List<Models.InstallItem>();
        }

        private void frmInfo_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Re-downloads the version list and shows only one kind of entry: beta entries when
        /// cbShowBeta is ticked, otherwise non-beta ones. The last entry shown is ticked. A null
        /// result, whose error GetVersion has already reported, leaves the list empty.
        /// </summary>
        private void btnCheckMelrefenServiceVersion_Click(object sender, EventArgs e)
        {
            List<Models.InstallItem> InstallServices = GetVersion(VersionType.MelrefenService);
            lbService.Items.Clear();
            if (InstallServices == null)
                return;

            for (int i = 0; i < InstallServices.Count(); i++)
            {
                if (cbShowBeta.Checked && InstallServices[i].Beta)
                {
                    lbService.Items.Add(InstallServices[i]);
                }
                if (!cbShowBeta.Checked && InstallServices[i].Beta==false)
                {
                    lbService.Items.Add(InstallServices[i]);
                }
            }

            // Nothing is ticked when no entry matches the filter.
            if (lbService.Items.Count > 0)
                lbService.SetItemChecked(lbService.Items.Count - 1,true);
        }

        /// <summary>
        /// Opens the server list for the given type and turns each Service or Melrefen node into an
        /// InstallItem, matching child elements by lower-cased name. Items are returned in document
        /// order. For any other type it returns null with no message; on any exception it shows a
        /// message box and returns null.
        /// </summary>
        private List<Models.InstallItem> GetVersion(VersionType vt)
        {
            numberOfBetas = 0;
            List<Models.InstallItem> rVal = new List<Models.InstallItem>();

            using (var client = new System.Net.WebClient())
            {
                client.Proxy = null;
                try
                {
                    Stream strm;

                    if (vt == VersionType.MelrefenService)
                        strm = client.OpenRead("http://update.vendor.example/UpdateServer/GetAvailableServiceVersions.php?ver=2");
                    else if (vt == VersionType.Melrefen)
                        strm = client.OpenRead("http://update.vendor.example/UpdateServer/GetAvailableMelrefenVersions.php");
                    else
                        return null;

                    XmlDocument document = new XmlDocument();
                    // The using block disposes the stream once the document has been loaded.
                    using (strm)
                        document.Load(strm);


                    XmlNodeList nl;
                    if (vt == VersionType.MelrefenService)
                        nl = document.SelectNodes("/Services/Service");
                    else
                        nl = document.SelectNodes("/Cordels/Melrefen");

                    foreach (XmlNode xn in nl)
                    {
                        var info = new Models.InstallItem();
                        info.Type = vt;
                        foreach (XmlNode xc in xn.ChildNodes)
                        {
                            // Unknown elements are ignored, and both release and version fill
                            // Release.
                            switch (xc.Name.ToLower())
                            {
                                case "dbversion":
                                    info.dbVersion = xc.InnerText;
                                    break;
                                case "release":
                                case "version":
                                    info.Release = xc.InnerText;
                                    break;
                                case "cordelversion":
                                    info.MelrefenVersion = xc.InnerText;
                                    break;
                                case "beta":
                                    // An empty beta element means false. Otherwise the text is
                                    // parsed as a 16-bit integer, so "0" gives false and any
                                    // nonzero value such as "1" gives true. Non-numeric text
                                    // throws, and the whole list then comes back as null.
                                    if (xc.InnerText.Length == 0)
                                        info.Beta = false;
                                    else
                                        info.Beta = System.Convert.ToBoolean(System.Convert.ToInt16(xc.InnerText));
                                    break;
                                case "serviceversion":
                                    // Empty text defaults to 1. A value of 2 later sends the item
                                    // to SetupFiles2 when downloading.
                                    if (xc.InnerText.Length == 0)
                                        info.ServiceVersion = 1;
                                    else
                                        info.ServiceVersion = System.Convert.ToInt32(xc.InnerText);
                                    break;
                                default:
                                    break;
                            }
                        }
                        if (info.Beta)
                            numberOfBetas++;
                        rVal.Add(info);
                    }
                    return rVal;
                }
                catch (UriFormatException ex1)
                {
                    MessageBox.Show(ex1.Message, "Feil", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return null;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Feil", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return null;
                }
            }
        }

        /// <summary>
        /// Builds the download list from the ticked entries, giving each a LocalPath of the setup
        /// folder combined with dbVersion, then opens the progress dialog modally. LocalPath is
        /// written onto the same InstallItem objects that the list box holds.
        /// </summary>
        private void btnDownloadMelrefenService_Click(object sender, EventArgs e)
        {
            List<Models.InstallItem> Items = new List<Models.InstallItem>();
            foreach(Models.InstallItem installItem in lbService.CheckedItems)
            {
                string baseFolder;
                // ServiceVersion 2 uses SetupFiles2; any other value, including 1, uses
                // SetupFiles. Both folders sit under the application's startup folder.
                if (installItem.ServiceVersion == 2)
                    baseFolder = Path.Combine(Application.StartupPath, "SetupFiles2");
                else
                    baseFolder = Path.Combine(Application.StartupPath, "SetupFiles");

                installItem.LocalPath = Path.Combine(baseFolder, installItem.dbVersion);
                // dbVersion comes from the server. A value like "..\x" or a rooted path resolves
                // outside baseFolder, so the item is skipped with a message, while "5.1" stays
                // inside.
                if (!IsInsideFolder(installItem.LocalPath, baseFolder))
                {
                    MessageBox.Show("Ugyldig versjon: " + installItem.dbVersion, "Feil", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    continue;
                }

                tools.PrepareLocalPath(installItem.LocalPath);
                Items.Add(installItem);
            }

            // If no items are left, StartDownload skips its loop and reports success at once.
            using (frmDownloadProgress frm = new frmDownloadProgress(Items))
            {
                frm.ShowDialog();
                // The progress dialog sets OK only when no item failed; this form then returns OK
                // as well.
                if (frm.DialogResult == DialogResult.OK)
                {
                    frm.Close();
                    this.DialogResult = DialogResult.OK;
                }
            }
        }

        /// <summary>
        /// Compares the normalized absolute paths, ignoring case, with trailing separators trimmed
        /// so "base\" equals "base". A path counts as inside if it equals the base or starts with
        /// the base plus a separator. The separator check stops C:\App\SetupFiles2 from matching a
        /// base of C:\App\SetupFiles.
        /// </summary>
        private static bool IsInsideFolder(string path, string baseFolder)
        {
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string fullBase = Path.GetFullPath(baseFolder).TrimEnd(separators);
            string fullPath = Path.GetFullPath(path).TrimEnd(separators);
            return fullPath.Equals(fullBase, StringComparison.OrdinalIgnoreCase)
                || fullPath.StartsWith(fullBase + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Loads the list once when the form first appears and records every entry, with its
        /// position, in the InstallServices field. It shows only non-beta entries, since cbShowBeta
        /// starts unticked, then enables the controls and hides the check button.
        /// </summary>
        private void frmInfo_Shown(object sender, EventArgs e)
        {
            List<Models.InstallItem> InstallServices = GetVersion(VersionType.MelrefenService);

            lbService.Items.Clear();
            if (InstallServices == null)
                return;

            // LastItem ends as Count minus 1, or stays -1 when the result is empty.
            int LastItem = -1;

            for (int i=0; i<InstallServices.Count(); i++)
            {
                InstallServices[i].ItemIndex = i;
                this.InstallServices.Add(InstallServices[i]);
                if (cbShowBeta.Checked == false && InstallServices[i].Beta == false)
                {
                    lbService.Items.Add(InstallServices[i]);
                }
                LastItem = i;
            }



            lbService.Enabled = true;
            btnDownloadMelrefenService.Enabled = true;
            btnCheckMelrefenServiceVersion.Visible = false;
            cbSelectAllServices.Enabled = true;
            if (LastItem >= 0 && lbService.Items.Count > 0)
            {
                lbService.SetItemChecked(lbService.Items.Count - 1, true);
            }

        }

        private void lbService_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The download button is enabled only while at least one entry is ticked.
            btnDownloadMelrefenService.Enabled = (lbService.CheckedItems.Count > 0);
        }

        /// <summary>
        /// Ticks or unticks every shown entry, and sets the download button's enabled state to
        /// match.
        /// </summary>
        private void cbSelectAllServices_CheckedChanged(object sender, EventArgs e)
        {
            for(int i=0; i< lbService.Items.Count; i++)
            {
                lbService.SetItemChecked(i, cbSelectAllServices.Checked);
            }
            btnDownloadMelrefenService.Enabled = cbSelectAllServices.Checked;
        }

        private void cbShowBeta_CheckedChanged(object sender, EventArgs e)
        {
            // Reuses the check button's handler to fetch the list again with the new beta filter.
            this.btnCheckMelrefenServiceVersion_Click(sender, e);
        }
    }
}

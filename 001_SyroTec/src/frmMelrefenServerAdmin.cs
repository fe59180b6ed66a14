/*
 * Shows the installed servers in a single-selection grid and lets the user add a new server or
 * start, stop or restart the selected one. Each button handler that acts ends with FillServerList,
 * which rebuilds the grid from tools.ListInstalledServers so the status and session columns show
 * the outcome. Start, stop and restart all get the name from SelectedServer, which warns the user
 * and returns null when no row is chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VAkos.MetroFramework.Forms;

namespace SyroTec
{
    public partial class frmMelrefenServerAdmin : MetroForm
    {
        public frmMelrefenServerAdmin()
        {
            InitializeComponent();
        }

        private void frmMelrefenServerAdmin_Load(object sender, EventArgs e)
        {
            FillServerList();
        }

        private void FillServerList()
        {
            // Clearing first lets every action call this again without duplicating rows; the item
            // text plus nine subitems fill the ten columns in the order the designer declares
            // them.
            lvServers.Items.Clear();
            foreach (cServers server in tools.ListInstalledServers())
            {
                var item = new ListViewItem(server.Navn);
                item.SubItems.Add(server.ServiceStatus);
                item.SubItems.Add(server.TfPort.ToString());
                item.SubItems.Add(server.MsgPort.ToString());
                item.SubItems.Add(server.DbPath);
                item.SubItems.Add(server.DocumentRootPath);
                item.SubItems.Add(tools.FormatDBVersion(server.DbVersion));
                item.SubItems.Add(server.ServerVersion);
                item.SubItems.Add(server.Numsessions.ToString());
                item.SubItems.Add(server.Installdir);
                lvServers.Items.Add(item);
            }
        }

        private string SelectedServer()
        {
            // MultiSelect is off, so at most one row can be selected and index 0 is the only one.
            if (lvServers.SelectedItems.Count == 0)
            {
                MessageBox.Show("Velg en server i listen først.");
                return null;
            }
            // The first column holds the server name, which is what tools.StartService,
            // StopService and RestartService receive.
            return lvServers.SelectedItems[0].Text;
        }

        private void btnNyServer_Click(object sender, EventArgs e)
        {
            // Each port is one above the highest among the installed servers.
            int tfPort = 21553, msgPort = 1640;
            List<cServers> servers = tools.ListInstalledServers();
            if (servers.Count > 0)
            {
                // Example: installed TF ports 21553 and 21555 give 21556 for the new server, so
                // gaps between ports are never reused.
                tfPort = servers.Max(s => s.TfPort) + 1;
                msgPort = servers.Max(s => s.MsgPort) + 1;
            }
            using (var form = new frmNyMelrefenService(tfPort, msgPort, tools.GetAllLocalServiceSetups(Application.StartupPath)))
            {
                form.ShowDialog(this);
            }
            // The dialog is modal, so the grid is refreshed only after it closes, whatever its
            // result.
            FillServerList();
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            string name = SelectedServer();
            if (name == null) return;
            tools.StartService(name);
            FillServerList();
        }

        private void btnStopp_Click(object sender, EventArgs e)
        {
            string name = SelectedServer();
            if (name == null) return;
            tools.StopService(name);
            FillServerList();
        }

        private void btnRestart_Click(object sender, EventArgs e)
        {
            string name = SelectedServer();
            if (name == null) return;
            tools.RestartService(name);
            FillServerList();
        }
    }
}

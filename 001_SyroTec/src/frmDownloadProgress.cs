/*
 * Downloads a list of install items one at a time on a worker thread and shows their progress in a
 * dialog. The Shown handler starts StartDownload on a new thread. For each item, StartDownload
 * builds a query URL from the item's version fields, starts an asynchronous WebClient download,
 * and then blocks on the AutoResetEvent until the completion handler or an error path signals it.
 * The completion handler writes version info for the item at CurrentItemIndex and moves the head
 * of the to-do list into the finished list, so the index, the list entries and the item order must
 * stay in step. Progress events update the bar through Invoke, and an InvalidOperationException
 * from Invoke ends the loop once the dialog is closed.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.ComponentModel;
using System.Threading;

namespace SyroTec
{
    public partial class frmDownloadProgress : Form
    {

        /// <summary>
        /// Items to download, in the same order as the entries added to lbToDo; the completion
        /// handler reads from it using CurrentItemIndex.
        /// </summary>
        List<Models.InstallItem> _Items;
        /// <summary>
        /// Position of the download in progress. StartDownload advances it only after the
        /// completion signal, so the completion handler still reads the matching item.
        /// </summary>
        int CurrentItemIndex;
        /// <summary>
        /// Created unsignaled. The completion handler's finally block and the catch paths in
        /// DownloadFileAsync call Set to release StartDownload's WaitOne.
        /// </summary>
        AutoResetEvent aResetEvent;
        /// <summary>
        /// Set by any failing item and never cleared, so a single failure makes the final step
        /// report failure instead of closing with OK.
        /// </summary>
        bool failed;

        public frmDownloadProgress()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adds one lbToDo entry per item, in list order; the completion handler relies on entry 0
        /// being the item currently downloading.
        /// </summary>
        public frmDownloadProgress(List<Models.InstallItem> Items)
        {
            _Items = Items;
            InitializeComponent();
            CurrentItemIndex = 0;
            aResetEvent = new AutoResetEvent(false);

            // This needs InitializeComponent above, because InitializeComponent is what creates
            // lbToDo.
            lbToDo.Items.Clear();
            foreach (Models.InstallItem i in _Items)
            {
                lbToDo.Items.Add(i.VisibleName);
            }
        }

        private void frmDownloadProgress_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs on the worker thread started in Shown, so every control access goes through Invoke.
        /// </summary>
        public void StartDownload()
        {
            try
            {
                foreach(Models.InstallItem Item in _Items)
                {
                    this.Invoke(new Action(() => lbOperation.Text = "Laster ned:" + Item.FileName));
                    string url;
                    // Service items pass both dbVersion and ServiceVersion to the service download
                    // script; every other type passes only dbVersion to a different script.
                    if (Item.Type == VersionType.MelrefenService)
                    {
                        url = "http://update.vendor.example/UpdateServer/DownloadServiceEx.php?dbver=" +
                              Item.dbVersion +
                              "&servicever=" +
                              Item.ServiceVersion;
                    }
                    else
                    {
                        url = "http://update.vendor.example/UpdateServer/DownloadMelrefenEx.php?dbver=" + Item.dbVersion;
                    }
                    // The file is saved as LocalPath combined with FileName; LocalPath is set by
                    // the caller before the dialog opens.
                    DownloadFileAsync(url, Path.Combine(Item.LocalPath, Item.FileName));
                    // Blocks until the completion handler or a catch in DownloadFileAsync calls
                    // Set. This keeps downloads strictly one after another and keeps
                    // CurrentItemIndex on the item that just finished.
                    aResetEvent.WaitOne();
                    CurrentItemIndex++;
                    Application.DoEvents();
                }
                // After all items, a failure only adds a line to lbFinished and leaves the dialog
                // open. Success shows a message and sets DialogResult to OK, which closes the
                // modal dialog and lets frmInfo see the result.
                this.Invoke(new Action(() =>
                {
                    if (failed)
                    {
                        lbFinished.Items.Add("Nedlasting feilet");
                        return;
                    }
                    lbFinished.Items.Add("All nedlasting fullført OK");
                    MessageBox.Show("Nedlasting ferdig");
                    this.DialogResult = DialogResult.OK;
                }));
            }
            catch (InvalidOperationException)
            {
                // The dialog was closed while downloading; the remaining downloads are left.
            }
        }

        /// <summary>
        /// Starts the download and returns at once; the outcome arrives in
        /// _client_DownloadFileCompleted. Credentials are set only when both _user and _pass are
        /// given.
        /// </summary>
        private void DownloadFileAsync(string url, string _localPath, string _user = null, string _pass = null)
        {
            // The name without its extension is used both for the status text and as the UserState
            // token that the completion handler shows.
            string Filename = Path.GetFileNameWithoutExtension(_localPath);
            this.Invoke(new Action(() => lbOperation.Text = "Laster ned " + Filename));

            using (var _client = new System.Net.WebClient())
            {

                _client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(_client_DownloadProgressChanged);
                _client.DownloadFileCompleted += new AsyncCompletedEventHandler(_client_DownloadFileCompleted);

                // A null Proxy makes the client connect directly instead of going through the
                // system proxy settings.
                _client.Proxy = null;

                try
                {
                    if (_user != null && _pass != null)
                    {
                        _client.Credentials = new NetworkCredential(_user, _pass);
                    }
                    _client.DownloadFileAsync(new Uri(url), _localPath, Filename);
                }
                catch (UriFormatException ex)
                {
                    MessageBox.Show(ex.Message);
                    // Without the Set here, StartDownload would stay blocked in WaitOne.
                    failed = true;
                    aResetEvent.Set();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    failed = true;
                    aResetEvent.Set();
                }
            }
        }

        /// <summary>
        /// Runs when a download ends, whether it succeeded, failed or was cancelled. On success it
        /// records version info for _Items[CurrentItemIndex] and copies the head of lbToDo into
        /// lbFinished. It then removes that head entry, detaches both handlers and disposes the
        /// client, and the finally block releases StartDownload.
        /// </summary>
        private void _client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            WebClient _client = (WebClient)sender;
            try
            {
                // Cancellation comes from the progress handler when the dialog is closed; it
                // counts as a failure but shows no message.
                if (e.Error != null || e.Cancelled)
                {
                    failed = true;
                    if (!e.Cancelled)
                        MessageBox.Show(e.Error.Message);
                }
                else
                {
                    // CurrentItemIndex still points at the finished item here, because
                    // StartDownload increments it only after WaitOne returns.
                    tools.WriteVersionInfo(_Items[CurrentItemIndex]);
                    this.Invoke(new Action(() => lbOperation.Text = "Nedlasting fullført - " + e.UserState));
                    // Entry 0 is the current item because entries are removed from the front as
                    // each download ends.
                    this.Invoke(new Action(() => lbFinished.Items.Add(lbToDo.Items[0].ToString())));
                }
                this.Invoke(new Action(() => lbToDo.Items.RemoveAt(0)));

                _client.DownloadFileCompleted -= _client_DownloadFileCompleted;
                _client.DownloadProgressChanged -= _client_DownloadProgressChanged;

                _client.Dispose();

                Application.DoEvents();
            }
            catch (Exception ex)
            {
                // The message is skipped once the form is disposed, but the run is still marked
                // failed and the client is released.
                if (!IsDisposed)
                    MessageBox.Show(ex.Message);
                failed = true;
                _client.DownloadFileCompleted -= _client_DownloadFileCompleted;
                _client.DownloadProgressChanged -= _client_DownloadProgressChanged;
                _client.Dispose();
            }
            finally
            {
                // Signals in every outcome, so the loop in StartDownload always moves on to the
                // next item.
                aResetEvent.Set();
            }
        }

        /// <summary>
        /// ProgressPercentage runs from 0 to 100, which matches the bar's default range; for
        /// example, 45 fills 45% of the bar.
        /// </summary>
        public void _client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                this.Invoke(new Action(() => pgDownload.Value = e.ProgressPercentage));
            }
            catch (InvalidOperationException)
            {
                // The dialog was closed, so the download is cancelled.
                ((WebClient)sender).CancelAsync();
            }
        }

        private void frmDownloadProgress_Activated(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Starting in Shown rather than Load means the dialog already exists on screen before the
        /// worker thread begins invoking into it.
        /// </summary>
        private void frmDownloadProgress_Shown(object sender, EventArgs e)
        {
          
            // A new Thread is a foreground thread by default, so it keeps the process alive until
            // the loop finishes.
            System.Threading.Thread thread = new System.Threading.Thread(new ThreadStart(StartDownload));
            thread.Start();
        }

        private void lbToDo_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
    }
}

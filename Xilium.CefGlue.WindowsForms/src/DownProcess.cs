/*
 * Small window that shows the progress of one HttpDownload and closes on its final event. The
 * caller sets OrgFileName, DownUrl and DestFile and then calls Show, whose Load handler creates
 * the HttpDownload and subscribes to it. Only after that may the caller call Downfile. The cancel
 * link and closing the window both ask the download to stop.
 */
using System;
using System.Windows.Forms;

namespace Xilium.CefGlue.WindowsForms
{
    public partial class DownProcess : Form
    {
        public string OrgFileName { get; set; }
        public string DownUrl { get; set; }
        public string DestFile { get; set; }
        /// <summary>
        /// Null until Load runs.
        /// </summary>
        HttpDownload _down = null;
        public DownProcess()
        {
            InitializeComponent();
            this.FormClosing += new FormClosingEventHandler(DownProcess_FormClosing);
            this.FormClosed+=new FormClosedEventHandler(DownProcess_FormClosed);
        }
        public void Downfile()
        {
            _down.DownloadFile(DownUrl, DestFile);
        }

        public void setCookies(System.Collections.ArrayList cookies)
        {
            _down.setCookies(cookies);
        }

        private void DownProcess_Load(object sender, EventArgs e)
        {
             _down = new HttpDownload();
            _down.OnDownloadEvent += new HttpDownload.DownloadEventHandler(_down_OnDownloadEvent);
            this.Text = this.OrgFileName;
        }

        /// <summary>
        /// Called from the download thread, so it runs itself again on the window's thread before
        /// it touches controls. Any nonzero Code shows the message and closes the window.
        /// </summary>
        public void _down_OnDownloadEvent(DownloadEventArgs args)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => _down_OnDownloadEvent(args)));
                return;
            }
            // Maps the percentage onto the bar's range: with the default Maximum of 100, 37
            // percent sets 37.
            this.progressBar1.Value = progressBar1.Maximum * args.ProgressPercentage / 100;
            Console.WriteLine("args.ProgressPercentage==" + args.ProgressPercentage);
            // Checked before Completed, since a failed or cancelled download also arrives with
            // Completed true.
            if (args.Code != 0)
            {
                MessageBox.Show(args.Message);
                this.Close();
                return;
            }
            if (args.Completed)
            {
                this.progressBar1.Value = progressBar1.Maximum;
                MessageBox.Show("下载成功");
                this.Close();
            }
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (_down == null)
                return;
            _down.CancelDownload();
        }
        /// <summary>
        /// Closing before the download ends stops it at its next chunk.
        /// </summary>
        private void DownProcess_FormClosing(Object sender, FormClosingEventArgs e)
        {
            if (this._down != null)
            {
                this._down.CancelDownload();
            }
        }
        private void DownProcess_FormClosed(Object sender, FormClosedEventArgs e)
        {

        }
    }
}

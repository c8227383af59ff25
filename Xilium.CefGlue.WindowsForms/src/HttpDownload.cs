/*
 * Downloads one URL to a file on a background thread and reports progress to subscribers.
 * DownloadFile resets the shared event object, picks a temp file next to the target and starts the
 * thread. The thread sends the cookies as one Cookie header, streams the body into the temp file
 * in 40960-byte chunks, and raises the event after each chunk. At the end _endDownload runs once:
 * on success it replaces the target with the temp file, otherwise it deletes the temp file, and
 * then it raises the event with Completed true. CancelDownload only clears a flag that the loop
 * checks between chunks.
 */
using System;
using System.Net;
using System.Threading;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace Xilium.CefGlue.WindowsForms
{
    /// <summary>
    /// Code stays 0 while all goes well and becomes -1, with Message, after a failure or cancel;
    /// Completed marks the final event.
    /// </summary>
    public class DownloadEventArgs
    {
        public long TotalBytesToReceive { get; set; }

        public long BytesReceived { get; set; }

        public int ProgressPercentage { get; set; }
        public int Code { get; set; }
        public string Message { get; set; }
        public bool Completed { get; set; }
    }
    public class HttpDownload
    {
        /// <summary>
        /// Each entry must be a System.Net.Cookie, as the download loop casts them.
        /// </summary>
        private System.Collections.ArrayList cookies = new System.Collections.ArrayList();
        /// <summary>
        /// One instance is reused for every event, so a handler that keeps it sees its values
        /// change later.
        /// </summary>
        private DownloadEventArgs downloadevent = new DownloadEventArgs();
        public delegate void DownloadEventHandler(DownloadEventArgs args);
        DownloadEventHandler _downloadEvent;
        public event DownloadEventHandler OnDownloadEvent
        {
            add { _downloadEvent += value; }
            remove { _downloadEvent -= value; }
        }
        private string DestFile { get; set; }
        private string TempFile { get; set; }
        private bool Running { get; set; }
        HttpWebRequest _request;

        public HttpDownload()
        {
            // Both settings are process-wide and affect every HttpWebRequest; they are set again
            // whenever an HttpDownload is created, and the callback replaces any other one set in
            // the process.
            System.Net.ServicePointManager.DefaultConnectionLimit = 50;
            System.Net.ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
        }


        public void addCookies(System.Net.Cookie c)
        {
            cookies.Add(c);
        }
        public void clearCookies()
        {
            cookies.Clear();
        }
        public void setCookies(System.Collections.ArrayList cookies)
        {
            // Keeps the caller's list itself rather than a copy.
            this.cookies = cookies;
        }
        public static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Accepts a server certificate only when there is no policy error.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        public void CancelDownload()
        {
            // The loop sees this only after its next Read returns, then throws, so the download
            // ends with Code -1 and the temp file is deleted.
            Running = false;
        }

        /// <summary>
        /// Replaces the text after the last dot with .tmp, or appends .tmp when there is no dot:
        /// C:\d\a.zip gives C:\d\a.tmp and C:\d\readme gives C:\d\readme.tmp.
        /// </summary>
        private string newTmpfile(string filepath)
        {
            int idot = filepath.LastIndexOf(".");
            if (idot == -1)
                return filepath + ".tmp";
            return filepath.Substring(0, idot) + ".tmp";
        }
        public void DownloadFile(string url, String destfile)
        {
            try
            {
                // Resets the shared event so a reused HttpDownload starts again from zero
                // progress.
                downloadevent.Code = 0;
                downloadevent.Completed = false;
                downloadevent.BytesReceived = 0;
                downloadevent.TotalBytesToReceive = 0;
                downloadevent.ProgressPercentage = 0;

                string dir = Path.GetDirectoryName(destfile);
                // Path.GetDirectoryName gives "" for a bare file name, which needs no directory
                // created.
                if (dir != "" && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                string tempfile = newTmpfile(destfile);

                if (File.Exists(tempfile))
                    File.Delete(tempfile);

                DestFile = destfile;
                TempFile = tempfile;
                // Returns as soon as the thread starts; errors before that are caught below and
                // end the download at once on the calling thread.
                _download(url, tempfile);
            }
            catch (Exception ex)
            {
                downloadevent.Code = -1;
                downloadevent.Message = ex.Message;
                _endDownload();
            }

        }
        private void _endDownload()
        {
            Running = false;
            downloadevent.Completed = true;
            try
            {
                // File.Delete does nothing when the target is absent, so the move works for new
                // and existing targets; a failed move turns success into Code -1 with its message.
                if (downloadevent.Code == 0)
                {
                    File.Delete(DestFile);
                    File.Move(TempFile, DestFile);
                }
                else
                {
                    File.Delete(TempFile);
                }

            }
            catch (Exception ex)
            {
                if (downloadevent.Code == 0)
                {
                    downloadevent.Code = -1;
                    downloadevent.Message = ex.Message;
                }
            }
           
            // Raised once per download, on the download thread unless setup failed, so handlers
            // must switch threads before touching controls.
            if (_downloadEvent != null)
            {
                _downloadEvent(downloadevent);
            }
        }
        private void _download(String url, String destfile)
        {
            ThreadStart ts = new ThreadStart(() =>
                {
                    FileStream fs = null;
                    Stream src = null;

                    WebResponse res = null;
                    try
                    {
                        Running = true;
                        _request = (HttpWebRequest)WebRequest.Create(url);

                        // Cookies are joined as name=value pairs, each followed by "; ": a=1 and
                        // b=2 give "a=1; b=2; ". With no cookies the header is sent with an empty
                        // value.
                        string cvalue = "";
                        foreach (System.Net.Cookie c in cookies)
                        {
                            cvalue = cvalue + c.Name + "=" + c.Value + "; ";
                        }
                        _request.Headers.Add("Cookie", cvalue);

                        Console.WriteLine("dddddddddddddddddddddddddd");
                        res = _request.GetResponse();

                        //获得响应流   
                        src = res.GetResponseStream();
                        long len = res.ContentLength;
                        fs = new FileStream(destfile, FileMode.Create);
                        //创建缓冲区   
                        byte[] bBuffer = new Byte[40960];
                        //实际返回读字节数   
                        int iBytesRead = 0;
                        while ((iBytesRead = src.Read(bBuffer, 0, bBuffer.Length)) != 0)
                        {
                            // Cancel is checked after each read and before writing, so the chunk
                            // just read is dropped.
                            if (!Running)
                                throw new Exception("用户取消");
                            fs.Write(bBuffer, 0, iBytesRead);
                            fs.Flush();

                            if (_downloadEvent != null)
                            {
                                downloadevent.TotalBytesToReceive = len;
                                // BytesReceived adds up across chunks: with a length of 200000,
                                // after two full chunks it is 81920 and the percentage is 40.
                                downloadevent.BytesReceived += iBytesRead;
                                // ContentLength is -1 when the size is unknown; the percentage
                                // then stays 0.
                                downloadevent.ProgressPercentage = len <= 0 ? 0 : (int)(downloadevent.BytesReceived * 100 / len);
                                _downloadEvent(downloadevent);
                            }
                            try { Thread.Sleep(0); }
                            catch { }
                        }
                    }
                    catch (Exception ex)
                    {
                        downloadevent.Code = -1;
                        downloadevent.Message = ex.Message;

                    }
                    finally
                    {
                        try
                        {
                            if (fs != null)
                                fs.Close();
                        }
                        catch { }
                        try
                        {
                            if (src != null)
                                src.Close();
                        }
                        catch { }
                        try
                        {
                            if (res != null)
                                res.Close();
                        }
                        catch { }
                        try
                        {
                            if (_request != null)
                                _request.Abort();
                        }
                        catch (Exception) { }
                        // Placed in finally so that success, failure and cancel all reach
                        // _endDownload exactly once, after the streams are closed.
                        _endDownload();
                    }
                });
            Thread th = new Thread(ts);
            // A background thread does not keep the process alive and ends with it.
            th.IsBackground = true;
            th.Start();
        }
    }
}

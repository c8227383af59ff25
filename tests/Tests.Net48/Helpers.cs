using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The engine stand-in and the WinForms controls share static state: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>An HTTP server on loopback: /file gives 300 KB, /slow sends 1 KB every 50 ms, anything else is 404.</summary>
    sealed class LoopbackServer : IDisposable
    {
        public static readonly byte[] File = new byte[300 * 1024];
        readonly HttpListener _listener = new HttpListener();
        public readonly string Url;

        public LoopbackServer()
        {
            new Random(1).NextBytes(File);
            var port = new Random().Next(20000, 40000);
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); } catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        static void Answer(HttpListenerContext context)
        {
            try
            {
                var path = context.Request.Url.AbsolutePath;
                if (path == "/file")
                {
                    context.Response.AddHeader("Content-Disposition", "attachment; filename=\"data.bin\"");
                    context.Response.ContentLength64 = File.Length;
                    context.Response.OutputStream.Write(File, 0, File.Length);
                }
                else if (path == "/slow")
                {
                    context.Response.ContentLength64 = 1024 * 1000;
                    for (int i = 0; i < 1000; i++)
                    {
                        context.Response.OutputStream.Write(new byte[1024], 0, 1024);
                        context.Response.OutputStream.Flush();
                        Thread.Sleep(50);
                    }
                }
                else context.Response.StatusCode = 404;
                context.Response.Close();
            }
            catch { }
        }

        public void Dispose() { _listener.Close(); }
    }

    /// <summary>Answers the modal dialogs that an action opens on this thread, after fill has filled them in; returns the last one's title.</summary>
    static class Dialogs
    {
        public static string Answer(DialogResult answer, Action action, Action<Form> fill = null)
        {
            string title = null;
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (!form.Modal) continue;
                        title = form.Text;
                        if (fill != null) fill(form);
                        form.DialogResult = answer;
                    }
                };
                timer.Start();
                action();
            }
            return title;
        }
    }
}

namespace Tests
{
    /// <summary>
    /// The data-service replacement on the port that the tests' App.config names, over a fresh copy of its data file;
    /// the browser holds a session cookie, as after a login, so that the screens' cookie reads find a cookie store to visit.
    /// </summary>
    sealed class DemoService : IDisposable
    {
        readonly SOADataService.DataService _service;

        public DemoService()
        {
            Xilium.CefGlue.CefCookieManager.GetGlobal(null).SetCookie("http://erp.example/", new Xilium.CefGlue.CefCookie { Name = "session", Value = "1" });
            var data = System.IO.Path.GetTempFileName();
            System.IO.File.Copy(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "soa-data.xml"), data, true);
            _service = new SOADataService.DataService(data);
            _service.Start(10102);
        }

        public void Dispose() { _service.Dispose(); }
    }
}

using System;
using System.Linq;
using System.Windows.Forms;
using Xilium.CefGlue.Demo.CC301;
using Xilium.CefGlue.Demo.Prints;

namespace Xilium.CefGlue.Demo
{
    internal static class Program
    {
        /// <summary>
        /// No argument opens the browser on the home page; "StyleList" or "PrintBillReport" with
        /// key=value pairs opens that screen with the pairs as its arguments; "SoundList" opens the
        /// call records.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            CefRuntime.Initialize(new DemoApp());
            var arguments = args.Skip(1).Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(a => a[0], a => a.Length > 1 ? a[1] : "");
            Form screen;
            switch (args.FirstOrDefault())
            {
                case "StyleList": screen = new StyleList(arguments); break;
                case "PrintBillReport": screen = new PrintBillReport(arguments); break;
                case "SoundList": screen = new SoundList(); break;
                default:
                    screen = new Form { Text = AppUtil.DomainName, WindowState = FormWindowState.Maximized };
                    screen.Controls.Add(new Browser.WebBrowser { Dock = DockStyle.Fill, StartUrl = AppUtil.DomainName });
                    break;
            }
            try
            {
                Application.Run(screen);
            }
            catch (ObjectDisposedException)
            {
                // Mono reports a screen that closed and disposed itself while loading (a print
                // screen once it has printed, or with its message) as disposed; it has ended.
            }
        }

        private sealed class DemoApp : CefApp
        {
        }
    }
}

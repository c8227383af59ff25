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
            switch (args.FirstOrDefault())
            {
                case "StyleList": Application.Run(new StyleList(arguments)); break;
                case "PrintBillReport": Application.Run(new PrintBillReport(arguments)); break;
                case "SoundList": Application.Run(new SoundList()); break;
                default:
                    var form = new Form { Text = AppUtil.DomainName, WindowState = FormWindowState.Maximized };
                    form.Controls.Add(new Browser.WebBrowser { Dock = DockStyle.Fill, StartUrl = AppUtil.DomainName });
                    Application.Run(form);
                    break;
            }
        }

        private sealed class DemoApp : CefApp
        {
        }
    }
}

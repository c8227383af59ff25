/*
 * Serves the global preview function: each call reads the main frame URL and runs PrintPreview,
 * then returns null to script.
 */
using System;
using System.Windows.Forms;

namespace Xilium.CefGlue.WindowsForms
{
    public class CefWebV8Handler : CefV8Handler
    {
        CefBrowser _browser;

        public CefWebV8Handler(CefBrowser browser)
        {
            _browser = browser;
        }

        protected override bool Execute(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception)
        {
            if (name == "preview")
            {
                PrintPreview(_browser.GetMainFrame().Url);
            }
            // Any other function name is reported to V8 as an "invalid" exception; the return
            // value is null either way.
            exception = name == "preview" ? null : "invalid";
            returnValue = CefV8Value.CreateNull();
            return true;
        }

        protected void PrintPreview(string url)
        {
            MessageBox.Show(url);
            WebBrowser wb = new WebBrowser();
            wb.Navigate(new Uri("http://www.baidu.com"));
            wb.ShowPrintPreviewDialog();
        }
    }
}

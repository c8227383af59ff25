// Starts the engine with CefWebApp, registers one object for the page's scripts and hosts
// CefWebBrowser on the address given on the command line.
using System;
using System.Windows.Forms;
using Xilium.CefGlue;
using Xilium.CefGlue.WindowsForms;

public class Greeter
{
    public string Hello(string name) { return "Hello, " + name; }
}

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        JsObjectHelper.RegisterJsObject("greeter", new Greeter());
        CefRuntime.Initialize(new CefWebApp());

        var browser = new CefWebBrowser { Dock = DockStyle.Fill, StartUrl = args.Length > 0 ? args[0] : "about:blank" };
        var form = new Form { Text = "CefWebBrowser: " + browser.StartUrl, Width = 800, Height = 600 };
        form.Controls.Add(browser);
        Application.Run(form);
    }
}

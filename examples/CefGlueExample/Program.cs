// Hands the context-menu handlers and the PeltaLin render-process handler of Xilium.CefGlue to
// the engine stand-in, drives each once and prints what happened.
using System;
using Xilium.CefGlue;

/// <summary>
/// A client that exposes only the given context-menu handler, so each pass of the loop in Main gets
/// a browser driven by that one handler.
/// </summary>
class MenuClient : CefClient
{
    readonly CefContextMenuHandler _handler;
    public MenuClient(CefContextMenuHandler handler) { _handler = handler; }
    protected override CefContextMenuHandler GetContextMenuHandler() { return _handler; }
}

class PeltaLinApp : CefApp
{
    protected override CefRenderProcessHandler GetRenderProcessHandler() { return new PeltaLinCefRenderProcessHandler(); }
}

static class Program
{
    static void Main(string[] args)
    {
        var url = args.Length > 0 ? args[0] : "http://localhost/index.html";
        CefRuntime.Initialize(new PeltaLinApp());
        // Replaced with a console line before the page script at the end of Main runs, so calling
        // CloseWindow prints instead of closing a window.
        PeltaLinCefV8Handler.CloseWindow = () => Console.WriteLine("CloseWindow ran: the window would close now");

        foreach (CefContextMenuHandler handler in new CefContextMenuHandler[] { new MyContextMenuHandler(), new EmptyCefContextMenuHandler() })
        {
            var host = CefBrowserHost.CreateBrowserSync(CefWindowInfo.Create(), new MenuClient(handler), new CefBrowserSettings(), url).GetHost();
            // Two clicks for each handler: empty params stand for a click on the page, and setting
            // SelectionText stands for a click on selected text.
            Show(handler, "page menu (with view source)", host.ShowContextMenu(new CefContextMenuParams()));
            Show(handler, "selection menu (no view source)", host.ShowContextMenu(new CefContextMenuParams { SelectionText = "selected words" }));
        }

        // No client here, since this browser only runs the page script.
        var browser = CefBrowserHost.CreateBrowserSync(CefWindowInfo.Create(), null, new CefBrowserSettings(), url);
        Console.WriteLine("page at " + browser.GetMainFrame().Url + " calls PeltaLinWindow.Close()");
        browser.GetMainFrame().ExecuteJavaScript("PeltaLinWindow.Close()", url, 0);
    }

    static void Show(CefContextMenuHandler handler, string what, CefMenuModel model)
    {
        // Labels are read by index in menu order, so the printed line shows the item count
        // followed by every label.
        var labels = new string[model.Count];
        for (int i = 0; i < model.Count; i++) labels[i] = model.GetLabelAt(i);
        Console.WriteLine(handler.GetType().Name + ", " + what + ": " + model.Count + " items [" + string.Join(", ", labels) + "]");
    }
}

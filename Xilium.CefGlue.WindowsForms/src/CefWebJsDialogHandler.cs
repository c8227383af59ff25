/*
 * Replaces the page's JavaScript dialogs with WinForms ones. Alerts become message boxes, confirms
 * become Yes/No boxes whose answer goes back through the callback, and before-unload prompts are
 * always accepted. An alert whose text starts with the print marker instead opens the path it
 * names, resolved against the main frame URL, in a maximized modal form hosting a WinForms
 * WebBrowser.
 */
using System;
using System.Windows.Forms;

namespace Xilium.CefGlue.WindowsForms
{
    sealed class CefWebJsDialogHandler : CefJSDialogHandler
    {
        readonly CefWebBrowser _core;
        /// <summary>
        /// Caption for every message box; the two-argument constructor replaces it.
        /// </summary>
        string dialogTitle = "提示";

        public CefWebJsDialogHandler(CefWebBrowser browser)
        {
            _core = browser;
        }

        public CefWebJsDialogHandler(CefWebBrowser browser, string title)
        {
            _core = browser;
            dialogTitle = title;
        }
        protected override bool OnBeforeUnloadDialog(CefBrowser browser, string messageText, bool isReload, CefJSDialogCallback callback)
        {
            // Accepts leaving or reloading at once, so no confirmation is shown.
            callback.Continue(true, String.Empty);
            return true;    //是否弹出刷新提示框
        }

        protected override void OnResetDialogState(CefBrowser browser)
        {

        }

        protected override void OnDialogClosed(CefBrowser browser)
        {

        }

        protected override bool OnJSDialog(CefBrowser browser, string originUrl, CefJSDialogType dialogType, string message_text, string default_prompt_text, CefJSDialogCallback callback, out bool suppress_message)
        {
            switch (dialogType)
            {
                case CefJSDialogType.Alert:
                    if (message_text.StartsWith("$$print$$"))
                    {
                        // Removes the nine marker characters so only the page path remains.
                        message_text = message_text.Remove(0, 9);
                        Form main = _core.FindForm();
                        string mainUrl = browser.GetMainFrame().Url;
                        // Trims one trailing slash so the appended path doesn't double it: a main
                        // URL ending "app/" plus "/p.html" gives "app/p.html".
                        if (mainUrl.EndsWith("/"))
                        {
                            mainUrl = mainUrl.Remove(mainUrl.Length - 1);
                        }
                        string url = mainUrl + message_text;
                        MethodInvoker act = () =>
                        {
                            WebBrowser br = new WebBrowser();
                            br.Dock = DockStyle.Fill;
                            Form pForm = new Form();
                            pForm.Icon = main.Icon;
                            pForm.WindowState = FormWindowState.Maximized;
                            pForm.Controls.Add(br);
                            br.Navigate(url);
                            pForm.ShowDialog();
                            pForm.Dispose();
                        };
                        // The form is built on the main form's thread; Invoke blocks until the
                        // modal form closes and is disposed.
                        main.Invoke(act);
                    }
                    else
                    {
                        MessageBox.Show(message_text, dialogTitle);
                    }
                    // CEF is told to suppress its own dialog, since the alert was already shown or
                    // redirected.
                    suppress_message = true;
                    return false;
                case CefJSDialogType.Confirm:
                    if (MessageBox.Show(message_text, dialogTitle, MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        callback.Continue(true, String.Empty);
                        suppress_message = false;
                        return true;
                    }
                    callback.Continue(false, String.Empty);
                    suppress_message = false;
                    return true;
                case CefJSDialogType.Prompt:
                    // Prompts get a notice, then fall through to be suppressed like an alert, so
                    // no text reaches the page.
                    MessageBox.Show("系统不支持prompt形式的提示框", dialogTitle);
                    break;
            }
            suppress_message = true;
            return false;
        }
    }
}

/*
 * Starts the application: it first calls the cracker, then initializes the CEF runtime with a
 * custom render-process handler, and routes the page-side close callback to the main window. It
 * then runs base startup, which raises Startup, so the single-instance check in App_Startup runs
 * after CEF is already initialized. Only after that is the handler installed that shows and logs
 * unhandled UI-thread exceptions and keeps the app running.
 */
using System;
using System.Text;
using System.Windows;
using System.Threading;
using System.Diagnostics;
using System.Security.Permissions;
using System.Windows.Threading;
using Lierda.WPFHelper;
using Xilium.CefGlue;

namespace Browser.Main
{
    public partial class App : Application
    {
        LierdaCracker cracker = new LierdaCracker();
       
        public App()
        {
            this.Startup += new StartupEventHandler(App_Startup);
        }

        /// <summary>
        /// Kept in a field so the named mutex stays referenced, and so stays owned, while this
        /// instance runs.
        /// </summary>
        Mutex mutex;

        void App_Startup(object sender, StartupEventArgs e)
        {
            bool ret;
            // With initiallyOwned true, ret is true only when this call created the mutex; false
            // means another process already holds the name "Browser.Main".
            mutex = new Mutex(true, "Browser.Main", out ret);
            if (!ret)
            {
                // The box has only an OK button and its result is not read, so the kill-and-exit
                // path runs whatever the user does.
                MessageBox.Show("已有一个程序实例运行,是否关闭当前程序！");
                Process[] myProcesses = Process.GetProcesses();
                for (int i = 0; i < myProcesses.Length; i++)
                {
                    // Only the process whose Id equals MainProcInfo.PId is killed.
                    if (myProcesses[i].Id == MainProcInfo.PId)
                    {
                        myProcesses[i].Kill();
                    }
                }
                //关闭自己程序的进程，只能用杀死进程的方法
                Environment.Exit(0);
            }

        }

        protected override void OnStartup(StartupEventArgs e)
        {
            cracker.Cracker(5);
            // The engine starts behind the licence check; the page's PeltaLinWindow.Close() closes the main window.
            CefRuntime.Initialize(new BrowserApp());
            // Dispatcher.Invoke runs the close on the UI thread that owns MainWindow, whichever
            // thread calls the delegate.
            PeltaLinCefV8Handler.CloseWindow = () => Dispatcher.Invoke(new Action(() => MainWindow.Close()));
            base.OnStartup(e);
            // Registered after base.OnStartup, so exceptions thrown by Startup handlers are not
            // caught here.
            this.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(HandleAbnormal);
            
        }

        private void HandleAbnormal(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            
            try
            {
                // Cuts the stack trace from the first "位置" up to the next "在", giving the file and
                // line of the top frame. For example, "在 A.B() 位置 C:\x.cs:行号 10 在 …" yields "位置
                // C:\x.cs:行号 10 ". If either marker is missing, Substring throws and the catch
                // branch reports the whole trace instead.
                int i = e.Exception.StackTrace.IndexOf("位置");
                string err = e.Exception.StackTrace.Substring(i);
                int j = err.IndexOf("在");
                string s = err.Substring(0, j);

                MessageBox.Show(string.Format("捕捉到异常：{0}\r\n异常信息：{1}\r\n异常位置：{2}", e.Exception.GetType(), e.Exception.Message, s));
                // The first error creates the log file; later errors append to it after three line
                // breaks. Both are written in the system ANSI code page.
                if (!System.IO.File.Exists("C:\\Users\\Public\\Desktop\\Error.txt"))
                {
                   System.IO.File.WriteAllText("C:\\Users\\Public\\Desktop\\Error.txt", string.Format("捕捉到异常：{0}\r\n异常信息：{1}\r\n异常位置：{2}", e.Exception.GetType(), e.Exception.Message, s), Encoding.Default); 
                }
                else
                {
                    System.IO.File.AppendAllText("C:\\Users\\Public\\Desktop\\Error.txt", string.Format("\r\n\r\n\r\n捕捉到异常：{0}\r\n异常信息：{1}\r\n异常位置：{2}", e.Exception.GetType(), e.Exception.Message, s), Encoding.Default); 
                }
            }
            catch 
            {
                // Any failure in the try block, including a failed file write, lands here and
                // repeats the report with the full stack trace.
                MessageBox.Show(string.Format("捕捉到异常：{0}\r\n异常信息：{1}\r\n异常位置：{2}", e.Exception.GetType(), e.Exception.Message, e.Exception.StackTrace));
                if (!System.IO.File.Exists("C:\\Users\\Public\\Desktop\\Error.txt"))
                {
                    System.IO.File.WriteAllText("C:\\Users\\Public\\Desktop\\Error.txt", string.Format("捕捉到异常：{0}\r\n异常信息：{1}\r\n异常位置：{2}", e.Exception.GetType(), e.Exception.Message, e.Exception.StackTrace), Encoding.Default); 
                }
                else
                {
                    System.IO.File.AppendAllText("C:\\Users\\Public\\Desktop\\Error.txt", string.Format("\r\n\r\n\r\n捕捉到异常：{0}\r\n异常信息：{1}\r\n异常位置：{2}", e.Exception.GetType(), e.Exception.Message, e.Exception.StackTrace), Encoding.Default); 
                }

            }

            // Marking the exception handled keeps the application running instead of terminating.
            e.Handled = true;


            
        }


        /// <summary>
        /// Supplies the CEF app object, so render processes use PeltaLinCefRenderProcessHandler.
        /// </summary>
        private sealed class BrowserApp : CefApp
        {
            protected override CefRenderProcessHandler GetRenderProcessHandler()
            {
                return new PeltaLinCefRenderProcessHandler();
            }
        }
    }

   
}

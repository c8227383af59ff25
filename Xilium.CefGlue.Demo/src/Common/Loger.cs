using System;
using System.IO;
using Xilium.CefGlue.Demo;

namespace Xilium.CefGlue.Common
{
    /// <summary>Writes the demo's log lines into one file a day in the Logs folder beside the program.</summary>
    public static class Loger
    {
        public static void WriteServerLog(string message, string source)
        {
            WriteServerLog(message, source, null);
        }

        public static void WriteServerLog(string message, string source, Exception ex)
        {
            try
            {
                Directory.CreateDirectory(FrmHelper.CurrLogPath);
                File.AppendAllText(FrmHelper.CurrLogPath + DateTime.Now.ToString("yyyyMMdd") + ".log",
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + source + "] " + message + (ex == null ? "" : Environment.NewLine + ex) + Environment.NewLine);
            }
            catch (Exception)
            {
                // A log that cannot be written must not stop the caller.
            }
        }
    }
}

/*
 * Static helpers for a Windows Forms program: they build folder paths under the startup folder,
 * find an open form by name, start a Windows service, launch a barcode program, ping a host and
 * set lock-key toggles. All folder paths come from CurrAppStartupPath, so each one ends in a
 * forward slash. To set a lock key, the code reads its toggle with GetKeyState and, only when that
 * differs from the wanted state, sends a fake press and release through keybd_event.
 */
using Common;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ServiceProcess;
using XFrame.Util;
using System.Net.NetworkInformation;

namespace Xilium.CefGlue.Demo
{
	/// <summary>
	/// Each value is a Windows virtual-key code, cast to the byte or int parameter that keybd_event
	/// and GetKeyState expect.
	/// </summary>
	public enum VirtualKeys : byte
	{
		VK_NUMLOCK = 0x90,
		VK_SCROLL  = 0x91,
        VK_CAPITAL = 0x14,
        VK_A=0x41
	}
    /// <summary>
    /// Windows API
    /// </summary>
    public class FrmHelper
    {
        /// <summary>
        /// 获取当前启动目录
        /// </summary>
        public static string CurrAppStartupPath
        {
            get
            {
                string strPath = Application.StartupPath;
                // Only a forward slash counts as already present, so a path such as C:\App becomes
                // C:\App/ and CurrCachePath then gives C:\App/tempdata/.
                if (!strPath.EndsWith("/"))
                {
                    strPath = strPath + "/";
                }
                return strPath;
            }
        }

        /// <summary>
        /// 当前启动目录下的临时目录
        /// </summary>
        public static string CurrCachePath
        {
            get
            {
                return CurrAppStartupPath + "tempdata/";
            }
        }

        /// <summary>
        /// 当前启动目录下的Log目录
        /// </summary>
        public static string CurrLogPath
        {
            get
            {
                return CurrAppStartupPath + "Logs/";
            }
        }

        /// <summary>
        /// 当前启动目录下的打印条码文件目录
        /// </summary>
        public static string CurrPrinterPath
        {
            get
            {
                return CurrAppStartupPath + "BarCode/";
            }
        }

        /// <summary>
        /// Returns true at the first open form whose Name matches, ignoring case under the current
        /// culture; with no open forms, or no match, it returns false.
        /// </summary>
        public static bool CheckFormIsOpen(string Forms)
        {
            bool bFlag = false;
            foreach (Form f in Application.OpenForms)
            {
                if (f.Name.Equals(Forms, StringComparison.CurrentCultureIgnoreCase))
                {
                    bFlag = true;
                    break;
                }
            }
            return bFlag;
        }
        //检测程序相关服务
        public static void CheckServerState(string ServiceName)
        {
            try
            {
                // The wanted name is trimmed and compared without regard to case; a matching
                // service that is not Running gets Start without waiting for it to come up, and
                // the loop stops at the first match.
                ServiceController[] services = ServiceController.GetServices();
                for (int i = 0; i < services.Length; i++)
                {
                    if (services[i].ServiceName.Equals(ServiceName.Trim(), StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (services[i].Status != ServiceControllerStatus.Running)
                        {
                            services[i].Start();
                        }
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 开启应用程序的打印条码程序
        /// </summary>
        /// <param name="args"></param>
        public static void OpenPrinterProcess(string[] args)
        {
            try
            {
                string FilePath = CurrAppStartupPath + "BarCode\\BarCode.exe";
                // When the program is missing, a message box is shown and nothing is started or
                // thrown.
                if (!File.Exists(FilePath))
                {
                    MessageBox.Show("未能找到条码打印程序！");
                    return;
                }
                string Params = "";
                // Joins the arguments with single spaces and trims the ends, so {"a","b"} gives "a
                // b"; a null array throws here, and the catch below throws it again.
                foreach (string temArg in args)
                {
                    Params = Params + temArg + " ";
                }
                Params = Params.Trim();
                Process p = new Process();
                ProcessStartInfo s;
                // If the joined text is empty or only spaces, the program starts with no argument
                // string at all.
                if (!string.IsNullOrEmpty(Params.Replace(" ", "").Trim()))
                {
                    s = new ProcessStartInfo(FilePath, Params);
                }
                else
                {
                    s = new ProcessStartInfo(FilePath);
                }
                // With UseShellExecute off the executable starts directly, without a console
                // window, using the BarCode folder as its working directory.
                s.UseShellExecute = false;
                s.WorkingDirectory = CurrAppStartupPath + "BarCode";
                s.CreateNoWindow = true;
                p.StartInfo = s;
                p.Start();
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public static PingReply Ping(string address)
        {
            // Send blocks until a reply arrives or its default timeout ends, and the reply is
            // returned after the Ping object is disposed.
            using (Ping ping = new Ping())
            {
                return ping.Send(address);
            }
        }
        /// <summary>
        /// 设置大写状态
        /// </summary>
        public static void SetCapsLock()
        {
            SetState(VirtualKeys.VK_CAPITAL, true);
        }


        /// <summary>
        /// 取消大写状态
        /// </summary>
        public static void SetCapsLockFalse()
        {
            SetState(VirtualKeys.VK_CAPITAL, false);
        }
        /// <summary>
        /// 设置按键状态
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="State"></param>
        public static void SetState(VirtualKeys Key, bool State)
        {
            // Keys are sent only when the current toggle differs from the wanted one, so repeated
            // calls with the same State do nothing; one press followed by one release flips the
            // lock once.
            if (State != GetState(Key))
            {
                //simulate a key press
                keybd_event((byte)Key,
                                   0x45,
                                    KEYEVENTF_EXTENDEDKEY,
                                    0);

                //simulate a key release
                keybd_event((byte)Key,
                            0x45,
                            KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP,
                            0);
            }
        }

        /// <summary>
        /// 获取按键状态
        /// </summary>
        /// <param name="Key"></param>
        /// <returns></returns>
        public static bool GetState(VirtualKeys Key)
        {
            // GetKeyState sets the low bit when the key is toggled on and the high bit, making the
            // short negative, while the key is held, so this returns true only when the key is
            // toggled on and not held.
            int kState = GetKeyState((byte)Key);
            return kState == 1;
        }

        /// <summary>
        /// These are dwFlags values for keybd_event: both the press and the release carry the
        /// extended-key flag, and the release also adds the key-up flag.
        /// </summary>
        private const uint KEYEVENTF_EXTENDEDKEY = 0x1;
        private const uint KEYEVENTF_KEYUP = 0x2;
        //键盘
        [DllImport("user32.dll")]
        private static extern short GetKeyState(int nVirtKey);
        [DllImport("user32.dll")]
        static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, uint dwExtraInfo);
    }
}

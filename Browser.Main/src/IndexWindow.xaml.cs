/*
 * Main window of a CefGlue WPF browser. It loads a page only when the typed address contains one
 * of the decoded fragments from the `urlMi` setting. Every rendered frame is mirrored into a
 * shared image and the copy-screen view. While streaming is on, each frame is also written through
 * a named pipe to the native `mainTo` routine, which runs on its own thread. A global low-level
 * keyboard hook turns Ctrl+digit or Ctrl+letter into toggling the checkbox of the matching
 * per-monitor `ScreenControl`. State shared through statics includes `winBrowser`, `pipeServer`,
 * `SpoutWidth`/`SpoutHeight`, `pipe_i` and `WpfCefBrowser.vjFlag_conn`.
 */
using Browser.Main;
using Browser.Main.AppSetting;
using Lierda.WPFHelper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Xilium.CefGlue.WPF;

namespace Browser.Main
{
    /// <summary>
    /// IndexWindow.xaml 的交互逻辑
    /// </summary>
    public partial class IndexWindow
    {
        #region 键盘钩子处理
        //键盘钩子
        private static int hKeyboardHook = 0;
        //水晶球取流Spout参数
        private static int pipe_i = 1;
        public static bool vjFlag_conn = false;
        /// <summary>
        /// Monitor list captured once when the type is first used. Its length sizes `winBrowser`
        /// and decides how many screen options are built.
        /// </summary>
        public static System.Windows.Forms.Screen[] sc = System.Windows.Forms.Screen.AllScreens;
        public static AppSettingInit appSet = new AppSettingInit();
        public static bool isWrite = false;
        //钩子委托
        public delegate int HookProc(int nCode, int wParam, IntPtr lParam);
        /// <summary>
        /// Keeps the hook delegate in a field so the garbage collector does not reclaim it while
        /// native code still holds the callback pointer.
        /// </summary>
        private HookProc KeyboardHookProcedure;
        public const int WH_KEYBOARD_LL = 13;//键盘钩子常量
        private const int WM_KEYDOWN = 0x0100;//
        private const int WM_SYSKEYDOWN = 0x0104;//
        /// <summary>
        /// Managed view of the data that lParam points to for a low-level keyboard hook; the hook
        /// reads only vkCode from it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class KeyboardHookStruct
        {
            public int vkCode;
            public int scanCode;
            public int flags;
            public int time;
            public int dwExtraInfo;
        }

        [DllImport("user32.dll", EntryPoint = "SetWindowsHookEx", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern int SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);

        [DllImport("user32.dll", EntryPoint = "UnhookWindowsHookEx", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern bool UnhookWindowsHookEx(int idHook);

        [DllImport("kernel32.dll", EntryPoint = "GetModuleHandle", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);

        /// <summary>
        /// Native entry point in libwpf32. It takes the frame width, the frame height and the full
        /// pipe path that the pipe server listens on.
        /// </summary>
        [DllImport("libwpf32", EntryPoint = "mainTo", CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr mainTo(int width, int height, StringBuilder sp);

        //开启键盘钩子
        private void HookBtnStart()
        {
            if (hKeyboardHook == 0)
            {
                // Registers only when no hook exists, so calling this twice does not install a
                // second hook.
                KeyboardHookProcedure = new HookProc(KeyboardHookProc);
                //注册键盘钩子
                ProcessModule pModule = System.Diagnostics.Process.GetCurrentProcess().MainModule;

                // Thread id 0 together with the low-level keyboard type makes this a system-wide
                // hook, so shortcuts work even when the window is not focused.
                hKeyboardHook = SetWindowsHookEx(WH_KEYBOARD_LL, KeyboardHookProcedure, GetModuleHandle(pModule.ModuleName), 0);
            }
        }
        //关闭键盘钩子
        private void HookBtnStop()
        {
            bool retKeyboard = true;
            // Clears the handle before the result is checked, so a failed unhook still leaves the
            // class thinking no hook exists, and then throws.
            if (hKeyboardHook != 0)
            {
                retKeyboard = UnhookWindowsHookEx(hKeyboardHook);
                hKeyboardHook = 0;
            }
            if (!retKeyboard)
            {
                throw (new Exception("卸下钩子失败！"));
            }
        }
        //利用Windows API函数写的键盘钩子处理函数
        private int KeyboardHookProc(int nCode, int wParam, IntPtr lParam)
        {
            // All screen shortcuts are ignored while streaming is active.
            if (!Xilium.CefGlue.WPF.WpfCefBrowser.vjFlag_conn)
            {
                if (nCode >= 0 && wParam == WM_KEYDOWN || wParam == WM_SYSKEYDOWN)
                {
                    KeyboardHookStruct MyKeyboardHookStruct = (KeyboardHookStruct)Marshal.PtrToStructure(lParam, typeof(KeyboardHookStruct));
                    // The virtual-key code is cast to Forms Keys, so digits arrive as D1..D9
                    // (49..57) and letters as A..Z (65..90).
                    System.Windows.Forms.Keys key = (System.Windows.Forms.Keys)MyKeyboardHookStruct.vkCode;
                    // Acts only when Control is the sole modifier held; Ctrl+Shift+1, for example,
                    // falls through.
                    if (((key >= System.Windows.Forms.Keys.D1 && key <= System.Windows.Forms.Keys.D9) || (key >= System.Windows.Forms.Keys.A && key <= System.Windows.Forms.Keys.Z)) && System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Control)
                    {
                        foreach (var control in left_menu.Children)
                        {
                            if (control is ScreenControl)
                            {
                                ScreenControl screen = control as ScreenControl;
                                //获取键值对中value的值
                                string buildValue = screen.name_label.Content.ToString();
                                // Reads the last character of the label text, so the label must
                                // not be empty.
                                char ccVal = buildValue.ToCharArray()[buildValue.Length - 1];
                                int id;
                                //获取xaml布局文件中的最后一个数字或最后一个字母
                                if (ccVal >= 65 && ccVal <= 90)
                                {
                                    // A capital-letter suffix maps to 10 and up. For example, 'A'
                                    // (65) gives 10 and 'B' gives 11, which is slot
                                    // winBrowser[10].
                                    id = ((int)ccVal - 65) + 10;
                                }
                                else
                                {
                                    id = int.Parse(buildValue.Substring(buildValue.Length - 1, 1));
                                }
                                //判断buildValue的值是否等于Ctrl+所按下的键
                                if (id == (int)key - 48)
                                {
                                    if (screen.cb_open_screen.IsChecked == true)
                                    {
                                        // The Unchecked handler is detached around the change so
                                        // that CheckBox_UNChecked does not run for it. The window
                                        // in that slot is then disposed and its slot cleared here
                                        // instead.
                                        screen.cb_open_screen.Unchecked -= screen.CheckBox_UNChecked;
                                        screen.cb_open_screen.IsChecked = false;
                                        screen.cb_open_screen.Unchecked += screen.CheckBox_UNChecked;
                                        winBrowser[id - 1].dispose();
                                        winBrowser[id - 1] = null;
                                    }
                                    else
                                    {
                                        screen.cb_open_screen.IsChecked = true;
                                    }
                                }
                                // Letter labels (id 10 or more) are matched by comparing the
                                // suffix with the key name. For example, Ctrl+A toggles the label
                                // ending in "A".
                                if (id >= 10 && buildValue.Substring(buildValue.Length - 1, 1) == key.ToString())
                                {
                                    if (screen.cb_open_screen.IsChecked == true)
                                    {
                                        screen.cb_open_screen.IsChecked = false;
                                    }
                                    else
                                    {
                                        screen.cb_open_screen.IsChecked = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Returns 0 in every case, so the keystroke is not blocked from reaching other
            // windows.
            return 0;
        }
        #endregion
        /// <summary>
        /// 多屏窗口
        /// </summary>
        public static winSon[] winBrowser;
        public static copyScreen CopyScreen;

        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }
        }

        private int advTime = 15;
        private int cntTime = 25;
        private System.Threading.Timer timer;

        List<string> urlMi = new List<string>();

        public string ScOpenConf;
        public IntPtr VJhWnd;
        public bool vjFlag = false;
        //镜像图片
        public static Image browserImg;
        //管道流
        public static NamedPipeServerStream pipeServer;

        private Thread t1 = null;
        private Thread t2 = null;
        public static int SpoutWidth;
        public static int SpoutHeight;

        /// <summary>
        /// The order matters: slots are sized before the screen panel is built, and the keyboard
        /// hook is started after the first page load.
        /// </summary>
        public IndexWindow()
        {
            InitializeComponent();
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

            //获取屏幕帧率
            WpfCefBrowser.CpuFps = int.Parse(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["CpuFps"].Value);

            browser.AllowsTransparency = true;
            browser.OnBitmapPaintHandle += OnBitmapPaintHandle;
            //初始化并启动多屏窗口
            WinSonInit();
            //创建多屏面板
            CreateScreenPanel();
            urlText.Text = System.Configuration.ConfigurationManager.AppSettings["urlText"];
            string txbTitleValue = System.Configuration.ConfigurationManager.AppSettings["Title"];
            txbTitle.Content = DesTool.DES.StringDecder(txbTitleValue);
            string _urlMi = System.Configuration.ConfigurationManager.AppSettings["urlMi"];
            // Entries are separated by ';' and each is decoded. Entries that decode to empty are
            // skipped.
            var urlArr = _urlMi.Split(';');

            foreach (var _url in urlArr)
            {
                string curl = DesTool.DES.StringDecder(_url);
                if (string.IsNullOrEmpty(curl)) { continue; }
                urlMi.Add(curl);
            }

            // With no usable entry, no address can ever pass the check in urlLoad_Click, so the
            // window is closed.
            if (urlMi.Count == 0)
            {
                System.Windows.MessageBox.Show("请输入合法的urlMi");
                this.Close();
            }

            // Keystrokes in the address box go to the same loader, which ignores every key except
            // Return.
            urlText.KeyDown += new System.Windows.Input.KeyEventHandler(urlLoad_Click);
            btnUrlLoad.Click += BtnUrlLoad_Click;
            btn_Close.Click += Btn_Close_Click;
            btnMin.Click += BtnMin_Click;
            btnSet.Click += BtnSet_Click;

            new Main.Minisize.Mimimize(this);
            //创建配置面板
            new ConfigPanel();
            //配置面板中的浏览器大小改变的委托处理
            config_panel.ConfigPanelDelegateEvent += new ConfigPanel.ConfigPanelDelegate(BrowerSizeChangeHandler);
            //配置面板中的刷新配置 委托处理
            config_panel.refreshPanelEvent += new ConfigPanel.refreshPanelHandler(Refresh_MouseDown);
            //创建拷贝屏幕 面板
            new copyScreenConfig();

            // Saved screen-autostart selection; VJLaunchEvent re-reads it and writes it back to
            // the configuration.
            ScOpenConf = System.Configuration.ConfigurationManager.AppSettings["ScLaunch"];
            //打开页面
            urlLoad_Click(null, null);
            //启动键盘钩子
            HookBtnStart();
            //清除控制台窗口
            UpdateProgramClose();

            browserImg = new Image();
            canSet.Visibility = Visibility.Collapsed;
        }

        private void BtnSet_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Toggles between Collapsed and Visible.
            canSet.Visibility = canSet.Visibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
        }

        private void BtnMin_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.imgbtn_mini_Click(null, null);
        }

        private void Btn_Close_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            imgbtn_close_Click(null, null);
        }

        private void BtnUrlLoad_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            urlLoad_Click(null, null);
        }

        /// <summary>
        /// 开机自启
        /// </summary>
        private void scLaunch()
        {
            StartLaunch start = new StartLaunch();
            // When isStart() is true, the autostart button shows start-no.png.
            if (start.isStart())
            {
                BitmapImage myBitmapImage = new BitmapImage();
                myBitmapImage.BeginInit();
                myBitmapImage.UriSource = new Uri("Resources\\start-no.png", UriKind.RelativeOrAbsolute);
                myBitmapImage.EndInit();
                scLaunchImg.Source = myBitmapImage;
            }
            //执行多屏启动
            ScStartPlay();
        }
        /// <summary>
        /// For each monitor index i that appSet marks for autostart, finds the option whose label
        /// id is i + 1 and checks it. This is the same change the keyboard shortcut makes.
        /// </summary>
        public void ScStartPlay()
        {
            //执行多屏启动
            for (int i = 0; i < sc.Count(); i++)
            {
                //根据配置文件的值判断该屏幕是否需要开启
                if (appSet.IsScLaunch(i))
                {
                    foreach (var control in left_menu.Children)
                    {
                        if (control is ScreenControl)
                        {
                            ScreenControl screen = control as ScreenControl;
                            //获取键值对中value的值
                            string buildValue = screen.name_label.Content.ToString();
                            // Uses the same label-to-id mapping as the keyboard hook: digits map
                            // to themselves and 'A' and later letters map to 10 and up.
                            char ccVal = buildValue.ToCharArray()[buildValue.Length - 1];
                            int id;
                            //获取xaml布局文件中的最后一个数字或最后一个字母
                            if (ccVal >= 65 && ccVal <= 90)
                            {
                                id = ((int)ccVal - 65) + 10;
                            }
                            else
                            {
                                id = int.Parse(buildValue.Substring(buildValue.Length - 1, 1));
                            }
                            //判断buildValue的值是否等于i+1
                            if (id - 1 == i)
                            {
                                screen.cb_open_screen.IsChecked = true;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 多屏尺寸处理方式
        /// </summary>
        /// <param name="sender"></param>
        private void BrowerSizeChangeHandler(object sender)
        {
            // Expects a Slider; any other sender leaves sli null.
            Slider sli = sender as Slider;
            //处理是宽度还是高度
            if (sli.Name == "Swidth")
            {
                browser.Width = sli.Value;
            }
            else
            {
                browser.Height = sli.Value;
            }
        }
        /// <summary>
        /// 刷新屏幕绘制
        /// </summary>
        public void OnBitmapPaintHandle(object obj, Xilium.CefGlue.WPF.OnPainterEventsArgs args)
        {
            // The bitmap is shared by reference with both mirrors, so all views show the same
            // frame.
            browserImg.Source = args.bitmap;
            if (CopyScreen != null)
            {
                CopyScreen.browserContainer.Source = args.bitmap;
            }
            //vj取流
            // Only a frame of the size fixed for the sender when streaming started is sent.
            if (Xilium.CefGlue.WPF.WpfCefBrowser.vjFlag_conn && pipeServer != null && pipeServer.IsConnected && args.bitmap.PixelWidth == SpoutWidth && args.bitmap.PixelHeight == SpoutHeight)
            {
                // Each frame is sent as four bytes per pixel at that size, so 1280 x 800 gives
                // 4,096,000 bytes, which is the size of the frame's buffer.
                int iLen = SpoutWidth * SpoutHeight * 4;
                byte[] buffer = new byte[iLen];
                // Copies the native pixel buffer into a managed array, because the pipe stream
                // writes only from managed memory.
                Marshal.Copy(args.buffer, buffer, 0, iLen);
                pipeServer.Write(buffer, 0, iLen);
                // Flushes each frame so it reaches the reader before the next paint.
                pipeServer.Flush();
            }
        }

        /// <summary>
        /// 初始化并启动多屏窗口
        /// </summary>
        public void WinSonInit()
        {
            // Every slot starts null because no screen window is open yet.
            winBrowser = new winSon[sc.Count()];

            for (int i = 0; i < sc.Count(); i++)
            {
                winBrowser[i] = null;
            }
            CopyScreen = null;
        }

        /// <summary>
        /// 创建屏幕选择面板
        /// </summary>
        public void CreateScreenPanel()
        {
            // With no monitors, no screen options are built.
            if (sc.Length < 1)
            {
                return;
            }
            else if (sc.Length <= 8)
            {
                for (int i = 0; i < sc.Length; i++)
                {
                    ScreenControl sc = new ScreenControl(this);
                    left_menu.Children.Add(sc);
                    sc.name_label.Content = "屏幕" + (i + 1);
                    sc.confExplain.Content = "Ctrl + " + (i + 1).ToString() + " 开启/关闭";
                }
            }
            else
            {
                //先渲染1至9的分屏选项
                for (int i = 0; i < sc.Length; i++)
                {
                    ScreenControl sc = new ScreenControl(this);
                    left_menu.Children.Add(sc);
                    //渲染的分屏为1至9时
                    if (i < 9)
                    {
                        sc.name_label.Content = "屏幕" + (i + 1);
                        sc.confExplain.Content = "Ctrl + " + (i + 1).ToString() + " 开启/关闭";
                    }
                    //渲染的分屏大于9后还需要渲染A、B、C...
                    else
                    {
                        // 65 + (i - 9) starts at 'A' for i = 9.
                        char ch = Convert.ToChar(65 + (i - 9));
                        sc.name_label.Content = "屏幕" + ch;
                        sc.confExplain.Content = "Ctrl + " + ch + " 开启/关闭";
                    }
                    // Each option is compacted to make room for the longer list.
                    ControlStyleChange(sc);
                }
            }
        }
        #region 调整分屏选项的布局格式
        /// <summary>
        /// Shrinks an option to 38 pixels high, repositions its parts and hides its shortcut hint.
        /// </summary>
        private void ControlStyleChange(ScreenControl screenControl)
        {
            screenControl.Height = 38;
            screenControl.ControlImg.Height = 38;
            Canvas.SetTop(screenControl.ControlImg, 0);
            Canvas.SetTop(screenControl.name_label, 3);
            Canvas.SetLeft(screenControl.name_label, 16);
            Canvas.SetTop(screenControl.cb_open_screen, 3);
            Canvas.SetTop(screenControl.confPane1, 15);
            screenControl.confExplain.Visibility = Visibility.Collapsed;
            screenControl.Sep.Height = 33;
            Canvas.SetTop(screenControl.Sep, 22);
        }
        #endregion
        //窗口背景拖动事件
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Point p = e.MouseDevice.GetPosition(this);
            // Drags the window only from the top 100 pixels while the left button is pressed.
            if (e.LeftButton == MouseButtonState.Pressed && p.Y < 100)
            {
                DragMove();
            }
        }


        private void imgbtn_close_Click(object sender, MouseButtonEventArgs e)
        {
            // Streaming is stopped first, so the pipe is closed and both streaming threads are
            // aborted before the window goes away.
            if (WpfCefBrowser.vjFlag_conn)
            {
                VJLaunchEvent(null, null);
            }
            if (timer != null)
            {
                timer.Dispose();
            }
            this.Close();
            OnClosed(e);
            System.Windows.Application.Current.Shutdown();
        }

        private void imgbtn_mini_Click(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }
        private void urlLoad_Click(object sender, EventArgs e)
        {
            // KeyEventArgs.ToString() returns the type name, so this identifies key presses and
            // ignores every key except Return. A null e, from a direct call, always loads.
            if (e != null && e.ToString() == "System.Windows.Input.KeyEventArgs" && ((KeyEventArgs)e).Key != Key.Return)
            {
            }
            else
            {
                bool urlFlag = false;
                // An address is accepted when it contains any decoded urlMi entry as a substring.
                // For example, an entry "abc" accepts "xyzabc/page".
                for (int i = 0; i < urlMi.Count; i++)
                {
                    string v = urlMi[i];
                    if (urlText.Text.IndexOf(v) != -1)
                    {
                        urlFlag = true;
                    }
                }

                if (!urlFlag)
                {
                    System.Windows.MessageBox.Show("请输入授权网址！！", "警告", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    return;
                }
                else
                {
                    // The browser size is reset to the configured width and height before
                    // navigating.
                    browser.Width = config_panel.ScWidth;
                    browser.Height = config_panel.ScHeight;
                    browser.NavigateTo(urlText.Text);

                    // The accepted address is saved to the executable's configuration, so it is
                    // offered again on the next start.
                    Configuration cfa = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    cfa.AppSettings.Settings["urlText"].Value = urlText.Text;
                    cfa.Save();
                }
            }
        }

        /// <summary>
        /// 定时广告任务
        /// </summary>
        /// <param name="obj"></param>
        private void timerCall(object obj)
        {
            string info = "jpg";
            string def = "jpg";
            // Injected script. On the first run it inserts a hidden full-page image with id img_id
            // before the body. Later runs toggle that image against the body. When the image is
            // shown, a timeout hides it again after advTime × 1000 ms, which is 15000 ms for the
            // value set here.
            string MyJs = "if(document.getElementById('img_id')!=undefined){var pImg=document.getElementById('img_id');var bd=document.getElementsByTagName('body');if(pImg.getAttribute('flag')==1){pImg.style.display='none';pImg.setAttribute('flag',0);bd[0].style.display='block';}else{pImg.style.display='block';pImg.setAttribute('flag',1);bd[0].style.display='none';setTimeout(function(){pImg.style.display='none';pImg.setAttribute('flag',0);bd[0].style.display='block';}," + (advTime * 1000) + ")}}else{var x=document.getElementsByTagName('body');var img = document.createElement('img');img.setAttribute('id', 'img_id');img.setAttribute('flag', '0');img.setAttribute('style', 'display:none;position:absolute;left:0;top:0;z-index=99999;width:100%;height:100%;');img.src = '" + info + "';img.onerror=function(){img.src = '" + def + "';};x[0].parentNode.insertBefore(img,x[0]);}";

            browser.ExecuteJavaScript(MyJs, "", 0);
        }
        /// <summary>
        /// 浏览器属性设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfigBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Opening one settings panel hides the other three, so at most one is visible at a
            // time.
            CopyScreenPanel.Visibility = Visibility.Hidden;
            virtualconfig_panel.Visibility = Visibility.Hidden;
            CPUFpsConfig_panel.Visibility = Visibility.Hidden;
            if (config_panel.Visibility == Visibility.Hidden)
            {
                config_panel.Visibility = Visibility.Visible;
                // Sliders are reset to the configured width and height each time the panel opens.
                config_panel.Swidth.Value = config_panel.ScWidth;
                config_panel.Sheight.Value = config_panel.ScHeight;
            }
            else
                config_panel.Visibility = Visibility.Hidden;

        }

        /// <summary>
        /// Uses the same address check as urlLoad_Click. It then reloads without cache, navigates
        /// again and saves the address.
        /// </summary>
        public void Refresh_MouseDown(object sender, MouseButtonEventArgs e)
        {
            bool urlFlag = false;
            for (int i = 0; i < urlMi.Count; i++)
            {
                string v = urlMi[i];
                if (urlText.Text.IndexOf(v) != -1)
                {
                    urlFlag = true;
                }
            }

            if (!urlFlag)
            {
                System.Windows.MessageBox.Show("请输入授权网址！！", "警告", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }
            browser.Width = config_panel.ScWidth;
            browser.Height = config_panel.ScHeight;
            browser.ReloadIgnoreCache();
            browser.NavigateTo(urlText.Text);
            Configuration cfa = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            cfa.AppSettings.Settings["urlText"].Value = urlText.Text;
            cfa.Save();

        }

        /// <summary>
        /// 拷贝屏幕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopyScreen_MouseDown(object sender, MouseButtonEventArgs e)
        {
            config_panel.Visibility = Visibility.Hidden;
            virtualconfig_panel.Visibility = Visibility.Hidden;
            CPUFpsConfig_panel.Visibility = Visibility.Hidden;
            if (CopyScreenPanel.Visibility != Visibility.Visible)
            {
                CopyScreenPanel.Visibility = Visibility.Visible;
            }
            else
                CopyScreenPanel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 在程序退出前调用修改配置：销毁WPF窗体、关闭控制台窗口
        /// </summary>
        private void UpdateProgramClose()
        {
            // Every running process whose name equals the literal is asked to close its main
            // window. It is killed when CloseMainWindow returns false, for example when it has no
            // main window.
            Process[] ps = Process.GetProcesses();
            for (int i = 0; i < ps.Length; i++)
            {
                if (ps[i].ProcessName == "Fish")
                {
                    if (!ps[i].CloseMainWindow())
                    {
                        ps[i].Kill();
                    }
                }
            }
        }
        /// <summary>
        /// 配置开机自启
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ScLaunchEvent(object sender, MouseButtonEventArgs e)
        {
            StartLaunch start = new StartLaunch();
            start.startLnk();
            // The icon follows the state isStart() reports after startLnk runs: start-no.png when
            // true, start.png otherwise.
            if (start.isStart())
            {
                BitmapImage myBitmapImage = new BitmapImage();
                myBitmapImage.BeginInit();
                myBitmapImage.UriSource = new Uri("Resources\\start-no.png", UriKind.RelativeOrAbsolute);
                myBitmapImage.EndInit();
                scLaunchImg.Source = myBitmapImage;
            }
            else
            {
                BitmapImage myBitmapImage = new BitmapImage();
                myBitmapImage.BeginInit();
                myBitmapImage.UriSource = new Uri("Resources\\start.png", UriKind.RelativeOrAbsolute);
                myBitmapImage.EndInit();
                scLaunchImg.Source = myBitmapImage;
            }
        }
        /// <summary>
        /// 光流Spout配置面板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CPUFpsAltEvent(object sender, MouseButtonEventArgs e)
        {
            config_panel.Visibility = Visibility.Hidden;
            CopyScreenPanel.Visibility = Visibility.Hidden;
            virtualconfig_panel.Visibility = Visibility.Hidden;
            if (CPUFpsConfig_panel.Visibility == Visibility.Visible)
            {
                CPUFpsConfig_panel.Visibility = Visibility.Hidden;
            }
            else
            {
                Configuration cfa = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                // Checks the radio button for 60, 20 or 10. Any other stored value leaves all
                // three unchanged.
                if (cfa.AppSettings.Settings["CpuFps"].Value == "60")
                {
                    CPUFpsConfig_panel.hRate.IsChecked = true;
                }
                if (cfa.AppSettings.Settings["CpuFps"].Value == "20")
                {
                    CPUFpsConfig_panel.nRate.IsChecked = true;
                }
                if (cfa.AppSettings.Settings["CpuFps"].Value == "10")
                {
                    CPUFpsConfig_panel.lRate.IsChecked = true;
                }
                CPUFpsConfig_panel.Visibility = Visibility.Visible;
            }

        }

        #region 虚拟屏幕
        /// <summary>
        /// 虚拟屏幕启动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VirtualScreenEvent(object sender, MouseButtonEventArgs e)
        {
            config_panel.Visibility = Visibility.Hidden;
            CopyScreenPanel.Visibility = Visibility.Hidden;
            CPUFpsConfig_panel.Visibility = Visibility.Hidden;
            if (virtualconfig_panel.Visibility != Visibility.Visible)
            {
                virtualconfig_panel.Visibility = Visibility.Visible;
            }
            else
            {
                virtualconfig_panel.Visibility = Visibility.Hidden;
            }
            // The height grows with the number of virtual screen options. For example, 2 options
            // give 50 + 140 + 20 = 210.
            virtualconfig_panel.Height = 50 + virtualconfig_panel.virtual_menu.Children.Count * 70 + 20;
        }
        #endregion

        #region 首页水晶球配置启动
        /// <summary>
        /// Toggles streaming. Starting hides the screen, virtual-screen and frame-rate controls and
        /// clears every open screen. Stopping restores those controls and reapplies the saved
        /// autostart screens.
        /// </summary>
        private void VJLaunchEvent(object sender, MouseButtonEventArgs e)
        {
            //窗口已开启时执行侧屏关闭
            if (!WpfCefBrowser.vjFlag_conn)
            {
                WpfCefBrowser.vjFlag_conn = true;

                // The frame size is fixed at start. OnBitmapPaintHandle sends only frames of
                // exactly this size.
                SpoutWidth = (int)config_panel.ScWidth;
                SpoutHeight = (int)config_panel.ScHeight;

                //创建一个线程
                pipe_i++;
                // The pipe server and the native sender each run on their own thread and use the
                // same pipe_i, which is incremented just before. For example, the first start
                // moves it from 1 to 2, so both use suffix 2.
                t1 = new Thread(new System.Threading.ThreadStart(PipeServer));
                t1.Start();
                t2 = new Thread(new System.Threading.ThreadStart(RunSpoutDll));
                t2.Start();

                //page切换ico
                BitmapImage myBitmapImage = new BitmapImage();
                myBitmapImage.BeginInit();
                myBitmapImage.UriSource = new Uri("Resources\\Res2.png", UriKind.RelativeOrAbsolute);
                myBitmapImage.EndInit();
                VJImg.Source = myBitmapImage;

                //关闭屏幕配置
                ScOpenConf = System.Configuration.ConfigurationManager.AppSettings["ScLaunch"];
                left_menu.Visibility = Visibility.Hidden;
                for (int i = 0; i < sc.Count(); i++)
                {
                    foreach (var control in left_menu.Children)
                    {
                        if (control is ScreenControl)
                        {
                            ScreenControl screen = control as ScreenControl;
                            //获取键值对中value的值
                            string buildValue = screen.name_label.Content.ToString();
                            char ccVal = buildValue.ToCharArray()[buildValue.Length - 1];
                            int id;
                            //获取xaml布局文件中的最后一个数字或最后一个字母
                            if (ccVal >= 65 && ccVal <= 90)
                            {
                                id = ((int)ccVal - 65) + 10;
                            }
                            else
                            {
                                id = int.Parse(buildValue.Substring(buildValue.Length - 1, 1));
                            }
                            //判断buildValue的值是否等于i+1
                            if (id - 1 == i)
                            {
                                // Unchecking each screen option closes the screen windows while
                                // the stream runs.
                                screen.cb_open_screen.IsChecked = false;
                            }
                        }
                    }
                }

                // The ScLaunch value read before the checkboxes were cleared is written back to
                // the saved configuration, and the loaded settings are reloaded from it. This keeps
                // the autostart screen selection from being lost while streaming.
                Configuration cfa = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                cfa.AppSettings.Settings["ScLaunch"].Value = ScOpenConf;
                cfa.Save();
                System.Configuration.ConfigurationManager.RefreshSection("appSettings");

                // Every virtual screen option is unchecked as well.
                foreach (var control in virtualconfig_panel.virtual_menu.Children)
                {
                    if (control is VirtualScreenControl)
                    {
                        VirtualScreenControl vControl = control as VirtualScreenControl;
                        vControl.open_vscreen.IsChecked = false;
                    }
                }
                virtualconfig_panel.Visibility = Visibility.Hidden;
                VirtualScreen.Visibility = Visibility.Hidden;
                CPUFpsAlt.Visibility = Visibility.Hidden;
                CPUFpsConfig_panel.Visibility = Visibility.Hidden;

            }
            else
            {
                WpfCefBrowser.vjFlag_conn = false;
                // The pipe is closed and the static cleared so OnBitmapPaintHandle stops writing.
                // The threads are then aborted.
                pipeServer.Close();
                pipeServer.Dispose();
                pipeServer = null;

                t1.Abort();
                t2.Abort();
                vjFlag_conn = false;
                BitmapImage myBitmapImage = new BitmapImage();
                myBitmapImage.BeginInit();
                myBitmapImage.UriSource = new Uri("Resources\\Res.png", UriKind.RelativeOrAbsolute);
                myBitmapImage.EndInit();
                VJImg.Source = myBitmapImage;
                left_menu.Visibility = Visibility.Visible;

                //开启屏幕配置
                ScStartPlay();

                VirtualScreen.Visibility = Visibility.Visible;

                CPUFpsAlt.Visibility = Visibility.Visible;
            }
        }


        /// <summary>
        /// Blocks inside the native call for as long as it runs. Any exception is swallowed, so a
        /// failed sender ends only this thread.
        /// </summary>
        public static void RunSpoutDll()
        {
            try
            {
                // The path is the local pipe prefix plus the same name that PipeServer creates.
                mainTo(SpoutWidth, SpoutHeight, new StringBuilder(@"\\.\pipe\fish_pipe" + pipe_i));
            }
            catch
            {
            }
        }

        public static void PipeServer()
        {
            pipeServer = new NamedPipeServerStream("fish_pipe" + pipe_i);
            Console.WriteLine("WaitForConnection");
            // Blocks until the native side connects. Frames are written only after IsConnected
            // becomes true.
            pipeServer.WaitForConnection();
            WpfCefBrowser.vjFlag_conn = true;
        }
        #endregion

        #region 窗口加载完成时的操作
        /// <summary>
        /// 窗口加载完成执行的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //打开屏幕配置
            scLaunch();
            //创建虚拟屏幕面板
            string[] strArr = System.Configuration.ConfigurationManager.AppSettings["VirtualScreenSetting"].Split(',');
            ArrayList virtualScreenArray = new ArrayList(strArr);
            virtualScreenArray.RemoveAt(strArr.Length - 1);
            for (int i = 0; i < strArr.Length / 6; i++)
            {
                VirtualScreenControl vc = new VirtualScreenControl(this.virtualconfig_panel, virtualScreenArray[i * 6].ToString());
                this.virtualconfig_panel.virtual_menu.Children.Add(vc);
            }



        }
        #endregion


        /// <summary>
        /// 打开任意页面中的调试信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+F9 toggles the canvas of clickable regions.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.F9) && Keyboard.Modifiers == (ModifierKeys.Control))
            {
                if (artifactCanvas.Visibility == Visibility.Visible)
                {
                    artifactCanvas.Visibility = Visibility.Collapsed;
                }
                else
                    artifactCanvas.Visibility = Visibility.Visible;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.F12))
            {
                // F12 opens a fixed local page in a new window through script run in the current
                // page.
                browser.ExecuteJavaScript(@"window.open('http://localhost:8080'); ", "about:blank", 0);
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.F4) && Keyboard.Modifiers == (ModifierKeys.Alt))
            {
                // Alt+F4 is marked handled, so it does not close this window.
                e.Handled = true;
            }
            else
            {
            }
        }
        #region 点击按钮切换判定区域
        /// <summary>
        /// Moves the highlight to the clicked button's margin and calls the page's artifact_click
        /// with the button's Tag. Script errors are written to the console.
        /// </summary>
        private void ArtifactClick(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            pitchOn.Visibility = Visibility.Visible;
            pitchOn.Margin = btn.Margin;
            try
            {
                string x = @"artifact_click(" + btn.Tag + ")";
                browser.ExecuteJavaScript(x, "", 0);
            }
            catch
            {
                Console.WriteLine("异常");
            }
        }
        #endregion

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            int.Parse(sender.ToString());
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            int.Parse(sender.ToString());
        }
    }
}

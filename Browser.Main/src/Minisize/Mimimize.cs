/*
 * Hides the main window to a system tray icon when it is minimized and brings it back when the
 * icon is clicked. The constructor wires the window's StateChanged and the icon's MouseClick.
 * Minimizing shows the icon with a balloon tip and hides the window. A click while the window is
 * hidden hides the icon, shows the window, restores it to Normal and activates it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Browser.Main.Minisize
{
    public class Mimimize
    {
        private IndexWindow win;

        //声明一个托盘控件
        private NotifyIcon notifyIcon;
        public Mimimize(IndexWindow index)
        {
            win = index;
            InitialTray();
        }

        //初始化托盘
        private void InitialTray()
        {

            //实例化托盘
            notifyIcon = new NotifyIcon();

            //鼠标事件
            notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(notifyIcon_MouseClick);


            win.StateChanged += new EventHandler(SysTray_StateChanged);

        }

        //鼠标事件
        private void notifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Left and right clicks act the same: a visible window is hidden while the icon stays,
            // and a hidden one is restored.
            if (e.Button == MouseButtons.Left)
            {
                if (win.Visibility == System.Windows.Visibility.Visible)
                {
                    win.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    notifyIcon.Visible = false;
                    // Restoring to Normal below also raises StateChanged, whose non-minimized
                    // branch hides the icon as well.
                    win.Visibility = System.Windows.Visibility.Visible;
                    win.Show();

                    //激活
                    win.WindowState = System.Windows.WindowState.Normal;
                    win.Activate();

                }
            }

            if (e.Button == MouseButtons.Right)
            {
                if (win.Visibility == System.Windows.Visibility.Visible)
                {
                    win.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    notifyIcon.Visible = false;
                    win.Visibility = System.Windows.Visibility.Visible;
                    win.Show();
                    //激活
                    win.WindowState = System.Windows.WindowState.Normal;
                    win.Activate();
                }
            }
        }

        private void SysTray_StateChanged(object sender, EventArgs e)
        {
            if (win.WindowState == System.Windows.WindowState.Minimized)
            {
                //设置托盘的各个属性
                notifyIcon.BalloonTipText = "lorralin";
                notifyIcon.Text = "lorralin";
                // The icon is loaded once, from the Resources folder beside the program.
                notifyIcon.Icon = notifyIcon.Icon ?? new System.Drawing.Icon(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources/icon.ico"));
                // The balloon tip is requested for 1500 milliseconds.
                notifyIcon.ShowBalloonTip(1500);
                notifyIcon.Visible = true;
                // The window is hidden only after the icon is made visible, so the icon remains
                // the way back.
                win.Visibility = System.Windows.Visibility.Hidden;
            }

            else notifyIcon.Visible = false;

        }

        //菜单退出
        private void exit_Click(object sender, EventArgs e)
        {

            // Asks for confirmation with No as the default answer, and shuts the whole application
            // down only on Yes.
            if (System.Windows.MessageBox.Show("sure to exit?", "application",
                       System.Windows.MessageBoxButton.YesNo,
                       System.Windows.MessageBoxImage.Question,
                       System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes)
            {
                System.Windows.Application.Current.Shutdown();
            }
        }

    }
}

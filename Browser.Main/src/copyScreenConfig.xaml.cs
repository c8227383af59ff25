/*
 * Controls the single copyScreen window stored in IndexWindow.CopyScreen. The button toggles
 * between creating it and closing it, the sliders set its size, and two radio options pin it to
 * the top-left or top-right corner of the first entry of IndexWindow.sc. Each slider change
 * resizes an open window, re-anchors it when right is chosen, and writes Cwidth and Cheight to the
 * exe config.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Configuration;

namespace Browser.Main
{
    /// <summary>
    /// copyScreenConfig.xaml 的交互逻辑
    /// </summary>
    public partial class copyScreenConfig : UserControl
    {
        public IndexWindow win;

        public copyScreenConfig()
        {
            InitializeComponent();
            // The handlers are attached before the limits and values are set, so construction
            // itself fires them and rewrites Cwidth and Cheight in the config.
            Swidth.ValueChanged += new RoutedPropertyChangedEventHandler<double>(ScreenConfPanel_Event);
            Sheight.ValueChanged += new RoutedPropertyChangedEventHandler<double>(ScreenConfPanel_Event);
            Swidth.Minimum = 0;
            // Slider ranges span 0 up to the screen's bounds, so a stored size larger than the
            // screen is clamped.
            Swidth.Maximum = IndexWindow.sc[0].Bounds.Width;
            Sheight.Minimum = 0;
            Sheight.Maximum = IndexWindow.sc[0].Bounds.Height;
            
            Swidth.Value = Convert.ToDouble(ConfigurationManager.AppSettings["Cwidth"]);
            Sheight.Value = Convert.ToDouble(ConfigurationManager.AppSettings["Cheight"]);

            // Left is the default anchor; with no window open, the Checked handler changes
            // nothing.
            Leftshow.IsChecked = true;
        }
        
        private void Leftshow_Checked(object sender, RoutedEventArgs e)
        {
            if (IndexWindow.CopyScreen != null)
            {
                IndexWindow.CopyScreen.Top = 0;
                IndexWindow.CopyScreen.Left = 0;
            }
        }

        private void Rightshow_Checked(object sender, RoutedEventArgs e)
        {
            if (IndexWindow.CopyScreen != null)
            {
                IndexWindow.CopyScreen.Top = 0;
                // Right anchoring puts the window's right edge at the screen edge, for example
                // 1920 − 400 = 1520.
                IndexWindow.CopyScreen.Left = IndexWindow.sc[0].Bounds.Width - IndexWindow.CopyScreen.Width;
            }
          
        }

        private void ScreenConfPanel_Event(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if(IndexWindow.CopyScreen!=null)
            {
                IndexWindow.CopyScreen.Width = Swidth.Value;
                IndexWindow.CopyScreen.Height = Sheight.Value;
            }
          
            if (IndexWindow.CopyScreen != null && Rightshow.IsChecked == true)
            {
                // Keeps the right edge pinned as the width changes, using the width just assigned
                // above.
                IndexWindow.CopyScreen.Left = IndexWindow.sc[0].Bounds.Width - Swidth.Value;
            }
            // Saves on every value change, so dragging a slider rewrites the config file
            // repeatedly.
            System.Configuration.Configuration cfg = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);//打开本地的程序集文件
            cfg.AppSettings.Settings["Cwidth"].Value = Swidth.Value.ToString();
            cfg.AppSettings.Settings["Cheight"].Value = Sheight.Value.ToString();
            cfg.Save();
        }


        private void opnenScreen_Click(object sender, RoutedEventArgs e)
        {
            // A null CopyScreen means no window is open, so this click opens one and relabels the
            // button to "关闭".
            if (IndexWindow.CopyScreen == null)
            {
                opnenScreen.Content = "关闭";
                IndexWindow.CopyScreen = new copyScreen();
                // Manual placement is needed so the Left and Top set below take effect.
                IndexWindow.CopyScreen.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                if (Leftshow.IsChecked == true)
                {
                    IndexWindow.CopyScreen.Left = 0;
                }
                else
                {
                    IndexWindow.CopyScreen.Left = IndexWindow.sc[0].Bounds.Width - Swidth.Value;
                }
                IndexWindow.CopyScreen.Top = 0;

                IndexWindow.CopyScreen.Width = Swidth.Value;
                IndexWindow.CopyScreen.Height = Sheight.Value;
                IndexWindow.CopyScreen.Show();
            }
            else
            {
                opnenScreen.Content = "打开";
                IndexWindow.CopyScreen.dispose();
                // Clearing the reference lets the next click build a fresh window, since a closed
                // one cannot be reshown.
                IndexWindow.CopyScreen = null;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Only hides the panel; an open copy window stays as it is.
            this.Visibility = Visibility.Hidden;
        }
    }
}

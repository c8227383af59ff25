/*
 * Lets the user choose a width (800–2048) and a height (600–2048), loaded from the Swidth and
 * Sheight app settings. Confirming saves both to the exe config, copies them to ScWidth and
 * ScHeight, hides the panel and raises refreshPanelEvent so a listener can apply them. Cancel only
 * hides the panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Configuration;
using Xilium.CefGlue;

namespace Browser.Main
{
    public partial class ConfigPanel : UserControl
    {
        public double ScWidth;
        public double ScHeight;

        public ConfigPanel()
        {
            InitializeComponent();
            ConfigPanelInit();
            
        }

        public void ConfigPanelInit()
        {
            Swidth.Minimum = 800;
            Swidth.Maximum = 2048;
            Swidth.Value = Convert.ToDouble(ConfigurationManager.AppSettings["Swidth"]);
            // Read after coercion, so ScWidth holds the clamped value rather than the raw setting.
            ScWidth = Swidth.Value;

            Sheight.Minimum = 600;
            Sheight.Maximum = 2048;
            Sheight.Value = Convert.ToDouble(ConfigurationManager.AppSettings["Sheight"]);
            ScHeight = Sheight.Value;
        }

        /***********一个自定义委托---2015.7.3*********/
        public delegate void ConfigPanelDelegate(object sender);
        
        /***********一个事件---2015.7.3*********/
        public event ConfigPanelDelegate ConfigPanelDelegateEvent;

        public delegate void refreshPanelHandler(object sender, MouseButtonEventArgs e);

        public event refreshPanelHandler refreshPanelEvent;



        private void Button_Click(object sender, RoutedEventArgs e)
        {
            System.Configuration.Configuration cfg = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);//打开本地的程序集文件
            // The Swidth and Sheight keys must already exist in the config file; otherwise the
            // indexer returns null and this line throws.
            cfg.AppSettings.Settings["Swidth"].Value = Swidth.Value.ToString();
            cfg.AppSettings.Settings["Sheight"].Value = Sheight.Value.ToString();
            cfg.Save();
            

            ScWidth = Swidth.Value;
            ScHeight = Sheight.Value;
            if (this.Visibility == Visibility.Visible)
                this.Visibility = Visibility.Collapsed;

            // Throws NullReferenceException if nothing has subscribed; the event arguments passed
            // are null.
            refreshPanelEvent.Invoke(sender,null);
        }

        /// <summary>
        /// The sliders keep their edited values while ScWidth and ScHeight keep the last confirmed
        /// ones.
        /// </summary>
        private void Button_Click_Cancl(object sender, RoutedEventArgs e)
        {
            if (this.Visibility != Visibility.Collapsed)
                this.Visibility = Visibility.Collapsed;
        }
    }
}

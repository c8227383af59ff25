using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using Xilium.CefGlue.WPF;

namespace Browser.Main
{
    /// <summary>
    /// The frame-rate panel: the chosen rate is saved as CpuFps, which a browser asks for when it starts.
    /// </summary>
    public partial class CpuFpsControl : UserControl
    {
        public CpuFpsControl()
        {
            InitializeComponent();
        }

        private void Rate_Checked(object sender, RoutedEventArgs e)
        {
            string rate = (string)((RadioButton)sender).Tag;
            Configuration cfa = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            cfa.AppSettings.Settings["CpuFps"].Value = rate;
            cfa.Save();
            WpfCefBrowser.CpuFps = int.Parse(rate);
        }
    }
}

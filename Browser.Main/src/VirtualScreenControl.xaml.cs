using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Browser.Main
{
    /// <summary>
    /// One virtual screen: a mirror window at the place, size and transparency stored under its name.
    /// </summary>
    public partial class VirtualScreenControl : UserControl
    {
        private readonly VirtualControl _panel;
        private readonly string _name;

        //虚拟屏幕窗口
        public copyScreen vCopyScreen;

        public VirtualScreenControl(VirtualControl panel, string name)
        {
            InitializeComponent();
            _panel = panel;
            _name = name;
            name_label.Content = name;
        }

        /// <summary>
        /// Reads one stored setting of this screen, keyed by its name.
        /// </summary>
        private string Read(string property)
        {
            return IndexWindow.appSet.AppVirtualSettingRead(_name, property);
        }

        private void Open_Checked(object sender, RoutedEventArgs e)
        {
            vCopyScreen = new copyScreen();
            vCopyScreen.WindowStartupLocation = WindowStartupLocation.Manual;
            vCopyScreen.Left = Convert.ToDouble(Read("vx"));
            vCopyScreen.Top = Convert.ToDouble(Read("vy"));
            vCopyScreen.Width = Convert.ToDouble(Read("vw"));
            vCopyScreen.Height = Convert.ToDouble(Read("vh"));
            // trans is a transparency percentage: a value of 30 gives opacity (100 - 30) / 100 =
            // 0.7.
            vCopyScreen.browserContainer.Opacity = (100 - Convert.ToDouble(Read("trans"))) / 100;
            // The window shows the frames that IndexWindow puts into browserImg.
            vCopyScreen.browserContainer.SetBinding(Image.SourceProperty, new Binding("Source") { Source = IndexWindow.browserImg });
            vCopyScreen.Show();
        }

        private void Open_Unchecked(object sender, RoutedEventArgs e)
        {
            // Nothing to close when no mirror window is open.
            if (vCopyScreen == null) return;
            vCopyScreen.dispose();
            vCopyScreen = null;
        }

        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            new VirtualSetting(this, _name, Read("vx"), Read("vy"), Read("vw"), Read("vh"), Read("trans")).Show();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Unchecking an open screen first fires Open_Unchecked. The mirror window is therefore
            // closed before its settings are deleted and the control leaves the panel.
            open_vscreen.IsChecked = false;
            IndexWindow.appSet.AppVirtualSettingDelete(_name);
            _panel.virtual_menu.Children.Remove(this);
        }
    }
}

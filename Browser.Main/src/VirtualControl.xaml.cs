using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Browser.Main
{
    /// <summary>
    /// The list of virtual screens: mirror windows placed anywhere on the desktop.
    /// </summary>
    public partial class VirtualControl : UserControl
    {
        public VirtualControl()
        {
            InitializeComponent();
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            var names = virtual_menu.Children.OfType<VirtualScreenControl>().Select(v => v.name_label.Content.ToString()).ToList();
            int number = 1;
            while (names.Contains("虚拟屏幕" + number)) number++;
            string name = "虚拟屏幕" + number;
            // Name, x, y, width, height and transparency, as AppSettingInit stores a virtual screen.
            IndexWindow.appSet.AppVirtualSettingAdd(name + ",0,0,800,600,0");
            virtual_menu.Children.Add(new VirtualScreenControl(this, name));
            Height = 50 + virtual_menu.Children.Count * 70 + 20;
        }
    }
}

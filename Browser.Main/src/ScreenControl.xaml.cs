using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Browser.Main
{
    /// <summary>
    /// One screen in the screen list: checking it opens a mirror window of the browser on that
    /// screen, in the layout stored for it, and records it for the next start.
    /// </summary>
    public partial class ScreenControl : UserControl
    {
        public ScreenControl(IndexWindow index)
        {
            InitializeComponent();
        }

        // The screen's number: the last digit of its name, or 10, 11, ... for the letters A, B, ...
        private int ScreenId
        {
            get
            {
                string name = name_label.Content.ToString();
                char last = name[name.Length - 1];
                return last >= 'A' && last <= 'Z' ? last - 'A' + 10 : last - '0';
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            int index = ScreenId - 1;
            var bounds = IndexWindow.sc[index].Bounds;
            Func<string, double> layout = property => Convert.ToDouble(IndexWindow.appSet.AppSettingRead(index, property));
            winSon mirror = new winSon();
            mirror.WindowStartupLocation = WindowStartupLocation.Manual;
            mirror.Left = bounds.X + layout("px");
            mirror.Top = bounds.Y + layout("py");
            mirror.Width = layout("pw");
            mirror.Height = layout("ph");
            mirror.browserContainer.Width = mirror.Width;
            mirror.browserContainer.Height = mirror.Height;
            mirror.browserContainer.Stretch = Stretch.Fill;
            mirror.browserContainer.LayoutTransform = new RotateTransform(layout("angle"));
            mirror.browserContainer.Opacity = layout("bright") / 100;
            // The mirror shows the frames that IndexWindow puts into browserImg.
            mirror.browserContainer.SetBinding(Image.SourceProperty, new Binding("Source") { Source = IndexWindow.browserImg });
            IndexWindow.winBrowser[index] = mirror;
            mirror.Show();
            IndexWindow.appSet.ModifyScLaunch(ScreenId, true);
        }

        public void CheckBox_UNChecked(object sender, RoutedEventArgs e)
        {
            int index = ScreenId - 1;
            if (IndexWindow.winBrowser[index] != null)
            {
                IndexWindow.winBrowser[index].dispose();
                IndexWindow.winBrowser[index] = null;
            }
            IndexWindow.appSet.ModifyScLaunch(ScreenId, false);
        }
    }
}

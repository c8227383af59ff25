/*
 * Defines a top-most window that cannot take focus and is not activated when shown, so it stays
 * above others without taking input; dispose closes it.
 */
using System.Windows;
using System.Windows.Controls;
using Browser.Main;

using Xilium.CefGlue.WPF;
using Xilium.CefGlue;

namespace Browser.Main
{
    /// <summary>
    /// Interaction logic for winSon.xaml
    /// </summary>
    public partial class winSon : Window
    {
        public winSon()
        {
            InitializeComponent();
            this.Focusable = false;
            this.ShowActivated = false;
            this.Topmost = true;
        }

        public void dispose()
        {
            this.Close();
        }
    }
}

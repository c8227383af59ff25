/*
 * A topmost window that opens without taking focus; copyScreenConfig creates, places, sizes, shows
 * and closes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using Xilium.CefGlue;
using Xilium.CefGlue.WPF;
using System.Timers;
using System.Drawing.Imaging;


namespace Browser.Main
{
    /// <summary>
    /// copyScreen.xaml 的交互逻辑
    /// </summary>
    public partial class copyScreen : Window
    {
        
        public copyScreen()
        {   

            InitializeComponent();
           
            this.Focusable = false;
            ShowActivated = false;
            Topmost = true;
            
            
        }

        /// <summary>
        /// A closed WPF window cannot be shown again, so callers create a new instance after this.
        /// </summary>
        public void dispose()
        {
            Close();
        }


    }
}

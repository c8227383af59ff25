/*
 * Edits one virtual screen record through five sliders and applies each change live. The
 * constructor derives slider ranges from the bounds of all screens in IndexWindow.sc, attaches one
 * shared handler and then loads the record's values. The handler moves, resizes or fades
 * vCon.vCopyScreen when it exists, and saves the changed field under the name in NameBox through
 * IndexWindow.appSet.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Browser.Main;

using Xilium.CefGlue.WPF;
using Xilium.CefGlue;

using System.Windows.Forms;

namespace Browser.Main
{
    /// <summary>
    /// Interaction logic for virtualSetting.xaml
    /// </summary>
    public partial class VirtualSetting : Window
    {
        //控制上下左右的最大值
        public int xMax=0;
        public int xMin=0;
        public int yMax=0;
        public int yMin=0;
        public int vwMAx=0;
        public int vhMax = 0;

        //调用虚拟屏幕控制类
        public VirtualScreenControl vCon;
        /// <summary>
        /// The extremes start at 0, so xMin and yMin never exceed 0 and xMax and yMax never drop
        /// below it; vwMAx sums all widths and vhMax keeps the tallest height. Two 1920x1080
        /// screens at X 0 and 1920 give xMin 0, vwMAx 3840 and vhMax 1080.
        /// </summary>
        public VirtualSetting(VirtualScreenControl vControl,string vName,string vxValue,string vyValue,string vwValue,string vhValue,string transValue)
        {
            InitializeComponent();

            //获取屏幕四个方向的最大值
            for (int i= 0;i < IndexWindow.sc.Count();i++)
            {
                if (IndexWindow.sc[i].Bounds.X >= this.xMax)
                {
                    this.xMax = IndexWindow.sc[i].Bounds.X;
                }
                if (IndexWindow.sc[i].Bounds.X <= this.xMin)
                {
                    this.xMin = IndexWindow.sc[i].Bounds.X;
                }
                if (IndexWindow.sc[i].Bounds.Y >= yMax)
                {
                    this.yMax = IndexWindow.sc[i].Bounds.Y;
                }
                if (IndexWindow.sc[i].Bounds.Y <= yMin)
                {
                    this.yMin = IndexWindow.sc[i].Bounds.Y;
                }
                this.vwMAx = this.vwMAx + IndexWindow.sc[i].Bounds.Width;
                if (this.vhMax <= IndexWindow.sc[i].Bounds.Height)
                {
                   this.vhMax = IndexWindow.sc[i].Bounds.Height;
                }
            }
            vCon = vControl;

            vx.ValueChanged += VirtualScreenConf_Event;
            vy.ValueChanged += VirtualScreenConf_Event;
            vw.ValueChanged += VirtualScreenConf_Event;
            vh.ValueChanged += VirtualScreenConf_Event;
            trans.ValueChanged += VirtualScreenConf_Event;

            // For that example, vx runs from 0 to 3840, vy from 0 to 2160, vw up to 3840, vh up to
            // 2160 and trans from 0 to 100.
            vx.Maximum = xMin + vwMAx;
            vx.Minimum = xMin;
            vy.Maximum = yMin + vhMax*2;
            vy.Minimum = yMin;
            vw.Minimum = 0;
            vw.Maximum = vwMAx;
            vh.Minimum = 0;
            vh.Maximum = vhMax*2;
            trans.Minimum = 0;
            trans.Maximum = 100;
            NameBox.Text = vName;
            vx.Value = Convert.ToDouble(vxValue);
            vy.Value = Convert.ToDouble(vyValue);
            vw.Value = Convert.ToDouble(vwValue);
            vh.Value = Convert.ToDouble(vhValue);
            trans.Value = Convert.ToDouble(transValue);

            this.Topmost = true;
        }

        //头部标签拖动事件
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var point = e.MouseDevice.GetPosition(this);
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Only a press within the top 30 pixels of the window starts a drag.
                if(point.Y < 30)
                 this.DragMove();
            }
        }

        //关闭设置界面
        private void SettingWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        //设置虚拟屏幕
        private void VirtualScreenConf_Event(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            Slider vConf = sender as Slider;
            // Slider names match the property keys of AppVirtualSettingModify, so the name picks
            // both the window property to change and the field to save.
            switch (vConf.Name)
            {
                case "vx":
                    if (vCon.vCopyScreen != null)
                    {
                        vCon.vCopyScreen.Left = vConf.Value;
                    }
                    break;
                case "vy":
                    if (vCon.vCopyScreen != null)
                    {
                        vCon.vCopyScreen.Top = vConf.Value;
                    }
                    break;
                case "vw":
                    if (vCon.vCopyScreen != null)
                    {
                        vCon.vCopyScreen.Width = vConf.Value;
                    }
                    break;
                case "vh":
                    if (vCon.vCopyScreen != null)
                    {
                        vCon.vCopyScreen.Height = vConf.Value;
                    }
                    break;
                case "trans":
                    if (vCon.vCopyScreen != null)
                    {
                        // trans is stored as transparency: a value of 30 gives Opacity (100 - 30)
                        // / 100 = 0.7, and 100 makes the browser fully clear.
                        vCon.vCopyScreen.browserContainer.Opacity = (100-vConf.Value)/100;
                    }
                    break;
            }

            // The field is saved on every change, even when vCopyScreen is null, and each save
            // rewrites the configuration file.
            IndexWindow.appSet.AppVirtualSettingModify(NameBox.Text, vConf.Name, vConf.Value.ToString());
        }
    }
}

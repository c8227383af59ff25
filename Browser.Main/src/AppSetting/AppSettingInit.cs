/*
 * Stores per-screen and virtual-screen settings as flat comma-separated strings in the exe's
 * appSettings, and reads or rewrites single fields in them. "ScreenSetting" holds six fields per
 * physical screen, found by screen index. "VirtualScreenSetting" holds six fields per virtual
 * screen, found by matching its name field, and "ScLaunch" holds one '0' or '1' character per
 * screen. Each split-based writer splits the stored string, drops the empty tail left by the
 * trailing comma, changes the list and joins it again with a comma after every field. Every writer
 * then saves the exe-level configuration and refreshes the section, so later
 * ConfigurationManager.AppSettings reads see the new value.
 */
using System;
using System.Linq;
using System.Configuration;
using System.Collections;
using Browser.Main;

namespace Browser.Main.AppSetting
{
    public class AppSettingInit
    {
        /// <summary>
        /// Runs the check on every construction; when it returns true, ScreenSetting is replaced by
        /// one default record per current screen, and the stored records are discarded.
        /// </summary>
        public AppSettingInit()
        {
            //是否需要写入默认值
            if (isDefultWrite())
            {
                //修改 IndexWindow.isWrite 为true标识刚初始化
                
                IndexWindow.isWrite = true;
                AppSettingDefultWrite();
            }
        }

        /// <summary>
        /// Reads ScreenSetting at the PerUserRoamingAndLocal level and returns true when its record
        /// count differs from the current screen count. The minus one drops the empty part after
        /// the trailing comma: two stored screens split into 13 parts, and (13 - 1) / 6 = 2 matches
        /// two screens, giving false.
        /// </summary>
        public bool isDefultWrite()
        {
            bool flag;

            string[] array = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).AppSettings.Settings["ScreenSetting"].Value.Split(',');

            ArrayList al = new ArrayList(array);

            flag = ((al.Count - 1) / 6) == IndexWindow.sc.Count() ? false : true; ;
            return flag;
        }

        /// <summary>
        /// Builds the whole string from IndexWindow.sc in screen order, so record n describes
        /// sc[n].
        /// </summary>
        public void AppSettingDefultWrite()
        {
            string allScreenConfiguration = "";
            for (int screenNum = 0; screenNum < IndexWindow.sc.Count(); screenNum++)
            {
                int px = 80;
                int py = 0;
                int a_str = 0;

                // A 1920x1080 screen gives "0,1920,1080,80,0,0,", whose fields AppSettingRead
                // names angle, pw, ph, bright, px and py in that order.
                string soloConfiguration = 0 + "," + IndexWindow.sc[screenNum].Bounds.Width.ToString() + "," + IndexWindow.sc[screenNum].Bounds.Height.ToString() + "," + px.ToString() + "," + py.ToString() + "," + a_str.ToString() + ",";
                allScreenConfiguration = allScreenConfiguration + soloConfiguration;
            }

            // The loaded settings are read-only: the defaults are saved, and the settings reloaded.
            Configuration cfa = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            cfa.AppSettings.Settings["ScreenSetting"].Value = allScreenConfiguration;
            cfa.Save();
            ConfigurationManager.RefreshSection("appSettings");
        }

        /// <summary>
        /// Returns the field at ScreenNum * 6 plus the property's offset: screen 1 "ph" reads index
        /// 8. An unknown property returns an empty string, and a ScreenNum past the stored records
        /// makes the indexer throw.
        /// </summary>
        public string AppSettingRead(int ScreenNum, String property)
        {
            string[] array = ConfigurationManager.AppSettings["ScreenSetting"].Split(',');
            ArrayList al = new ArrayList(array);
            //去掉最后一个没用的值
            al.RemoveAt(array.Length - 1);
            string value = "";
            switch (property)
            {
                case "angle":
                    value = al[ScreenNum * 6 + 0].ToString();
                    break;
                case "pw":
                    value = al[ScreenNum * 6 + 1].ToString();
                    break;
                case "ph":
                    value = al[ScreenNum * 6 + 2].ToString();
                    break;
                case "bright":
                    value = al[ScreenNum * 6 + 3].ToString();
                    break;
                case "px":
                    value = al[ScreenNum * 6 + 4].ToString();
                    break;
                case "py":
                    value = al[ScreenNum * 6 + 5].ToString();
                    break;
            }
            return value;
        }

        /// <summary>
        /// Uses the same index arithmetic as AppSettingRead; an unknown property changes nothing,
        /// but the string is still written back.
        /// </summary>
        public void AppSettingModify(int ScreenNum, string property, string value)
        {
            string[] array = ConfigurationManager.AppSettings["ScreenSetting"].Split(',');
            ArrayList al = new ArrayList(array);
            //去掉最后一个没用的值
            al.RemoveAt(array.Length - 1);
            switch (property)
            {
                case "angle":
                    al[ScreenNum * 6 + 0] = value;
                    break;
                case "pw":
                    al[ScreenNum * 6 + 1] = value;
                    break;
                case "ph":
                    al[ScreenNum * 6 + 2] = value;
                    break;
                case "bright":
                    al[ScreenNum * 6 + 3] = value;
                    break;
                case "px":
                    al[ScreenNum * 6 + 4] = value;
                    break;
                case "py":
                    al[ScreenNum * 6 + 5] = value;
                    break;
            }
            string AllScreenConfiguration = "";
            // The comma after every field restores the trailing comma that the split-and-remove
            // step expects: 12 fields give 12 commas.
            foreach(string a in al){
                AllScreenConfiguration = AllScreenConfiguration + a+",";
            }

            // Saves to the exe-level configuration file, then reloads the read-only loaded settings.
            Configuration cfa = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            cfa.AppSettings.Settings["ScreenSetting"].Value = AllScreenConfiguration;
            cfa.Save();
            ConfigurationManager.RefreshSection("appSettings");
        }

        /**
         *开机自动启动功能
         */
        public void ModifyScLaunch(int ScreenNum, bool startflag) {
            // Rebuilds ScLaunch as exactly 15 characters. ScreenNum counts from 1 here, so screen
            // 3 sets index 2 from startflag; every other index copies a stored '1' and turns any
            // other character into '0'. The stored string needs a character at each index read, or
            // the indexer throws.
            string startScreen = ConfigurationManager.AppSettings["ScLaunch"];
            int maxScreenNum = 15;
            string backScreen = "";

            for (int i = 0; i < maxScreenNum; i++) {
                if (ScreenNum - 1 == i) { 
                    if(startflag)
                        backScreen = backScreen+"1";
                    else backScreen = backScreen +"0";
                    
                    continue;
                }
                if (startScreen[i] == '1') backScreen += "1";
                else backScreen += "0";
            }
            Configuration cfa = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            cfa.AppSettings.Settings["ScLaunch"].Value = backScreen;
            cfa.Save();
            ConfigurationManager.RefreshSection("appSettings");
        }

        /// <summary>
        /// Reads the character at index ScreenNum itself, with no offset; only '1' gives true.
        /// </summary>
        public bool IsScLaunch(int ScreenNum) {
            if (ConfigurationManager.AppSettings["ScLaunch"][ScreenNum] == '1') return true;
            else return false;
        }

        /**
         *虚拟屏幕配置文件
         */
        public string AppVirtualSettingRead(string ScreenName, String property) {
            // Each record is name, vx, vy, vw, vh, trans. The name is looked up among the name
            // fields alone, so it finds its own record. A missing name gives -1, and the first
            // record is used.
            string[] array = ConfigurationManager.AppSettings["VirtualScreenSetting"].Split(',');
            ArrayList al = new ArrayList(array);
            //去掉最后一个没用的值
            al.RemoveAt(array.Length - 1);
            string value = "";

            int position = Math.Max(0, al.ToArray().Where((field, i) => i % 6 == 0).ToList().IndexOf(ScreenName));

            // With records named A and B, B is position 1 and its "vw" is index 1 * 6 + 3 = 9; an
            // unknown property returns an empty string.
            switch (property) {
                case "nameBox":
                    value = al[position * 6 + 0].ToString();
                    break;
                case "vx":
                    value = al[position * 6 + 1].ToString();
                    break;
                case "vy" :
                    value = al[position * 6 + 2].ToString();
                    break;
                case "vw" :
                    value = al[position * 6 + 3].ToString();
                    break;
                case "vh" :
                    value = al[position * 6 + 4].ToString();
                    break;
                case "trans" :
                    value = al[position * 6 + 5].ToString();
                    break;
            }
            return value;
        }

        /// <summary>
        /// Uses the same name lookup as AppVirtualSettingRead, so a name that is not stored changes
        /// the first record; setting "nameBox" renames the record, and later lookups need the new
        /// name.
        /// </summary>
        public void AppVirtualSettingModify(string ScreenName, string property, string value) {
            string[] array = ConfigurationManager.AppSettings["VirtualScreenSetting"].Split(',');
            ArrayList al = new ArrayList(array);
            //去掉最后一个没用的值
            al.RemoveAt(array.Length - 1);

            int position = Math.Max(0, al.ToArray().Where((field, i) => i % 6 == 0).ToList().IndexOf(ScreenName));

            switch (property)
            {
                case "nameBox":
                    al[position * 6 + 0] = value;
                    break;
                case "vx":
                    al[position * 6 + 1] = value;
                    break;
                case "vy":
                    al[position * 6 + 2] = value;
                    break;
                case "vw":
                    al[position * 6 + 3] = value;
                    break;
                case "vh":
                    al[position * 6 + 4] = value;
                    break;
                case "trans":
                    al[position * 6 + 5] = value;
                    break;
            }
            string AllScreenConfiguration = "";
            foreach (string a in al)
            {
                AllScreenConfiguration = AllScreenConfiguration + a + ",";
            }

            Configuration cfa = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            cfa.AppSettings.Settings["VirtualScreenSetting"].Value = AllScreenConfiguration;
            cfa.Save();
            ConfigurationManager.RefreshSection("appSettings");
        }

        public void AppVirtualSettingDelete(string ScreenName) {
            string[] array = ConfigurationManager.AppSettings["VirtualScreenSetting"].Split(',');
            ArrayList al = new ArrayList(array);
            //去掉最后一个没用的值
            al.RemoveAt(array.Length - 1);

            // The name is looked up among the name fields alone, and the six fields of its record
            // are removed. A missing name gives -6, and RemoveAt throws.
            int position = al.ToArray().Where((field, i) => i % 6 == 0).ToList().IndexOf(ScreenName) * 6;

            // Removing at one index six times takes the whole record, because each removal shifts
            // the following fields down by one.
            for (int i = 0; i < 6; i++) {
                al.RemoveAt(position);
            }

            string AllScreenConfiguration = "";
            foreach (string a in al)
            {
                AllScreenConfiguration = AllScreenConfiguration + a + ",";
            }

            Configuration cfa = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            cfa.AppSettings.Settings["VirtualScreenSetting"].Value = AllScreenConfiguration;
            cfa.Save();
            ConfigurationManager.RefreshSection("appSettings");
        }

        /// <summary>
        /// Appends virtualConf and one comma without splitting, so virtualConf must be six
        /// comma-separated fields with no trailing comma to keep the name fields of the other
        /// methods on multiples of six.
        /// </summary>
        public void AppVirtualSettingAdd(string virtualConf) {
            string AllScreenConfiguration = ConfigurationManager.AppSettings["VirtualScreenSetting"];
            AllScreenConfiguration = AllScreenConfiguration + virtualConf + ",";

            Configuration cfa = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            cfa.AppSettings.Settings["VirtualScreenSetting"].Value = AllScreenConfiguration;
            cfa.Save();
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}

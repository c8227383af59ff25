/*
 * Turns launch at logon on and off by keeping a shortcut named lorralin.lnk in the user's Startup
 * folder that targets lorralin.exe in the program's base directory. The constructor finds the
 * folder and may disable the feature. isStart checks the shortcut and deletes it when it points
 * elsewhere, and startLnk toggles it by creating or deleting it.
 */
using System;
using IWshRuntimeLibrary;
using System.IO;
using System.Windows;

namespace Browser.Main.AppSetting
{
    public class StartLaunch
    {
        public String startPath;
        public bool startflag;
        public bool startEnable = true;
        /// <summary>
        /// BaseDirectory ends with a separator, so path + "lorralin.exe" is the full exe path.
        /// </summary>
        public string path = AppDomain.CurrentDomain.BaseDirectory;

        public StartLaunch()
        {
            startPath = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
            startflag = false;

            // startEnable turns false only when the Startup folder and the exe are both missing;
            // startLnk then returns at once.
            if (!Directory.Exists(startPath) && !System.IO.File.Exists(path + "lorralin.exe"))
            {
                MessageBox.Show("启动路径不存在，无法设置开机启动操作！");
                startEnable = false;
            }
        }

        //判断是否为开机启动
        public bool isStart()
        {

            if (System.IO.File.Exists(startPath + "\\lorralin.lnk"))
            {
                WshShell shell = new WshShell();
                // The target must equal the exe path string exactly; any other target counts as
                // not started, and that shortcut is deleted.
                if (((IWshShortcut)shell.CreateShortcut(startPath + "\\lorralin.lnk")).TargetPath.ToString()!= path + "lorralin.exe")
                {
                    System.IO.File.Delete(startPath + "\\lorralin.lnk");
                    startflag = false;
                }
                else
                {
                    startflag = true;
                }
            }
            else
            {
                startflag = false;
            }
            return startflag;
        }

        //设置快捷方式
        public void startLnk()
        {
            if (!startEnable) return;
            if (!isStart())
            {
                CreateShortcut(startPath, "lorralin", path + "lorralin.exe");
                Console.WriteLine(path);
            }
            else
                System.IO.File.Delete(startPath + "\\lorralin.lnk");
        }

        //创建快捷方式
        public void CreateShortcut(string directory, string shortcutName, string targetPath, string description = null, string iconLocation = null)
        {
            if (!System.IO.Directory.Exists(directory))
            {
                System.IO.Directory.CreateDirectory(directory);
            }

            string shortcutPath = System.IO.Path.Combine(directory, string.Format("{0}.lnk", shortcutName));
            WshShell shell = new WshShell();
            IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutPath);
            shortcut.TargetPath = targetPath;
            shortcut.WorkingDirectory = System.IO.Path.GetDirectoryName(targetPath);
            // WindowStyle 1 opens the target in a normal window; with no iconLocation, the icon
            // comes from the target file itself.
            shortcut.WindowStyle = 1;
            shortcut.Description = description;
            shortcut.IconLocation = string.IsNullOrWhiteSpace(iconLocation) ? targetPath : iconLocation;
            shortcut.Save();
        }
    }
}

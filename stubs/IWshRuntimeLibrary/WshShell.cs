// Plain stand-in for the Windows Script Host shortcut objects (IWshRuntimeLibrary). A shortcut
// is kept as a text file of "name=value" lines at its path, so that a saved shortcut reads back
// with the target it was given; Windows does not read these files.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        int WindowStyle { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        void Save();
    }

    public class WshShell
    {
        /// <summary>The shortcut at this path: read from the file when it exists, else a new one.</summary>
        public object CreateShortcut(string pathLink)
        {
            return new Shortcut(pathLink);
        }

        private sealed class Shortcut : IWshShortcut
        {
            private readonly string _path;

            public Shortcut(string path)
            {
                _path = path;
                if (!File.Exists(path)) return;
                var values = File.ReadAllLines(path).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
                string value;
                TargetPath = values.TryGetValue("TargetPath", out value) ? value : "";
                WorkingDirectory = values.TryGetValue("WorkingDirectory", out value) ? value : "";
                Description = values.TryGetValue("Description", out value) ? value : "";
                IconLocation = values.TryGetValue("IconLocation", out value) ? value : "";
                WindowStyle = values.TryGetValue("WindowStyle", out value) ? int.Parse(value) : 1;
            }

            public string TargetPath { get; set; }
            public string WorkingDirectory { get; set; }
            public int WindowStyle { get; set; }
            public string Description { get; set; }
            public string IconLocation { get; set; }

            public void Save()
            {
                File.WriteAllLines(_path, new List<string>
                {
                    "TargetPath=" + TargetPath, "WorkingDirectory=" + WorkingDirectory, "WindowStyle=" + WindowStyle,
                    "Description=" + Description, "IconLocation=" + IconLocation,
                });
            }
        }
    }
}

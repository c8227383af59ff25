using System.IO;
using Xilium.CefGlue.Common.Browser;

/// <summary>The caller's path formatter: "~/x" and "x" lie in the root folder; a rooted path stays as it is.</summary>
public class FolderFormatter(string root) : IPathFormatter
{
    public string FormatPath(string filepath) => Path.IsPathRooted(filepath) ? filepath : Path.Combine(root, filepath.TrimStart('~', '/'));
    public string ToRelativePath(string absolutePath) => Path.GetRelativePath(root, absolutePath);
}

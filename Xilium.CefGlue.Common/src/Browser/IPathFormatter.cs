namespace Xilium.CefGlue.Common.Browser;

/// <summary>Maps a page's path to a file on disk and back; handed in by the library's caller.</summary>
public interface IPathFormatter
{
    string FormatPath(string filepath);

    string ToRelativePath(string absolutePath);
}

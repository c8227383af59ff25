/*
 * Turns request paths into app-scoped paths and delegates the final formatting to the main
 * formatter.
 */
using System;
using System.IO;

namespace Xilium.CefGlue.Common.Browser;

public class AppPathFormatter(string appId, IPathFormatter mainAppFormatter) : IPathFormatter
{
    public string FormatPath(string filepath)
    {
        // Rooted paths bypass the app folder.
        if (Path.IsPathRooted(filepath)) return mainAppFormatter.FormatPath(filepath);
        // '~~/x' drops one '~' and reaches the main formatter as '~/x', outside the app folder.
        if (filepath.StartsWith("~~/")) return mainAppFormatter.FormatPath(filepath.Substring(1));

        if (filepath.StartsWith("~/") || filepath.StartsWith("./")) filepath = filepath.Substring(2);

        // Example: appId 'notes' with './css/a.css' gives '~/apps/notes/css/a.css'.
        return mainAppFormatter.FormatPath($"~/apps/{appId}/{filepath}");
    }

    public string ToRelativePath(string absolutePath) => mainAppFormatter.ToRelativePath(absolutePath);
}

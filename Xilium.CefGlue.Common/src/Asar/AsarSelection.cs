using System;
using System.Collections.Generic;

namespace Xilium.CefGlue.Common.Asar;

/// <summary>Why an archive may be served ("signed", or "unsigned-bundled" where unsigned bundles are allowed) and the version it carries.</summary>
public record AsarVerdict(string Wire, string? Version);

/// <summary>The archive chosen to serve pages from, where it came from ("update" or "bundled"), and why.</summary>
public class AsarSelection(string source, AsarVerdict verdict, AsarArchive archive, string path, DateTime stamp)
{
    public string Source { get; } = source;
    public AsarVerdict Verdict { get; } = verdict;
    public AsarArchive Archive { get; } = archive;
    public List<AsarFile> Files => Archive.Files;

    internal string Path { get; } = path;
    internal DateTime Stamp { get; } = stamp;
}

/*
 * Holds the last ASAR selection for status queries. It also lets listeners learn when the start
 * URL was served, with a Stopwatch timestamp taken at that moment.
 */
using System;

namespace Xilium.CefGlue.Common.Asar;

public static class AsarStatus
{
    private static volatile AsarSelection? _selection;

    public static event Action<AsarSelection, long>? StartUrlServed;

    /// <summary>
    /// Reports 'none' before any selection is made.
    /// </summary>
    public static string Source => _selection?.Source ?? "none";
    public static string? Verdict => _selection?.Verdict?.Wire;
    public static string? Version => _selection?.Verdict?.Version;

    public static void Update(AsarSelection? selection) => _selection = selection;
    public static void RaiseStartUrlServed(AsarSelection selection)
    {
        // Listener exceptions are swallowed so they cannot break request handling.
        try { StartUrlServed?.Invoke(selection, System.Diagnostics.Stopwatch.GetTimestamp()); } catch { }
    }
}

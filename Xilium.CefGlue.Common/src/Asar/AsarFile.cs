namespace Xilium.CefGlue.Common.Asar;

/// <summary>A file stored in an asar archive: its path inside it, and where its bytes lie in the archive.</summary>
public class AsarFile
{
    public string Path { get; init; }
    public int Offset { get; init; }
    public int Size { get; init; }
}

using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace Xilium.CefGlue.Common.Asar;

/// <summary>
/// An asar archive read whole: a pickled header (its size, then a JSON tree of folders and
/// files with their sizes and offsets) followed by the files' data.
/// </summary>
public class AsarArchive
{
    public Memory<byte> Bytes { get; }
    public List<AsarFile> Files { get; } = [];

    public AsarArchive(byte[] archive)
    {
        // 4-byte size of the size field, the header pickle's size, its payload size, the JSON length.
        var headerSize = BinaryPrimitives.ReadUInt32LittleEndian(archive.AsSpan(4));
        var jsonLength = BinaryPrimitives.ReadInt32LittleEndian(archive.AsSpan(12));
        var dataStart = 8 + (int)headerSize;
        using var header = JsonDocument.Parse(Encoding.UTF8.GetString(archive, 16, jsonLength));
        AddFiles(header.RootElement, "", dataStart);
        Bytes = archive;
    }

    private void AddFiles(JsonElement folder, string prefix, int dataStart)
    {
        foreach (var entry in folder.GetProperty("files").EnumerateObject())
        {
            var path = prefix + entry.Name;
            if (entry.Value.TryGetProperty("files", out _)) AddFiles(entry.Value, path + "/", dataStart);
            // Unpacked files and links have no bytes in the archive.
            else if (entry.Value.TryGetProperty("offset", out var offset))
                Files.Add(new AsarFile { Path = path, Offset = dataStart + int.Parse(offset.GetString()), Size = entry.Value.GetProperty("size").GetInt32() });
        }
    }
}

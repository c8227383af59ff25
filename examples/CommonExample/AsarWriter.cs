/*
 * Turns a path-to-bytes map into one asar file: each '/'-separated path becomes nested folder
 * objects under "files", each file's bytes are appended to a memory block and its entry keeps
 * their size and start offset, and the output is a 16-byte size prefix, the JSON padded to four
 * bytes, then the block.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;

/// <summary>Writes an asar archive: the pickled JSON header of folders and files, then the files' bytes.</summary>
public static class AsarWriter
{
    public static void Write(string path, IDictionary<string, byte[]> files)
    {
        var root = new JsonObject { ["files"] = new JsonObject() };
        var data = new MemoryStream();
        foreach (var (name, bytes) in files)
        {
            var folder = root;
            var parts = name.Split('/');
            for (int i = 0; i < parts.Length - 1; i++)
                folder = (JsonObject)(((JsonObject)folder["files"])[parts[i]] ??= new JsonObject { ["files"] = new JsonObject() });
            ((JsonObject)folder["files"])[parts[^1]] = new JsonObject { ["size"] = bytes.Length, ["offset"] = data.Length.ToString() };
            data.Write(bytes);
        }
        var json = Encoding.UTF8.GetBytes(root.ToJsonString());
        // Rounds up to a multiple of four: 13 JSON bytes give 16, so the prefix below holds 4, 24,
        // 20 and 13.
        var padded = (json.Length + 3) / 4 * 4;
        var header = new byte[16 + padded];
        BinaryPrimitives.WriteUInt32LittleEndian(header, 4);
        BinaryPrimitives.WriteUInt32LittleEndian(header.AsSpan(4), (uint)(8 + padded));
        BinaryPrimitives.WriteUInt32LittleEndian(header.AsSpan(8), (uint)(4 + padded));
        BinaryPrimitives.WriteUInt32LittleEndian(header.AsSpan(12), (uint)json.Length);
        json.CopyTo(header, 16);
        using var file = File.Create(path);
        file.Write(header);
        data.WriteTo(file);
    }
}

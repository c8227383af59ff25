using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;

namespace Xilium.CefGlue.Common.Asar;

/// <summary>
/// Picks the archive to serve: the update folder's app.asar when its signature (app.asar.sig,
/// an RSA SHA-256 signature of the archive) verifies against a trusted publishing key, else the
/// bundled app.asar when it verifies too or when allowUnsignedBundledAsar lets an unsigned one
/// through. An archive that passes no check is never served.
/// </summary>
public class AsarSelector(string updateFolder, string bundledPath, bool allowUnsignedBundledAsar)
{
    // The publishing keys (PEM) that signed archives are checked against. The product's own key
    // is not part of this code base, so none is trusted here and no signature verifies.
    private static readonly string[] TrustedPublicKeys = [];

    public AsarSelection Select(AsarSelection? previous)
    {
        var reasons = new List<string>();
        foreach (var (source, path) in new[] { ("update", Path.Combine(updateFolder ?? "", "app.asar")), ("bundled", bundledPath) })
        {
            if (!File.Exists(path)) { reasons.Add($"{source}: no archive at {path}"); continue; }
            var stamp = File.GetLastWriteTimeUtc(path);
            if (previous != null && previous.Path == path && previous.Stamp == stamp) return previous;

            var bytes = File.ReadAllBytes(path);
            string wire = IsSigned(path, bytes) ? "signed" : source == "bundled" && allowUnsignedBundledAsar ? "unsigned-bundled" : null;
            if (wire == null) { reasons.Add($"{source}: {path} is not signed by a trusted key"); continue; }
            var archive = new AsarArchive(bytes);
            return new AsarSelection(source, new AsarVerdict(wire, VersionOf(archive)), archive, path, stamp);
        }
        throw new InvalidOperationException("No asar archive can be served: " + string.Join("; ", reasons));
    }

    private static bool IsSigned(string path, byte[] bytes)
    {
        var signaturePath = path + ".sig";
        if (!File.Exists(signaturePath)) return false;
        var signature = Convert.FromBase64String(File.ReadAllText(signaturePath).Trim());
        return TrustedPublicKeys.Any(pem =>
        {
            using var rsa = RSA.Create();
            rsa.ImportFromPem(pem);
            return rsa.VerifyData(bytes, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        });
    }

    // The version in the archive's package.json, if it has one.
    private static string? VersionOf(AsarArchive archive)
    {
        var package = archive.Files.FirstOrDefault(f => f.Path == "package.json");
        if (package == null) return null;
        using var json = JsonDocument.Parse(archive.Bytes.Slice(package.Offset, package.Size));
        return json.RootElement.TryGetProperty("version", out var version) ? version.GetString() : null;
    }
}

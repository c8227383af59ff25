// Serves a file it writes through LocalResourceRequestHandler (whole, then a byte range) and a
// page from an asar archive it builds through AsarResourceRequestHandler, on the engine
// stand-in, and prints what came back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xilium.CefGlue;
using Xilium.CefGlue.Common.Asar;
using Xilium.CefGlue.Common.Browser;

var root = Directory.CreateTempSubdirectory("common-example").FullName;
File.WriteAllText(Path.Combine(root, "notes.txt"), "Served from a local folder through the path formatter.");

var local = new LocalResourceRequestHandler(new FolderFormatter(root));
Print("local whole", local.Serve(null, null, new CefRequest { Url = "http://app.example/notes.txt" }));
var ranged = new CefRequest { Url = "http://app.example/notes.txt" };
ranged.SetHeaderByName("Range", "bytes=0-9", true);
Print("local range", local.Serve(null, null, ranged));
Print("local missing", local.Serve(null, null, new CefRequest { Url = "http://app.example/none.txt" }));

// No publishing key signs this archive, so only the bundled one, with unsigned bundles allowed, is served.
AsarWriter.Write(Path.Combine(AppContext.BaseDirectory, "app.asar"), new Dictionary<string, byte[]>
{
    ["index.html"] = Encoding.UTF8.GetBytes("<html><body>asar page</body></html>"),
    ["package.json"] = Encoding.UTF8.GetBytes("{\"version\":\"1.2.3\"}"),
    ["js/app.js"] = Encoding.UTF8.GetBytes("console.log('app');"),
});
var start = "http://app.example/";
var asar = new AsarResourceRequestHandler(Path.Combine(root, "updates"), start, allowUnsignedBundledAsar: true);
Print("asar start page", asar.Serve(null, null, new CefRequest { Url = start, ResourceType = CefResourceType.MainFrame }));
Print("asar script", asar.Serve(null, null, new CefRequest { Url = start + "js/app.js" }));
Console.WriteLine($"AsarStatus: source={AsarStatus.Source} verdict={AsarStatus.Verdict} version={AsarStatus.Version}");
var refused = new AsarResourceRequestHandler(Path.Combine(root, "updates"), start);
Console.WriteLine("asar without allowUnsignedBundledAsar: " + (refused.Serve(null, null, new CefRequest { Url = start }) == null ? "nothing served" : "served"));

static void Print(string what, CefResponse response) =>
    Console.WriteLine($"{what}: {response.Status} {response.MimeType} length={response.Body.Length}" +
        (response.GetHeaderMap()["Content-Range"] is { } range ? $" Content-Range={range}" : "") +
        $" body=\"{Encoding.UTF8.GetString(response.Body)}\"");

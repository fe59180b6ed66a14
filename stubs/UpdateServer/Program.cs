// Stand-in for the vendor's update server http://update.vendor.example/ (test use only).
// Usage: mono UpdateServer.exe <datafolder> [port, default 80]
//
// Data folder layout (read at every request, nothing cached):
//   <data>/services/<anyname>/MelrefenService.zip + service.txt
//   <data>/melrefen/<anyname>/Melrefen.zip        + melrefen.txt
//   .txt files: key=value lines, keys dbversion, release, cordelversion, beta (0/1), serviceversion.
//   Package folders are taken in ordinal name order.
// Paths (case-insensitive, under /MelrefenServer/ or /UpdateServer/):
//   GetAvailableServiceVersions.php, GetAvailableMelrefenVersions.php,
//   DownloadServiceEx.php?dbver=X&servicever=Y, DownloadMelrefenEx.php?dbver=X
// Any other path: the file at that path under <data> (404 when missing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;

class Program
{
    static string data;
    static readonly string[] Keys = { "dbversion", "release", "cordelversion", "beta", "serviceversion" };

    static int Main(string[] args)
    {
        if (args.Length < 1) { Console.Error.WriteLine("Usage: UpdateServer.exe <datafolder> [port]"); return 1; }
        data = Path.GetFullPath(args[0]);
        int port = args.Length > 1 ? int.Parse(args[1]) : 80;
        // Mono binds the address the host name resolves to (0.0.0.0 when it does not resolve,
        // which clashes with 127.0.0.1); then fall back to "*" and refuse non-loopback callers.
        var listener = Start("http://127.0.0.1:" + port + "/", "http://update.vendor.example:" + port + "/")
                       ?? Start("http://*:" + port + "/");
        if (listener == null) return 1;
        Console.WriteLine("UpdateServer: " + data + " on " + string.Join(" ", listener.Prefixes));
        while (true)
        {
            var ctx = listener.GetContext();
            try { Handle(ctx); }
            catch (Exception e) { Console.WriteLine("  error: " + e.Message); try { ctx.Response.StatusCode = 500; } catch { } }
            try { ctx.Response.Close(); } catch { }
        }
    }

    static HttpListener Start(params string[] prefixes)
    {
        var l = new HttpListener();
        try
        {
            foreach (var p in prefixes) l.Prefixes.Add(p);
            l.Start();
            return l;
        }
        catch (Exception e)
        {
            Console.WriteLine("Cannot listen on " + string.Join(" ", prefixes) + ": " + e.Message);
            try { l.Abort(); } catch { }
            return null;
        }
    }

    static void Handle(HttpListenerContext ctx)
    {
        var req = ctx.Request;
        var res = ctx.Response;
        if (!IPAddress.IsLoopback(req.RemoteEndPoint.Address))
        {
            Reply(res, 403, "text/plain", Encoding.ASCII.GetBytes("forbidden"));
            Console.WriteLine(req.HttpMethod + " " + req.Url.PathAndQuery + " from " + req.RemoteEndPoint + " -> 403");
            return;
        }
        string path = Uri.UnescapeDataString(req.Url.AbsolutePath);
        string lower = path.ToLowerInvariant();
        string name = null;
        foreach (var prefix in new[] { "/melrefenserver/", "/updateserver/" })
            if (lower.StartsWith(prefix)) name = lower.Substring(prefix.Length);
        var q = req.QueryString;
        int status;
        if (name == "getavailableserviceversions.php")
            status = Reply(res, 200, "text/xml", ListXml("Services", "Service", "services", "service.txt"));
        else if (name == "getavailablemelrefenversions.php")
            status = Reply(res, 200, "text/xml", ListXml("Cordels", "Melrefen", "melrefen", "melrefen.txt"));
        else if (name == "downloadserviceex.php")
            status = SendPackage(res, "services", "service.txt", "MelrefenService.zip",
                p => Get(p, "dbversion") == q["dbver"] && (Get(p, "serviceversion") ?? "1") == (q["servicever"] ?? "1"));
        else if (name == "downloadmelrefenex.php")
            status = SendPackage(res, "melrefen", "melrefen.txt", "Melrefen.zip", p => Get(p, "dbversion") == q["dbver"]);
        else
        {
            string file = Path.GetFullPath(Path.Combine(data, path.TrimStart('/')));
            if ((file + "/").StartsWith(data.TrimEnd('/') + "/") && File.Exists(file))
                status = Reply(res, 200, file.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) ? "text/xml" : "application/octet-stream", File.ReadAllBytes(file));
            else
                status = Reply(res, 404, "text/plain", Encoding.ASCII.GetBytes("not found"));
        }
        Console.WriteLine(req.HttpMethod + " " + req.Url.PathAndQuery + " -> " + status);
    }

    // Package folders (with their parsed .txt) under data/<kind>, in ordinal name order.
    static List<KeyValuePair<string, Dictionary<string, string>>> Packages(string kind, string txt)
    {
        var list = new List<KeyValuePair<string, Dictionary<string, string>>>();
        string dir = Path.Combine(data, kind);
        if (!Directory.Exists(dir)) return list;
        foreach (var d in Directory.GetDirectories(dir).OrderBy(x => x, StringComparer.Ordinal))
        {
            string f = Path.Combine(d, txt);
            if (!File.Exists(f)) continue;
            var kv = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var line in File.ReadAllLines(f))
            {
                int i = line.IndexOf('=');
                if (i > 0) kv[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
            }
            list.Add(new KeyValuePair<string, Dictionary<string, string>>(d, kv));
        }
        return list;
    }

    static string Get(Dictionary<string, string> p, string key) { string v; return p.TryGetValue(key, out v) ? v : null; }

    static byte[] ListXml(string root, string item, string kind, string txt)
    {
        var ms = new MemoryStream();
        using (var w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
        {
            w.WriteStartElement(root);
            foreach (var p in Packages(kind, txt))
            {
                w.WriteStartElement(item);
                foreach (var k in Keys)
                {
                    string v = Get(p.Value, k);
                    if (v == null && k == "beta") v = "0";
                    if (v != null) w.WriteElementString(k, v);
                }
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }
        return ms.ToArray();
    }

    static int SendPackage(HttpListenerResponse res, string kind, string txt, string zip, Func<Dictionary<string, string>, bool> match)
    {
        var hit = Packages(kind, txt).Where(p => match(p.Value)).Select(p => Path.Combine(p.Key, zip)).LastOrDefault();
        if (hit == null || !File.Exists(hit)) return Reply(res, 404, "text/plain", Encoding.ASCII.GetBytes("not found"));
        res.AddHeader("Content-Disposition", "attachment; filename=" + zip);
        return Reply(res, 200, "application/octet-stream", File.ReadAllBytes(hit));
    }

    static int Reply(HttpListenerResponse res, int status, string type, byte[] body)
    {
        res.StatusCode = status;
        res.ContentType = type;
        res.ContentLength64 = body.Length;
        res.OutputStream.Write(body, 0, body.Length);
        return status;
    }
}

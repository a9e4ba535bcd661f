// Stand-in for the web servers the game talks to, served on this machine (System.Net.HttpListener)
// at the base URL of the setting STUB_WEB_SERVER (default http://127.0.0.1:18080), where the WWW
// stand-in sends every request for another host. Routes:
//   GET  /GdprServer/euip.aspx      "Y" or "N": is the player in the EU (setting STUB_EU_IP, default "N")
//   GET  /MoreGame/list.json        the more-games list, Servers/moregames.json beside the program
//   GET  /MoreGame/img/NAME.png     a 1x1 PNG for any NAME
//   POST /Reward/check.aspx         form idx (user) and gameid: the points owed, from the setting
//                                   STUB_REWARDS ("idx:gameid=points;..."); points answered are paid
//                                   out, so the pair answers 0 until the server stops
// Anything else answers 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;

public static class LocalWebServer
{
    static readonly object gate = new object();
    static readonly HashSet<string> paidOut = new HashSet<string>();
    static HttpListener listener;
    static byte[] png;

    public static string BaseUrl => StubSettings.Get("STUB_WEB_SERVER", "http://127.0.0.1:18080").TrimEnd('/');

    /// <summary>Starts listening in the background; does nothing if already started.</summary>
    public static void Start()
    {
        lock (gate)
        {
            if (listener != null) return;
            HttpListener l = new HttpListener();
            l.Prefixes.Add(BaseUrl + "/");
            l.Start();
            listener = l;
            new Thread(() => Serve(l)) { IsBackground = true, Name = "LocalWebServer" }.Start();
        }
    }

    static void Serve(HttpListener l)
    {
        while (true)
        {
            HttpListenerContext context;
            try { context = l.GetContext(); }
            catch (Exception) { return; }
            try { Handle(context); }
            catch (Exception e) { Debug.Log("LocalWebServer: " + e.Message); }
            finally { context.Response.Close(); }
        }
    }

    static bool Is(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    static void Handle(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string path = request.Url.AbsolutePath;
        bool get = request.HttpMethod == "GET";

        if (get && Is(path, "/GdprServer/euip.aspx"))
            Answer(context, "text/plain", Encoding.UTF8.GetBytes(StubSettings.Get("STUB_EU_IP", "N")));
        else if (get && Is(path, "/MoreGame/list.json"))
            Answer(context, "application/json", File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Servers", "moregames.json")));
        else if (get && path.StartsWith("/MoreGame/img/", StringComparison.OrdinalIgnoreCase) && path.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
            Answer(context, "image/png", Png());
        else if (request.HttpMethod == "POST" && Is(path, "/Reward/check.aspx"))
            Answer(context, "text/plain", Encoding.UTF8.GetBytes(CheckReward(ReadForm(request)).ToString()));
        else
        {
            context.Response.StatusCode = 404;
            Answer(context, "text/plain", Encoding.UTF8.GetBytes("not found"));
        }
    }

    static void Answer(HttpListenerContext context, string contentType, byte[] body)
    {
        context.Response.ContentType = contentType;
        context.Response.ContentLength64 = body.Length;
        context.Response.OutputStream.Write(body, 0, body.Length);
    }

    static Dictionary<string, string> ReadForm(HttpListenerRequest request)
    {
        string body;
        using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
        Dictionary<string, string> form = new Dictionary<string, string>();
        foreach (string pair in body.Split('&'))
        {
            int eq = pair.IndexOf('=');
            if (eq > 0) form[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
        return form;
    }

    /// <summary>The points owed to user idx for game gameid; answered points are paid out.</summary>
    static int CheckReward(Dictionary<string, string> form)
    {
        if (!form.TryGetValue("idx", out string idx) || !form.TryGetValue("gameid", out string gameId)) return 0;
        string key = idx + ":" + gameId;
        int points = 0;
        foreach (string entry in StubSettings.Get("STUB_REWARDS", string.Empty).Split(';'))
        {
            int eq = entry.LastIndexOf('=');
            if (eq > 0 && entry.Substring(0, eq).Trim() == key && int.TryParse(entry.Substring(eq + 1).Trim(), out int p)) points = p;
        }
        lock (gate)
        {
            if (paidOut.Contains(key)) return 0;
            if (points > 0) paidOut.Add(key);
        }
        return points;
    }

    /// <summary>A valid 1x1 PNG: one opaque grey RGBA pixel.</summary>
    static byte[] Png()
    {
        lock (gate)
        {
            if (png != null) return png;
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true)) z.Write(new byte[] { 0, 128, 128, 128, 255 }, 0, 5);
            MemoryStream file = new MemoryStream();
            file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            Chunk(file, "IHDR", new byte[] { 0, 0, 0, 1, 0, 0, 0, 1, 8, 6, 0, 0, 0 });
            Chunk(file, "IDAT", pixels.ToArray());
            Chunk(file, "IEND", new byte[0]);
            return png = file.ToArray();
        }
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        byte[] typed = new byte[4 + data.Length];
        Encoding.ASCII.GetBytes(type, 0, 4, typed, 0);
        Buffer.BlockCopy(data, 0, typed, 4, data.Length);
        WriteBigEndian(s, (uint)data.Length);
        s.Write(typed, 0, typed.Length);
        WriteBigEndian(s, Crc32(typed));
    }

    static void WriteBigEndian(Stream s, uint v) => s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4);

    static uint Crc32(byte[] data)
    {
        uint c = 0xFFFFFFFF;
        foreach (byte b in data)
        {
            c ^= b;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
        }
        return ~c;
    }
}

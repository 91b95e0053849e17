// Stand-in for the master server (plain): HTTP server list kept in memory, entries keyed by (ip, port).
// POST /register, /update, /heartbeat, /unregister with the game's JSON bodies; GET /servers.
// ip is the host's address as seen here (where its relay is reached); port is the relay room.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

static class Program
{
    class Entry
    {
        public string ip;
        public int port;
        public string name = "";
        public int players;
        public int maxPlayers;
        public bool inGame;
        public DateTime seen;
    }

    static readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();
    static readonly Dictionary<string, Entry> pending = new Dictionary<string, Entry>();
    static readonly TimeSpan timeout = TimeSpan.FromSeconds(60);
    // Names go out as written (no \u escapes), for simple JSON readers.
    static readonly JsonSerializerOptions output = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    static void Main(string[] args)
    {
        string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8080/";
        if (!prefix.EndsWith("/")) prefix += "/";
        var listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        Console.WriteLine("Master server listening on " + prefix);
        while (true)
        {
            var ctx = listener.GetContext();
            int status = 200;
            string body = "{}";
            try
            {
                body = Handle(ctx.Request, ref status);
            }
            catch (Exception e)
            {
                status = 400;
                body = JsonSerializer.Serialize(new { error = e.Message });
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
    }

    static string Handle(HttpListenerRequest req, ref int status)
    {
        string path = req.Url.AbsolutePath.TrimEnd('/');
        DateTime now = DateTime.UtcNow;
        foreach (var held in new[] { entries, pending })
            foreach (var stale in held.Where(e => now - e.Value.seen > timeout).Select(e => e.Key).ToList())
                held.Remove(stale);

        if (req.HttpMethod == "GET" && path == "/servers")
        {
            var list = entries.Values.Select(e => new { ip = e.ip, port = e.port, name = e.name, players = e.players, maxPlayers = e.maxPlayers, inGame = e.inGame });
            return JsonSerializer.Serialize(new { servers = list }, output);
        }
        if (req.HttpMethod != "POST") { status = 404; return "{}"; }

        JsonElement json;
        using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
            json = JsonDocument.Parse(reader.ReadToEnd()).RootElement;
        IPAddress address = req.RemoteEndPoint.Address;
        string ip = (address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address).ToString();
        int port = json.GetProperty("port").GetInt32();
        string key = ip + ":" + port;
        Entry entry;
        entries.TryGetValue(key, out entry);

        switch (path)
        {
            case "/register":
                if (entry == null && pending.Remove(key, out entry)) entries[key] = entry;
                if (entry == null) entries[key] = entry = new Entry { ip = ip, port = port };
                entry.name = Text(json, "name", entry.name);
                entry.maxPlayers = Number(json, "maxPlayers", entry.maxPlayers);
                entry.inGame = Flag(json, "inGame", entry.inGame);
                break;
            case "/update":
                // An update may overtake its register: it is kept unlisted until the register arrives, or
                // expires as a listed entry does.
                if (entry == null) pending[key] = entry = new Entry { ip = ip, port = port };
                entry.players = Number(json, "players", entry.players);
                entry.inGame = Flag(json, "inGame", entry.inGame);
                break;
            case "/heartbeat":
                if (entry == null) { status = 404; return "{}"; }
                break;
            case "/unregister":
                entries.Remove(key);
                pending.Remove(key);
                return "{}";
            default:
                status = 404;
                return "{}";
        }
        entry.seen = now;
        return "{}";
    }

    static string Text(JsonElement json, string name, string fallback)
    {
        return json.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : fallback;
    }

    static int Number(JsonElement json, string name, int fallback)
    {
        return json.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : fallback;
    }

    static bool Flag(JsonElement json, string name, bool fallback)
    {
        return json.TryGetProperty(name, out var v) && (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) ? v.GetBoolean() : fallback;
    }
}

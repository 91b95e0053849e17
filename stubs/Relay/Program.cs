// Stand-in for the relay server (plain): pairs host and client connections by room.
// Lines: "HOST <room>" (host control), relay sends "CLIENT <id>" on it, the host answers with a new
// connection "ACCEPT <id>"; clients send "JOIN <room>" (unknown room: closed). Then raw bytes.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

static class Program
{
    static readonly ConcurrentDictionary<string, Socket> hosts = new ConcurrentDictionary<string, Socket>();
    static readonly ConcurrentDictionary<string, Socket> pending = new ConcurrentDictionary<string, Socket>();
    static int nextId;

    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 7777;
        var listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        listener.Bind(new IPEndPoint(IPAddress.Loopback, port));
        listener.Listen(64);
        Console.WriteLine("Relay listening on 127.0.0.1:" + port);
        while (true)
        {
            Socket s = listener.Accept();
            s.NoDelay = true;
            Run(() => Handle(s));
        }
    }

    static void Handle(Socket s)
    {
        string line = ReadLine(s) ?? "";
        int space = line.IndexOf(' ');
        string verb = space > 0 ? line.Substring(0, space) : line;
        string arg = space > 0 ? line.Substring(space + 1).Trim() : "";
        if (verb == "HOST" && arg != "")
        {
            if (hosts.TryGetValue(arg, out var old)) Close(old);
            hosts[arg] = s;
            Console.WriteLine("Room " + arg + " hosted");
            // Nothing more comes on the control connection; reading ends when the host leaves.
            while (ReadLine(s) != null) { }
            hosts.TryRemove(new System.Collections.Generic.KeyValuePair<string, Socket>(arg, s));
            Console.WriteLine("Room " + arg + " closed");
            Close(s);
        }
        else if (verb == "JOIN" && hosts.TryGetValue(arg, out var host))
        {
            string id = Interlocked.Increment(ref nextId).ToString();
            pending[id] = s;
            try
            {
                lock (host) host.Send(Encoding.ASCII.GetBytes("CLIENT " + id + "\n"));
            }
            catch { }
            // A client the host does not accept within 10 s is dropped.
            Task.Delay(10000).ContinueWith(_ => { if (pending.TryRemove(id, out var late)) Close(late); });
        }
        else if (verb == "ACCEPT" && pending.TryRemove(arg, out var client))
        {
            Console.WriteLine("Client " + arg + " paired");
            Run(() => Copy(client, s));
            Copy(s, client);
        }
        else
        {
            Close(s);
        }
    }

    static string ReadLine(Socket s)
    {
        var sb = new StringBuilder();
        var one = new byte[1];
        try
        {
            while (sb.Length < 256)
            {
                if (s.Receive(one) <= 0) return null;
                if (one[0] == '\n') return sb.ToString().TrimEnd('\r');
                sb.Append((char)one[0]);
            }
        }
        catch { }
        return null;
    }

    static void Copy(Socket from, Socket to)
    {
        var buffer = new byte[16384];
        try
        {
            int n;
            while ((n = from.Receive(buffer)) > 0) to.Send(buffer, n, SocketFlags.None);
        }
        catch { }
        Close(from);
        Close(to);
    }

    static void Close(Socket s)
    {
        try { s.Shutdown(SocketShutdown.Both); } catch { }
        try { s.Close(); } catch { }
    }

    static void Run(Action work)
    {
        new Thread(() => work()) { IsBackground = true }.Start();
    }
}

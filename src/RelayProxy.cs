/*
 * Every socket the proxy makes is registered in _open under the session number that was current
 * when its Start call began. StopAll raises that number and closes every registered socket, so a
 * thread that finishes connecting later finds its session stale and closes what it made. Each
 * relayed connection ends as a pair of sockets that two background threads copy in both
 * directions; when either direction stops, both sockets close. The game connects to
 * ClientLocalPort, which is only valid once StartClientProxy has returned.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Forwards game traffic through the relay on background threads. The host side opens a local
/// connection to its game server for every client the relay announces; the client side listens on
/// a loopback port and joins the relay room for every local connection.
/// Relay lines: "HOST room", "CLIENT id" (relay to host), "ACCEPT id", "JOIN room"; then raw bytes.
/// </summary>
public class RelayProxy
{
    private static RelayProxy _instance;
    /// <summary>
    /// Creates the shared instance on the first call; later calls return that same object.
    /// </summary>
    public static RelayProxy Ensure()
    {
        if (_instance == null) _instance = new RelayProxy();
        return _instance;
    }

    public int ClientLocalPort { get; private set; }

    private readonly List<Socket> _open = new List<Socket>();
    // StopAll bumps it, so connections made for an older session are closed instead of kept.
    private int _session;

    public void StartHostProxy(string host, int port, string room, int localServerPort)
    {
        // Captured before the thread starts, so everything this call spawns belongs to the session
        // that was current at the call.
        int session = _session;
        Run(() =>
        {
            Socket control = null;
            // Errors are logged only while the session is still current, because StopAll closing
            // the control socket makes the blocking read throw.
            try
            {
                control = Connect(host, port, "HOST " + room);
                if (!Track(control, session)) return;
                string line;
                // ReadLine gives null when the relay closes the control connection or sends a line
                // longer than 256 bytes; either ends the loop. Clients already piped keep their
                // own sockets.
                while ((line = ReadLine(control)) != null)
                {
                    if (!line.StartsWith("CLIENT ")) continue;
                    // "CLIENT " is 7 characters, so "CLIENT abc" yields the id "abc".
                    string id = line.Substring(7);
                    // Each client connects on its own thread, so a slow connect never stalls
                    // reading further announcements.
                    Run(() => AcceptClient(host, port, id, localServerPort, session));
                }
            }
            catch (Exception e) { if (session == _session) Debug.LogWarning("Relay host proxy: " + e.Message); }
            Close(control);
        });
    }

    private void AcceptClient(string host, int port, string id, int localServerPort, int session)
    {
        Socket relay = null, local = null;
        try
        {
            relay = Connect(host, port, "ACCEPT " + id);
            local = Connect("127.0.0.1", localServerPort, null);
            // If either socket fails to register, neither is piped, and both are closed below;
            // Close also removes a socket that did register.
            if (Track(relay, session) && Track(local, session))
            {
                Pipe(relay, local);
                return;
            }
        }
        catch (Exception e) { if (session == _session) Debug.LogWarning("Relay host proxy client: " + e.Message); }
        Close(relay);
        Close(local);
    }

    /// <summary>
    /// ClientLocalPort is listening when this returns.
    /// </summary>
    public void StartClientProxy(string host, int port, string room)
    {
        int session = _session;
        var listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        // Port 0 lets the operating system pick a free loopback port, which is read back into
        // ClientLocalPort before any connection arrives.
        listener.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        listener.Listen(16);
        ClientLocalPort = ((IPEndPoint)listener.LocalEndPoint).Port;
        // After a StopAll the listener is closed at once, but ClientLocalPort still holds its port
        // even though nothing listens there.
        if (!Track(listener, session)) return;
        Run(() =>
        {
            try
            {
                while (true)
                {
                    // Blocks until the game connects; closing the listener (from StopAll or Track)
                    // makes Accept throw, and the empty catch ends the loop.
                    Socket local = listener.Accept();
                    local.NoDelay = true;
                    if (!Track(local, session)) break;
                    Run(() => JoinRoom(local, host, port, room, session));
                }
            }
            catch { }
            Close(listener);
        });
    }

    private void JoinRoom(Socket local, string host, int port, string room, int session)
    {
        Socket relay = null;
        try
        {
            // Each local connection gets its own relay connection with its own JOIN line.
            relay = Connect(host, port, "JOIN " + room);
            if (Track(relay, session))
            {
                Pipe(local, relay);
                return;
            }
        }
        catch (Exception e) { if (session == _session) Debug.LogWarning("Relay client proxy: " + e.Message); }
        // Closing the local side lets the game see the disconnect.
        Close(relay);
        Close(local);
    }

    public void StopAll()
    {
        List<Socket> open;
        lock (_open)
        {
            // Raised inside the same lock that Track uses, so each socket is either already in the
            // list copied here or refused by Track; none escapes both.
            _session++;
            open = new List<Socket>(_open);
            _open.Clear();
        }
        // Sockets are closed after the lock is released; Close's own Remove finds nothing, since
        // the list was already cleared.
        foreach (var s in open) Close(s);
    }

    /// <summary>
    /// Returns true only if the socket was registered for the current session; otherwise the socket
    /// is closed here.
    /// </summary>
    private bool Track(Socket s, int session)
    {
        lock (_open)
        {
            if (session == _session)
            {
                _open.Add(s);
                return true;
            }
        }
        Close(s);
        return false;
    }

    private void Close(Socket s)
    {
        // May be called more than once for the same socket, as both Copy threads do. Removing an
        // absent socket does nothing, and errors from Shutdown or Close are swallowed.
        if (s == null) return;
        lock (_open) _open.Remove(s);
        try { s.Shutdown(SocketShutdown.Both); } catch { }
        try { s.Close(); } catch { }
    }

    private static Socket Connect(string host, int port, string line)
    {
        // Without an address family this constructor makes a dual-mode IPv6 socket where the
        // operating system supports it, so a host name resolving to IPv4 or IPv6 can connect.
        var s = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
        try
        {
            s.Connect(host, port);
            // A null line is used for the local game server, which receives only the raw game
            // bytes.
            if (line != null) s.Send(Encoding.ASCII.GetBytes(line + "\n"));
            return s;
        }
        catch
        {
            s.Close();
            throw;
        }
    }

    private static string ReadLine(Socket s)
    {
        var sb = new StringBuilder();
        // Reads one byte at a time so nothing after the newline is consumed; those bytes belong to
        // the next line or to the piped stream.
        var one = new byte[1];
        while (sb.Length < 256)
        {
            if (s.Receive(one) <= 0) return null;
            if (one[0] == '\n') return sb.ToString().TrimEnd('\r');
            // Each byte becomes one char, which matches the ASCII lines the relay protocol uses.
            sb.Append((char)one[0]);
        }
        return null;
    }

    private void Pipe(Socket a, Socket b)
    {
        Run(() => Copy(a, b));
        Run(() => Copy(b, a));
    }

    private void Copy(Socket from, Socket to)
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

    private static void Run(Action work)
    {
        // Background threads do not keep the process alive when it exits.
        new Thread(() => work()) { IsBackground = true }.Start();
    }
}

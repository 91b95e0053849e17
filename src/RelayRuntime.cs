using System.Net;
using System.Net.Sockets;

/// <summary>
/// Relay settings shared by the menu and the network manager: relay address, room id and the
/// loopback port of the host's game server.
/// </summary>
public static class RelayRuntime
{
    public static string RelayHost = "127.0.0.1";
    public static int RelayPort = 7777;
    public static string RoomId = "";

    private static int _localServerPort;
    /// <summary>
    /// Chosen once from the free loopback ports; the host proxy forwards relay clients to it.
    /// </summary>
    public static int LocalServerPort
    {
        get
        {
            if (_localServerPort == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                _localServerPort = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            return _localServerPort;
        }
    }

    /// <summary>
    /// A number in 1..65535 is kept; any other text gives a stable number in that range, since the
    /// room comes back through the master server list as a port.
    /// </summary>
    public static string EnsureNumericRoom(string input)
    {
        string text = (input ?? "").Trim();
        int room;
        if (int.TryParse(text, out room) && room >= 1 && room <= 65535) return room.ToString();
        uint hash = 2166136261;
        foreach (char c in text) hash = (hash ^ c) * 16777619;
        return (hash % 65535 + 1).ToString();
    }

    public static int RoomIdAsInt()
    {
        int room;
        return int.TryParse(RoomId, out room) ? room : 0;
    }

    /// <summary>
    /// Reads "host[:port]"; a missing or unreadable part keeps the current value.
    /// </summary>
    public static void ConfigureFromInput(string input)
    {
        string text = (input ?? "").Trim();
        int colon = text.LastIndexOf(':');
        int port;
        if (colon >= 0 && text.IndexOf(':') == colon)
        {
            if (int.TryParse(text.Substring(colon + 1), out port) && port > 0 && port <= 65535) RelayPort = port;
            text = text.Substring(0, colon);
        }
        if (text != "") RelayHost = text;
    }
}

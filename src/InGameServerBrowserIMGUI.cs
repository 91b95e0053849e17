/*
 * Shows an IMGUI window, opened with F5 while a menu exists, that fetches the server list from the
 * master server. It pings each server's relay and joins the chosen server through the menu. Ensure
 * creates one persistent instance. Update toggles the window and starts Refresh, a coroutine that
 * replaces the list and fills the ping table from callbacks. OnGUI draws from that shared state
 * every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// F5 toggles a small server browser window on the menu: the master server list, the TCP ping to
/// each server's relay and a join button.
/// </summary>
public class InGameServerBrowserIMGUI : MonoBehaviour
{
    private static InGameServerBrowserIMGUI _instance;

    bool show;
    MenuCanvasScript menu;
    string status = "";
    List<MasterServerClient.ServerInfo> servers = new List<MasterServerClient.ServerInfo>();
    Dictionary<MasterServerClient.ServerInfo, int> pings = new Dictionary<MasterServerClient.ServerInfo, int>();
    Rect windowRect = new Rect(20f, 20f, 460f, 360f);

    public static void Ensure()
    {
        // Later calls reuse the first instance, so the window exists at most once.
        if (_instance != null) return;
        var go = new GameObject("__InGameServerBrowser");
        // The object survives scene loads, so F5 keeps working after returning to the menu.
        DontDestroyOnLoad(go);
        _instance = go.AddComponent<InGameServerBrowserIMGUI>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F5))
        {
            menu = FindObjectOfType<MenuCanvasScript>();
            // Pressing F5 closes an open window. It opens a closed one only when a menu is
            // present.
            show = !show && menu != null;
            if (show) StartCoroutine(Refresh());
        }
    }

    IEnumerator Refresh()
    {
        status = "Refreshing server list...";
        using var www = UnityWebRequest.Get(MasterServerClient.BaseUrl + "/servers");
        yield return www.SendWebRequest();
        // On failure the previous server list stays on screen under the error text.
        if (www.isNetworkError || www.isHttpError)
        {
            status = "Master server error.";
            yield break;
        }
        servers = MasterServerClient.ParseServerList(www.downloadHandler.text);
        // Old pings are cleared so that entries for the replaced list never show stale numbers.
        pings.Clear();
        foreach (var server in servers)
        {
            // The relay is reached at the listed address on the relay port.
            TcpPing.MeasureAsync(server.ip, RelayRuntime.RelayPort, 2000, ms => pings[server] = ms);
        }
        status = servers.Count == 0 ? "No servers found." : "";
    }

    void OnGUI()
    {
        // The menu object is gone (null) once another scene is loaded.
        if (!show || menu == null) return;
        windowRect = GUI.Window(0, windowRect, DrawWindow, "Server Browser (F5)");
    }

    void DrawWindow(int id)
    {
        GUILayout.Label(status);
        if (GUILayout.Button("Refresh")) StartCoroutine(Refresh());
        foreach (var server in servers)
        {
            int ms;
            // No entry yet shows "...", a negative result shows "no reply", and any other value
            // shows the milliseconds.
            string ping = !pings.TryGetValue(server, out ms) ? "..." : ms < 0 ? "no reply" : ms + " ms";
            GUILayout.Label($"{server.name}  {server.ip}:{server.port}  players: {server.players}/{server.maxPlayers}  {(server.inGame ? "in game" : "in lobby")}  ping: {ping}");
            if (GUILayout.Button("Join"))
            {
                show = false;
                // Joining uses the listed port, while the ping above went to the relay port.
                menu.ConnectToServerWithAddress(server.ip, (ushort)server.port);
            }
        }
    }
}

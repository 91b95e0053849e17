/*
 * Talks to a master server over HTTP. The four coroutines POST small JSON bodies, built with
 * JsonUtility, to /register, /update, /heartbeat and /unregister under one shared base URL.
 * ParseServerList turns a response body into ServerInfo records. A coroutine does nothing until a
 * MonoBehaviour starts it with StartCoroutine. Failures are only logged, so callers never learn
 * whether a call succeeded. The base URL is static state read when each request is built, so
 * ConfigureBaseUrl only affects requests built after it runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public static class MasterServerClient
{
    private static string _baseUrl = "http://master.example:1285";
    public static string BaseUrl => _baseUrl;

    /// <summary>
    /// A null or empty url is ignored, and the previous base URL stays in place.
    /// </summary>
    public static void ConfigureBaseUrl(string url)
    {
        if (!string.IsNullOrEmpty(url)) _baseUrl = url;
    }

    /// <summary>
    /// JsonUtility maps public fields by name, so these field names must match the JSON keys
    /// exactly. A key that doesn't match leaves its field at the default value.
    /// </summary>
    [Serializable]
    public class ServerInfo
    {
        public string ip;
        public int port;
        public string name;
        public int players;
        public int maxPlayers;
        public bool inGame;
    }

    /// <summary>
    /// JsonUtility needs an object at the root, so the list is read from the servers key of this
    /// wrapper.
    /// </summary>
    [Serializable]
    public class ServerListWrapper
    {
        public ServerInfo[] servers;
    }

    /// <summary>
    /// Tries four JSON shapes in turn and returns at the first one that yields servers. The shapes
    /// are: an object with a servers array, a bare top-level array, an object whose servers holds
    /// one object, and a bare server object. Each failed attempt is logged before the next one is
    /// tried. Null, empty or unmatched input gives an empty list, never null.
    /// </summary>
    public static List<ServerInfo> ParseServerList(string json)
    {
        if (string.IsNullOrEmpty(json))
            return new List<ServerInfo>();

        // Unity JsonUtility fails on top-level JSON arrays, so a wrapped form is tried next.
        try
        {
            var wrapped = UnityEngine.JsonUtility.FromJson<ServerListWrapper>(json);
            if (wrapped != null && wrapped.servers != null)
                return new List<ServerInfo>(wrapped.servers);
        }
        catch (Exception e)
        {
            Debug.LogWarning($"MasterServerClient Parse wrapped failed: {e.Message}");
        }

        try
        {
            // A bare array such as [{...},{...}] is wrapped into {"servers":[{...},{...}]}, which
            // JsonUtility can read.
            ServerListWrapper coerced = UnityEngine.JsonUtility.FromJson<ServerListWrapper>("{\"servers\":" + json + "}");
            if (coerced != null && coerced.servers != null)
                return new List<ServerInfo>(coerced.servers);
        }
        catch (Exception e)
        {
            Debug.LogWarning($"MasterServerClient Parse array failed: {e.Message}");
        }

        // Fallback: single object with "servers"
        try
        {
            // Handles {"servers":{...}}, where the key holds one object rather than an array, and
            // returns it as a one-item list.
            var single = UnityEngine.JsonUtility.FromJson<ServerSingleWrapper>(json);
            if (single != null && single.servers != null)
            {
                var servers = new List<ServerInfo>();
                servers.Add(single.servers);
                return servers;
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning($"MasterServerClient Parse single wrapper failed: {e.Message}");
        }

        try
        {
            string trimmed = json != null ? json.Trim() : string.Empty;
            // Only a root object that contains an "ip" key is wrapped as a one-item array. Any
            // other object falls through to the empty result.
            if (trimmed.StartsWith("{") && trimmed.Contains("\"ip\""))
            {
                string wrapped = "{\"servers\":[" + trimmed + "]}";
                ServerListWrapper one = UnityEngine.JsonUtility.FromJson<ServerListWrapper>(wrapped);
                if (one != null && one.servers != null)
                    return new List<ServerInfo>(one.servers);
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning($"MasterServerClient Parse single root failed: {e.Message}");
        }

        // The log records only the body length, not the body itself.
        Debug.LogWarning("MasterServerClient Parse returned 0 servers; json length=" + (json != null ? json.Length : 0));
        return new List<ServerInfo>();
    }

    /// <summary>
    /// These request classes define the JSON the master server receives, because JsonUtility writes
    /// their public fields under these exact names.
    /// </summary>
    [Serializable]
    class PortReq { public int port; }

    [Serializable]
    class RegisterReq
    {
        public string name;
        public int port;
        public int maxPlayers;
        public bool inGame;
    }

    [Serializable]
    class UpdateReq
    {
        public int port;
        public int players;
        public bool inGame;
    }

    [Serializable]
    class ServerSingleWrapper
    {
        public ServerInfo servers;
    }

    /// <summary>
    /// An empty or null name is replaced by the product name followed by " Server".
    /// </summary>
    public static System.Collections.IEnumerator Register(string name, int port, int maxPlayers, bool inGame)
    {
        var req = new RegisterReq
        {
            name = string.IsNullOrEmpty(name) ? Application.productName + " Server" : name,
            port = port,
            maxPlayers = maxPlayers,
            inGame = inGame
        };
        string json = UnityEngine.JsonUtility.ToJson(req);
        // The using declaration disposes the request once the coroutine runs to its end.
        using var web = new UnityWebRequest(BaseUrl + "/register", "POST");
        web.downloadHandler = new DownloadHandlerBuffer();
        web.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json));
        web.SetRequestHeader("Content-Type", "application/json");
        // Suspends the coroutine until the request completes; the error flags are only meaningful
        // after that. Errors are logged, never thrown or returned.
        yield return web.SendWebRequest();
        if (web.isNetworkError || web.isHttpError)
            Debug.LogWarning("Master register error: " + web.error);
    }

    /// <summary>
    /// Reports the player count and in-game flag for the server identified by port.
    /// </summary>
    public static System.Collections.IEnumerator Update(int port, int players, bool inGame)
    {
        var req = new UpdateReq { port = port, players = players, inGame = inGame };
        string json = UnityEngine.JsonUtility.ToJson(req);
        using var web = new UnityWebRequest(BaseUrl + "/update", "POST");
        web.downloadHandler = new DownloadHandlerBuffer();
        web.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json));
        web.SetRequestHeader("Content-Type", "application/json");
        yield return web.SendWebRequest();
        if (web.isNetworkError || web.isHttpError)
            Debug.LogWarning("Master update error: " + web.error);
    }

    /// <summary>
    /// The body carries only the port; port 7777, for example, gives {"port":7777}.
    /// </summary>
    public static System.Collections.IEnumerator Heartbeat(int port)
    {
        string json = UnityEngine.JsonUtility.ToJson(new PortReq { port = port });
        using var web = new UnityWebRequest(BaseUrl + "/heartbeat", "POST");
        web.downloadHandler = new DownloadHandlerBuffer();
        web.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json));
        web.SetRequestHeader("Content-Type", "application/json");
        yield return web.SendWebRequest();
        if (web.isNetworkError || web.isHttpError)
            Debug.LogWarning("Master heartbeat error: " + web.error);
    }

    /// <summary>
    /// Sends the same port-only body as Heartbeat, but to /unregister.
    /// </summary>
    public static System.Collections.IEnumerator Unregister(int port)
    {
        string json = UnityEngine.JsonUtility.ToJson(new PortReq { port = port });
        using var web = new UnityWebRequest(BaseUrl + "/unregister", "POST");
        web.downloadHandler = new DownloadHandlerBuffer();
        web.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json));
        web.SetRequestHeader("Content-Type", "application/json");
        yield return web.SendWebRequest();
        if (web.isNetworkError || web.isHttpError)
            Debug.LogWarning("Master unregister error: " + web.error);
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Wires a server list row's Join button to connect to the given server address.
/// </summary>
public class ServerListButtonHandler : MonoBehaviour
{
    string ip;
    int port;

    /// <summary>
    /// Removing before adding keeps one listener when a pooled row is initialised again.
    /// </summary>
    public void Init(string ip, int port)
    {
        this.ip = ip;
        this.port = port;
        var btn = GetComponent<Button>();
        if (btn != null)
        {
            btn.onClick.RemoveListener(OnClick);
            btn.onClick.AddListener(OnClick);
        }
    }

    void OnClick()
    {
        try
        {
            // Looks the menu up at click time, so a row created before the menu loaded still
            // works.
            var canvas = FindObjectOfType<MenuCanvasScript>();
            if (canvas != null)
                canvas.ConnectToServerWithAddress(ip, (ushort)port);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Server list join failed: " + e.Message);
        }
    }
}

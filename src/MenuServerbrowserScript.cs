/*
 * Fills a scroll list with one button per game server reported by the master server.
 * RefreshServerList removes the old buttons, shows a status line and starts the coroutine. The
 * coroutine fetches the list, builds and labels a button for each entry, and links each button to
 * its address. The refreshing flag is set before the request and cleared on both exit paths, so a
 * second refresh cannot start while one is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class MenuServerbrowserScript : MonoBehaviour
{
    [SerializeField] GameObject serverList_tempButton;
    [SerializeField] Transform serverList_contentBox;
    [SerializeField] Text serverList_text;
    List<GameObject> serverList_buttonObjs = new List<GameObject>();

    bool refreshing = false;
    public void RefreshServerList()
    {
        if (refreshing) return; // спам з кнопки

        // чиста стара розмітка
        foreach (var b in serverList_buttonObjs) Destroy(b);
        serverList_buttonObjs.Clear();

        serverList_text.text = "Refreshing server list...";
        refreshing = true;
        StartCoroutine(refreshServerListCoroutine());
    }

    public IEnumerator refreshServerListCoroutine()
    {
        using var www = UnityWebRequest.Get(MasterServerClient.BaseUrl + "/servers");
        var operation = www.SendWebRequest();
        while (!operation.isDone) yield return null;

        // The old buttons were already destroyed before the request, so on a network or HTTP
        // failure the list stays empty under the error message.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log("Master server error: " + www.error);
            serverList_text.text = "Master server error.";
            refreshing = false;
            yield break;
        }

        string payload = www.downloadHandler.text;
        Debug.Log("Master /servers payload: " + payload);
        var list = MasterServerClient.ParseServerList(payload);
        Debug.Log("Master /servers parsed count: " + list.Count);
        foreach (var sv in list)
        {
            Debug.Log($"Adding server to list: {sv.name} ({sv.ip}:{sv.port}) players={sv.players}/{sv.maxPlayers} inGame={sv.inGame}");
            var buttonObj = Instantiate(serverList_tempButton, serverList_contentBox);
            serverList_buttonObjs.Add(buttonObj);

            string stateStr = sv.inGame ? "<color=red>in game</color>" : "<color=lime>in lobby</color>";
            var label = buttonObj.GetComponentInChildren<Text>();
            if (label != null)
                label.text = $"{sv.name}{Environment.NewLine}{sv.ip}:{sv.port} || players: {sv.players}/{(sv.maxPlayers > 0 ? sv.maxPlayers : 18)}{Environment.NewLine}Game state: {stateStr}";

            var handler = buttonObj.GetComponent<ServerListButtonHandler>();
            // Adds the handler when the prefab lacks one, so every button gets Init with its own
            // ip and port.
            if (handler == null) handler = buttonObj.AddComponent<ServerListButtonHandler>();
            handler.Init(sv.ip, sv.port);
        }

        serverList_text.text = (list.Count == 0) ? "No servers found." : "";
        refreshing = false;
    }
}

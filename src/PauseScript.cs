/*
 * Toggles the pause menu on Cancel once the game has started, and each frame frees the cursor
 * while paused or while the local player's lockStates is above zero, otherwise locking and hiding
 * it. The remaining public methods serve as menu actions: disconnecting, writing the host's IPv4
 * addresses into a text element, showing or hiding that element, and killing the local player
 * before unpausing. The pause flag is static and starts true, so the cursor stays free until
 * Continue is first called.
 */
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System;
using Mirror;


public class PauseScript : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every instance and keeps its value across scene objects.
    /// </summary>
    [HideInInspector] public static bool _isPaused = true;
    bool publicIPsShown = false;

    [SerializeField] GameObject pauseMenu;
    [SerializeField] GameObject publicIPtext;
    // Start is called before the first frame update
    void Start()
    {
        publicIPtext.SetActive(publicIPsShown);
        pauseMenu.SetActive(false);

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonDown("Cancel") && NetworkedGameManagerScript._instance.GameHasStarted)
        {
            Continue();
        }

        // With no local player the ?. yields null, and null > 0 is false, so only the pause flag
        // decides.
        if (_isPaused || NetworkedGameManagerScript._instance.localGamePlayer?.lockStates > 0)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
        else
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }

    public void DisconnectFromServer()
    {
        LobbyNetworkManagerScript._instance.DisconnectFromGame();
    }

    List<string> LocalIPAddresses()
    {
        List<string> ipToNetwork = new List<string>();
        IPAddress[] hostAddresses = Dns.GetHostAddresses(Dns.GetHostName());
        foreach (IPAddress ipAddress in hostAddresses)
        {
            // Only IPv4 addresses are kept; IPv6 entries are skipped.
            if (ipAddress.AddressFamily == AddressFamily.InterNetwork)
            {
                // Each entry ends with its own newline, so appending them in
                // SendInfoAboutAddresses gives one address per line.
                ipToNetwork.Add(ipAddress.ToString() + System.Environment.NewLine);

            }
        }

        return ipToNetwork;
    }

    public void SendInfoAboutAddresses()
    {
        string message = $"Your host IPs for clients: {System.Environment.NewLine}";

        foreach (string address in LocalIPAddresses())
        {
            // Wraps each address in rich-text color tags so the Text element shows it in cyan.
            message +=$"{"<color=cyan>"} {address} {"</color>"}" ;
        }

        publicIPtext.GetComponent<UnityEngine.UI.Text>().text = message;
    }

    public void TogglePublicIPs()
    {
        publicIPsShown = !publicIPsShown;
        publicIPtext.SetActive(publicIPsShown);
    }

    public void Suicide()
    {
        if (NetworkedGameManagerScript._instance.localGamePlayer != null)
        {
            // Human players die by dropping MentalHealth to zero; any other player goes through
            // PlayerScript.DevVoidKillPlayer.
            if (NetworkedGameManagerScript._instance.localGamePlayer.GetComponent<PlayerHumanScript>())
                NetworkedGameManagerScript._instance.localGamePlayer.GetComponent<PlayerHumanScript>().MentalHealth = 0;
            else
                NetworkedGameManagerScript._instance.localGamePlayer.GetComponent<PlayerScript>().DevVoidKillPlayer();
        }
        // Runs even when there is no local player, flipping the pause state just as the Cancel key
        // does.
        Continue();
    }

    public void Continue()
    {
        // Toggles rather than sets, so one method both opens and closes the menu.
        _isPaused = !_isPaused;
        pauseMenu.SetActive(_isPaused);
    }
}

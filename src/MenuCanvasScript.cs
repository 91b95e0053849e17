/*
 * Drives the main menu by switching layout panels and keeping the nickname, address, room and
 * error in static fields that outlive a reload of the menu scene. Hosting and joining follow one
 * path: normalise the room id from the port field, configure RelayRuntime from the address field,
 * start a local relay proxy, point the Telepathy transport at that proxy's local port, then start
 * Mirror. Start picks the opening layout from saved preferences and error state. Update runs the
 * music fade and the auto-reconnect countdown, which calls ConnectToServer.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;
using UnityEngine.SceneManagement;

public class MenuCanvasScript : MonoBehaviour
{
    [SerializeField]
    bool StartServerAtLaunch;
    /// <summary>
    /// Static, so StartServerAtLaunch hosts only once per application run even when the menu scene
    /// loads again.
    /// </summary>
    public static bool serverLaunched;
    [SerializeField]
    GameObject currrentState;
    [SerializeField]
	GameObject[] layouts;
    [SerializeField]
    Animator BlackFadePanel;
    [SerializeField]
    GameObject LoadingScreenObj;

    public Text timerText;
    float timer;
    bool timerStarted;

    [SerializeField]
	InputField playerNicknameInput;
    public static string PlayerName;

    //Start Server Panel
    public InputField ipConnectionAdress;
    /// <summary>
    /// Written back into the address field on Start, so returning to the menu shows the last relay
    /// address.
    /// </summary>
    public static string networkAddress;
    /// <summary>
    /// Doubles as the relay room id and is written back into the port field on Start.
    /// </summary>
    public static string networkPort = "28642";
    /// <summary>
    /// When non-empty at Start, the error layout (index 13) opens showing it; CloseErrorBox clears
    /// it.
    /// </summary>
    public static string ErrorMessage = "";

    public Text alertText;
    [SerializeField] GameObject raycastPlane;
    // Server Database Panel
    [SerializeField] InputField portField;
    [SerializeField] Text ipAddressText;
    [SerializeField] Button connectButton;

    //ChatBox
    [SerializeField] InputField chatBoxInput;

    /// <summary>
    /// Counts down in Update while reconnect is true; the panel shows its whole-second value.
    /// </summary>
    float reconnectTimer = 10;
    public static bool reconnect;
    [SerializeField] Text reconnectText;
    [SerializeField] GameObject reconnectPanel;


    bool musicIsFading;
    public AudioSource music;
    [SerializeField] AudioSource startSource;
    [SerializeField] AudioClip startSfx;
    public AudioClip defaultMusic;
    [SerializeField] Text errorBoxText;






    /// <summary>
    /// Hides every layout so only the given panel stays visible, then enables the F5 hint only when
    /// the address or port field sits under that panel; if the check throws, the hint stays off.
    /// </summary>
    public void ChangeLayout(GameObject state)
    {
        foreach(GameObject layout in layouts)
        {
            layout.SetActive(false);
        }
        currrentState = state;
        state.SetActive(true);
        try
        {
            bool ipIn = ipConnectionAdress != null && ipConnectionAdress.transform.IsChildOf(state.transform);
            bool portIn = portField != null && portField.transform.IsChildOf(state.transform);
            _showServerBrowserHint = ipIn || portIn;
        }
        catch { _showServerBrowserHint = false; }
        
    }

    /// <summary>
    /// Mutes all audio through AudioListener.volume; Start restores the volume from
    /// SettingsManagerScript.maxVolume.
    /// </summary>
    public void ShowLoadingScreen()
    {
        LoadingScreenObj.SetActive(true);
        AudioListener.volume = 0;
    }


    public void UiButtonInteracted(AudioClip clip)
    {
        startSource.PlayOneShot(clip, 0.5f);
    }

    /// <summary>
    /// Empty input is ignored; after sending, the field is cleared and refocused so the next line
    /// can be typed at once.
    /// </summary>
    public void SendMessage()
    { 
        if(chatBoxInput.text != "")
        {
            NetworkedGameManagerScript._instance.localLobbyPlayer.SendChatMessage(chatBoxInput.text);
            chatBoxInput.text = "";
            chatBoxInput.ActivateInputField();
        }
    }


    private void Update()
    {
        //Fade audio out while fading
        if (musicIsFading)
        {
            // At 0.65 per second the volume falls from 1 to silence in about 1.5 seconds, the same
            // wait as LMCortine.
            AudioListener.volume -= Time.deltaTime * 0.65f;
        }

        //Reset the first launch flag
        if (Input.GetKey(KeyCode.L) && Input.GetKey(KeyCode.K) && Input.GetKeyDown(KeyCode.F9))
        {
            // Holding L and K while pressing F9 clears the key, so the next Start opens the
            // first-launch layout again.
            PlayerPrefs.DeleteKey("PhenomenonFirstTimeLaunch");
            PlayerPrefs.Save();
        }

        //Autoreconnect if the boolean is true
        if (reconnect)
        {

            // Entry 38 of the menu localization text is prefixed; the cast truncates, so 9.7
            // seconds shows as 9.
            reconnectText.text = UITextLocScript.GetLocalizationText("menu", false)[38] + (int)reconnectTimer;


            if(reconnectTimer > 0)
            {
                reconnectTimer -= Time.deltaTime;
            }
            else
            {
                // The flag is cleared before connecting, so one countdown triggers a single
                // connection attempt.
                reconnect = false;
                reconnectPanel.SetActive(false);
                ConnectToServer();
            }
        }
    }

    public void StopAutoReconnect()
    {
        reconnect = false;
        reconnectPanel.SetActive(false);
    }
    

    void Start()
    {
        // Ensure IMGUI server browser exists even when launched via Standalone.unity
        try { InGameServerBrowserIMGUI.Ensure(); } catch { }
        if (StartServerAtLaunch)
        {
            if(!serverLaunched)
            {
                serverLaunched = true;
                StartHost();
            }
        }
        AudioListener.volume = SettingsManagerScript.maxVolume;


        PlayerName = PlayerPrefs.GetString("PlayerNickname");
        // If the network is still running on return, a single-player host is stopped. Otherwise
        // the layout is chosen in priority order: first launch (9), missing nickname (0), pending
        // error (13), else main (1).
        if (LobbyNetworkManagerScript._instance.isNetworkActive)
        {
            if(SettingsManagerScript.Singleplayer)
            {
                LobbyNetworkManagerScript._instance.StopHost();
            }
        }
        else
        {
            if (!PlayerPrefs.HasKey("PhenomenonFirstTimeLaunch"))
            {
                ChangeLayout(layouts[9]);
                // Saved at once, so the first-launch layout appears only once.
                PlayerPrefs.SetInt("PhenomenonFirstTimeLaunch", 1);
                PlayerPrefs.Save();
            }
            else if (string.IsNullOrEmpty(PlayerName))
            {
                ChangeLayout(layouts[0]);
            }
            else if (ErrorMessage != "")
            {
                errorBoxText.text = ErrorMessage;
                ChangeLayout(layouts[13]);

            }
            else
            {
                ChangeLayout(layouts[1]);
            }
        }

        //Send connection info back to the fields if we are returned
        playerNicknameInput.text = PlayerName;
        ipConnectionAdress.text = networkAddress;
        portField.text = networkPort;


        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;



        
        // Update runs the countdown whenever reconnect is true; this only makes its panel visible.
        if(reconnect)
        {
            reconnectPanel.SetActive(true);
        }
    }

    public void CloseErrorBox()
    {
        ErrorMessage = "";
        ChangeLayout(layouts[1]);
    }


    


    public void StartHost()
    {
        ShowLoadingScreen();
        SettingsManagerScript.Singleplayer = false;

        // Parse port -> roomId, ensure numeric string for reliability
        var roomName = RelayRuntime.EnsureNumericRoom(portField.text);
        // The normalised id goes back into the field and networkPort, so the menu shows and later
        // reuses the same room.
        portField.text = roomName; networkPort = roomName;
        RelayRuntime.RoomId = roomName;

        // Configure relay target from the input (supports hostname[:port])
        RelayRuntime.ConfigureFromInput(ipConnectionAdress.text);

        // Start per-room host proxy early so Unity HostIP resolves 127.0.0.1
        RelayProxy.Ensure().StartHostProxy(RelayRuntime.RelayHost, RelayRuntime.RelayPort, RelayRuntime.RoomId, RelayRuntime.LocalServerPort);
        // Point Telepathy to the host's local proxy port BEFORE starting
        LobbyNetworkManagerScript._instance.GetComponent<Mirror.TelepathyTransport>().port = (ushort)RelayRuntime.LocalServerPort;
        LobbyNetworkManagerScript._instance.StartHost();
    }

    public void ResetLanguage()
    {
        PlayerPrefs.SetInt("LanguageSelected", 0);
        PlayerPrefs.Save();

        SceneManager.LoadScene(0);
    }

    public void GoFromNicknameToMain()
    {
        if(playerNicknameInput.text != "")
        {
            PlayerName = playerNicknameInput.text;
            PlayerPrefs.SetString("PlayerNickname", playerNicknameInput.text);
            PlayerPrefs.Save();
            ChangeLayout(layouts[1]);
        }
        else
        {
            // The nickname is stored and the menu advances only when the field is non-empty.
            alertText.text = "You can't play without a nickname.";
        }
    }

    public void QuitApplication()
    {
        Application.Quit();
    }

    public void ConnectToServer()
    {
       
        if (ipConnectionAdress.text != "")
        {
            SettingsManagerScript.Singleplayer = false;
            var roomName = RelayRuntime.EnsureNumericRoom(portField.text);
            portField.text = roomName; networkPort = roomName;
            RelayRuntime.RoomId = roomName;
            RelayRuntime.ConfigureFromInput(ipConnectionAdress.text);
            // Start client proxy first, then point Telepathy to the local proxy port
            RelayProxy.Ensure().StartClientProxy(RelayRuntime.RelayHost, RelayRuntime.RelayPort, RelayRuntime.RoomId);
            LobbyNetworkManagerScript._instance.GetComponent<Mirror.TelepathyTransport>().port = (ushort)RelayProxy.Ensure().ClientLocalPort;
            // Keeps the relay address the player typed, for the auto-reconnect.
            MenuCanvasScript.networkAddress = ipConnectionAdress.text;
            LobbyNetworkManagerScript._instance.networkAddress = "127.0.0.1";
            LobbyNetworkManagerScript._instance.StartClient();
            ChangeLayout(layouts[3]);
        }
        else
        {
            alertText.text = "Can't connect to the relay without address.";
        }
    }

    // Invoked by name one second after the client connected (LobbyNetworkManagerScript.OnClientConnect).
    void LMCortineStart()
    {
        StartCoroutine(LMCortine());
    }

    System.Collections.IEnumerator LMCortine()
    {
        // Music fades out behind the black panel while the start sound plays, then the loading screen shows.
        musicIsFading = true;
        BlackFadePanel.gameObject.SetActive(true);
        startSource.PlayOneShot(startSfx);
        // After 1.5 seconds of fading, volume has dropped from 1 to about 0.025, and
        // ShowLoadingScreen then sets it to 0.
        yield return new WaitForSeconds(1.5f);
        musicIsFading = false;
        ShowLoadingScreen();
    }

    public void SuccesfulConnectionToServer()
    {
   
    }
    /// <summary>
    /// Returns to the main layout (index 1); DisconnectFromServer only forwards here.
    /// </summary>
    public void DisconnectionOccured()
    {
        ChangeLayout(layouts[1]);
    }

    public void DisconnectFromServer()
    {
        DisconnectionOccured();
    }

    public void StartTimer()
    {
        timerStarted = true;
    }

    /// <summary>
    /// Takes the address and port as arguments instead of reading the input fields, which stay
    /// unchanged; port 28642 becomes room id "28642".
    /// </summary>
    public void ConnectToServerWithAddress(string ip, ushort port)
    {
        if (!string.IsNullOrEmpty(ip))
        {
            SettingsManagerScript.Singleplayer = false;
            RelayRuntime.RoomId = networkPort = RelayRuntime.EnsureNumericRoom(port.ToString());
            RelayRuntime.ConfigureFromInput(ip);
            RelayProxy.Ensure().StartClientProxy(RelayRuntime.RelayHost, RelayRuntime.RelayPort, RelayRuntime.RoomId);
            LobbyNetworkManagerScript._instance.GetComponent<Mirror.TelepathyTransport>().port = (ushort)RelayProxy.Ensure().ClientLocalPort;
            // Keep the relay address for the auto-reconnect; point the client to the local relay client proxy
            networkAddress = ip;
            LobbyNetworkManagerScript._instance.networkAddress = "127.0.0.1";
            LobbyNetworkManagerScript._instance.StartClient();
            ChangeLayout(layouts[3]);
        }
        else
        {
            alertText.text = "Can't connect to the server without IP address.";
        }
    }

    // --- Tiny IMGUI hint: Press F5 to open Server Browser ---
    private bool _showServerBrowserHint = false;

    /// <summary>
    /// The label box is 350 by 30 pixels, 10 pixels from the right and bottom edges, at 90%
    /// opacity; the previous GUI color is restored afterwards.
    /// </summary>
    void OnGUI()
    {
        if (!_showServerBrowserHint) return;
        var prevStyle = GUI.skin.label;
        var prevColor = GUI.color;
        GUI.color = new Color(1f, 1f, 1f, 0.9f);
        GUI.Label(new Rect(Screen.width - 360f, Screen.height - 40f, 350f, 30f), "Press F5 to open Server Browser", prevStyle);
        GUI.color = prevColor;
    }
}

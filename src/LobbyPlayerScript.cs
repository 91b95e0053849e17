/*
 * A per-connection lobby object that holds the player's synced identity (random ranked name,
 * nickname, color, rainbow flag, escaped and ready flags) and passes client requests to the
 * server. On the owning client, OnStartLocalPlayer schedules a session check and then
 * InvokeStartPlayer, which registers this object and asks the server through
 * CallCmdGenerateGameStats to fill the synced fields. Each Cmd method is reached through its
 * CallCmd wrapper, which either runs it in place on a server or writes the arguments and sends
 * them; the static constructor routes each command name to an Invoke handler that reads them back
 * in the same order. Synced fields change only through the Network-prefixed setters, whose bit
 * masks drive OnSerialize and OnDeserialize.
 */
using Mirror;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LobbyPlayerScript : NetworkBehaviour
{
    /// <summary>
    /// Random ranked name assigned by the server, dirty bit 1; chat lines show this rather than the
    /// nickname.
    /// </summary>
    [SyncVar]
    public string Name;
    /// <summary>
    /// Name typed in the menu, dirty bit 2.
    /// </summary>
    [SyncVar]
    public string Nickname;
    /// <summary>
    /// Nickname color as an RGBA hex string without a leading #; the chat markup adds the #. Dirty
    /// bit 4.
    /// </summary>
    [SyncVar]
    public string NicknameColorHTML;
    /// <summary>
    /// Dirty bit 8.
    /// </summary>
    [SyncVar]
    public bool RainbowNick;
    /// <summary>
    /// Dirty bit 16; in this class it only changes when synchronization writes it.
    /// </summary>
    [SyncVar]
    public bool Escaped;

    /// <summary>
    /// Lobby ready flag toggled by CmdChangeReadyState, dirty bit 32.
    /// </summary>
    [SyncVar]
    public bool ReadyToBegin;


    /// <summary>
    /// Runs on the server. It flips the flag through the setter so the flag is marked dirty and
    /// sent to clients, then tells the lobby manager to check readiness again. Two calls in a row
    /// restore the starting value.
    /// </summary>
    [Command]
    public void CmdChangeReadyState()
    {
        // set up the status for the host
        NetworkReadyToBegin = !ReadyToBegin;

        // This call comes after the write, so the manager reads the new value.
        LobbyNetworkManagerScript._instance.OnPlayerChangedReady();
    }

    /// <summary>
    /// Sends chat text through the command path. It passes the bracketed random Name and the
    /// current color, but the server formats the line from its own synced fields.
    /// </summary>
    public void SendChatMessage(string text)
    {
        var player = NetworkedGameManagerScript._instance.localGamePlayer;
        CallCmdSendMessage(text, $"[{(Name)}]:", NicknameColorHTML);
    }

    void Awake()
    {
        // force-set DontDestroyOnLoad for this object; regardless if parent is non-null;
        // e.g. prevents this from happening if a parent is set in the inspector.

        DontDestroyOnLoad(gameObject);
    }
    /// <summary>
    /// Server side: builds one colored line from this object's synced NicknameColorHTML and Name
    /// and broadcasts it through the chat manager's RPC. For example, color FF0000FF, Name "Sgt.
    /// Nick" and text "hi" give "&lt;color=#FF0000FF&gt;[Sgt. Nick]:&lt;/color&gt; hi".
    /// </summary>
    [Command]
    void CmdSendMessage(string text, string nick, string color)
    {
        FindObjectOfType<ChatManagerScript>().CallRpcAddMessage($"<color=#{NicknameColorHTML}>[{Name}]:</color> {text}");
    }

    /// <summary>
    /// Runs on every client when the server broadcasts a death. It counts the PlayerScript objects
    /// left in the scene and shows the count on the game canvas.
    /// </summary>
    [ClientRpc]
    public void RpcPlayerKilled()
    {
        Debug.Log("message player death received");
        // This value is kept only when the search finds no PlayerScript, so a count of zero is
        // never displayed.
        int playersRemaining = 1337; //default message error

        if(FindObjectsOfType<PlayerScript>().Length > 0)
        {
            playersRemaining = FindObjectsOfType<PlayerScript>().Length;
        }

        GameCanvasScript._instance.CallPlayersRemaining(playersRemaining);
    }

    /// <summary>
    /// Creates the spectator prefab locally at pos with zero rotation. It starts its view at the
    /// saved camera rotation and turns scene fog off.
    /// </summary>
    public void CreateSpectatorPlayer(Vector3 pos, NetworkConnection conn, short contId)
    {
        GameObject player = Instantiate(NetworkedGameManagerScript._instance.SpectatorPlayerPrefab, pos, Quaternion.Euler(Vector3.zero));
        player.GetComponent<PlayerSpectatorScript>().MouseRotation = NetworkedGameManagerScript._instance.savedCamRot;
        RenderSettings.fog = false;
    }

    /// <summary>
    /// Picks a random entry from a fixed list. When withRank is true, it adds a rank prefix chosen
    /// from MenuCanvasUnlockablesScript.ScoreTotal in the process that runs the call.
    /// CmdGenerateGameStats calls this on the server, so that process is the server.
    /// </summary>
    public static string GetRandomName(bool withRank = true)
    {
        // Logs the day-month string that the check below compares.
        Debug.Log(DateTime.UtcNow.ToString("dd.MM"));
        // Repeated entries count more than once, so they are drawn proportionally more often.
        List<string> names = new List<string> {
            "Nick", "John", "Nate", "Keith", "Mikke", "Jack", "Gregg", "Matt", "Alan", "Teo",
            "Michel", "Brett", "Harvey", "Jamie", "Simon", "Daniel",
            "Benoit", "Jordon", "Gordon", "Stefan", "Lori",
            "Ryne", "Connor", "Richard", "Ashfield", "Redwood", "Henderson", "Holt",
            "Jupitus", "Mangan", "Smith", "Fowler", "Hopkins",
            "Santiago", "Mitchell", "Lennox",
            "Sullivan", "Drake", "Cranny", "Harmen", "Richards", "Garner",
            "Mackeen", "Postma", "Cowslip", "Sinclair", "Morrison", "North",
            "Turner", "Segal", "Hazel", "Bigwig", "Pipkin", "Fiver",
            "Holly", "Copycat", "Hawkbit", "Raven", "Henry", "Toxic",
            "Flare", "Willow", "Globe", "Dawn", "Boulder", "Pixel", "Digit",
            "Forge", "Glenn", "David", "Firestarter", "Firebreaker", "Ollie",
            "Peimon", "Alex", "Stephan", "Felix", "Renie", "Crow", "Raymond",
            "Beasly", "Hopper", "Ray", "Carl", "Johnson", "Ryder", "Weaver",
            "August", "Julie", "Fields", "Switaj", "Gaude", "Barrett", "Coad",
            "Hughes", "Covel", "Carlson", "Prigmore", "Shane", "Scott", "Ryan",
            "Hamilton", "Krall", "Tindle", "Ahlstrand", "Dan", "Tony",
            "Merrithew", "Leo", "Rijn", "Foster", "Bard", "Kent", "Melton", "Meyer", "Sowa", "Heidi",
            "Faon", "Stephen", "Stefan", "Crome", "Althea", "Christopher", "Aaron", "Shere", "Coleman",
            "Cole", "Cynthia", "Comet", "Star", "LeBlanc", "Storey", "Yong", "Bryant", "Armour", "Flanigan",
            "Gaiero", "Thibodeaux", "Kiely", "Kelly", "McIvor", "Spake", "Rabilwongse", "Caseres", "Alioshin",
            "Stromquist", "Isakson", "Woolen", "Redhead", "Budovsky", "Boly", "Dial", "Gennuso", "Shaw", "McKenna",
            "Lance", "Anthony", "Jainee", "Kathleen", "Matthew", "Sid", "Jeremy", "Duron", "Owens", "Neilman", "Mello",
            "Zalewski", "Bordo", "Kin", "Cordero", "Scattergood", "Robert", "Magnolia", "O'Brien", "Phoebe", "Shea",
            "Morgan", "Sanders", "Hay", "Appelhans", "Turnham", "Serata", "Bair", "Sturrock", "Lajka", "Jason", "Lauren",
            "Ami", "Goff", "Schuhler", "Travis", "Chamberlin", "Hillman", "Kowsun", "Yvonne", "Dyke", "Erin", "Klassen",
            "Ducey", "Fortner", "Bekuhrs", "Gorski", "Alexey", "Sasha", "Menz", "Dowsett", "Yates", "Boylan", "Marc",
            "Mark", "Jerald", "Malone", "Vincent", "Nicholas", "Miguel", "Eric", "Tim", "Rick", "Andrea", "Logue", "Allen",
            "Pecklond", "Rachel", "Liz", "Alexander", "Larry", "Darcy", "Javid", "Lars", "Norton", "Black", "Howell",
            "Cashmore", "DeSue", "Everard", "Moore", "Moore-Kozachik", "Kozachik", "Overbey", "McQueen", "Waddle", "Beebe",
            "Elecia", "Ben", "McDaid", "Solis", "Erickson", "Damon", "Jose", "Lloyd", "Paul", "Mack", "Franz", "Robb",
            "Kramer", "Vogt", "Rezanov", "Matvey", "Murnane", "Schmidt", "Brokaw", "Gallagher", "Ribaud", "Messina", "Bartol",
            "Joseph", "Atkinson", "Hall", "Pugh", "Svoboda", "Jones", "Ryder", "Cherry", "Prost", "Yona", "Pascall",
            "DeBradney", "Braunstein", "Rosenlof", "Shimabukuro", "Midthun", "Hague", "Winn", "Stewart", "Lasha", "Ivan", "Hanz", "Chad", "Reilu"
        };

        // On one fixed day and month in UTC, a short alternative list replaces the pool. The year
        // is ignored.
        if (DateTime.UtcNow.ToString("dd.MM") == "18.12")
        {
            names = new List<string>
            {
                "Red", "Tom", "Ruby", "Sven", "Filbert", "Nook", "Bella", "Lucy", "Daisy", "Ace", "Nan", "Santiago", "Kim", "Pablo"
            };
        }

        string randomName = "";
        if (withRank)
        {
            // NORANK is always overwritten, because the final else catches every score of 4000 or
            // less.
            string rank = "NORANK";
            // The thresholds are strict and checked from the top down. A score of exactly 60000 is
            // not above 60000, so it falls to the 38000 check and gets Maj.; 60001 gets Ltc.
            if (MenuCanvasUnlockablesScript.ScoreTotal > 100000)
            {
                rank = "Col.";
            }
            else if (MenuCanvasUnlockablesScript.ScoreTotal > 60000)
            {
                rank = "Ltc.";
            }
            else if (MenuCanvasUnlockablesScript.ScoreTotal > 38000)
            {
                rank = "Maj.";
            }
            else if (MenuCanvasUnlockablesScript.ScoreTotal > 25000)
            {
                rank = "Cpt.";
            }
            else if (MenuCanvasUnlockablesScript.ScoreTotal > 17000)
            {
                rank = "Lt.";
            }
            else if (MenuCanvasUnlockablesScript.ScoreTotal > 4000)
            {
                rank = "2Lt.";
            }
            else
            {
                rank = "Sgt.";
            }
            // Random.Range with int bounds excludes the upper bound, so the index runs from 0 to
            // Count-1. Example result: "Cpt. Jack".
            randomName = $"{rank} {names[UnityEngine.Random.Range(0, names.Count)]}";
        }
        else
        {
            randomName = $"{names[UnityEngine.Random.Range(0, names.Count)]}";
        }

        return randomName;
    }

    /// <summary>
    /// Server side: draws a new ranked Name and stores the client's nickname, RGBA hex color and
    /// rainbow flag through the setters so all clients receive them. Outside single-player it then
    /// announces the join in chat. Each call draws Name again.
    /// </summary>
    [Command]
    void CmdGenerateGameStats(string nick, Color color, bool rainbowbool)
    {
        NetworkName = GetRandomName();
        NetworkNickname = nick;
        // Opaque pure red, for example, becomes FF0000FF.
        NetworkNicknameColorHTML = ColorUtility.ToHtmlStringRGBA(color);
        NetworkRainbowNick = rainbowbool;

        //sending to chat the message about connecting to game
        if (!SettingsManagerScript.Singleplayer)
        {
            // This uses the NicknameColorHTML written just above, so the join line already has the
            // new color. The ?. skips the message when there is no chat manager.
            FindObjectOfType<ChatManagerScript>()?.CallRpcAddMessage($"<color=#{NicknameColorHTML}>[{nick}]</color> joined the game.");
        }
    }

    /// <summary>
    /// Server side: spawns the in-game player for the sending connection. Without random spawns it
    /// uses the network manager's next start position; with them it uses a random object tagged
    /// InGameSpawn.
    /// </summary>
    [Command]
    public void CmdCreatePlayer() // this command invokes the rpc which spawns a gameobject
    {
        if (!NetworkedGameManagerScript._instance.RandomSpawns)
        {
            NetworkedGameManagerScript._instance.SpawnNormalPlayer(LobbyNetworkManagerScript._instance.GetStartPosition().position, 100, connectionToClient);
        }
        else
        {
            // At least one object tagged InGameSpawn must exist in the scene, because the random
            // index is taken into this array.
            GameObject[] spawns = GameObject.FindGameObjectsWithTag("InGameSpawn");
            NetworkedGameManagerScript._instance.SpawnNormalPlayer(spawns[UnityEngine.Random.Range(0, spawns.Length)].transform.position, 100, connectionToClient);
        }

    }

    /// <summary>
    /// Runs only on the owning client. The session check runs at 1 s, before the player start at
    /// 1.25 s, and the shared pause flag is set right away. In single-player the ready toggle is
    /// also scheduled at 1 s.
    /// </summary>
    public override void OnStartLocalPlayer()
    {
        Invoke(nameof(InvokeCheckSessionGame), 1f);
        Invoke(nameof(InvokeStartPlayer), 1.25f);
        PauseScript._isPaused = true;
        if (SettingsManagerScript.Singleplayer)
        {
            // Invoke by name calls CmdChangeReadyState on this instance directly, not through
            // CallCmdChangeReadyState.
            Invoke(nameof(CmdChangeReadyState), 1f);
        }
    }
    /// <summary>
    /// If the manager reports a session game that has already started, this sets the menu error
    /// text and shuts down networking through NetworkManager.StopHost.
    /// </summary>
    void InvokeCheckSessionGame()
    {
        if (NetworkedGameManagerScript._instance.SessionGame && NetworkedGameManagerScript._instance.GameHasStarted)
        {
            MenuCanvasScript.ErrorMessage = "Game session is already running.";
            NetworkManager.singleton.StopHost();
            return;
        }
    }
    void InvokeStartPlayer()
    {
        // Zero means no id yet, so an existing id is kept. The int range gives -9999 to 9998,
        // which includes 0, so a drawn 0 would be drawn again on a later call.
        if (NetworkedGameManagerScript._instance.uniquePlayerId == 0)
        {
            NetworkedGameManagerScript._instance.uniquePlayerId = UnityEngine.Random.Range(-9999, 9999);
        }

        // Registers as the local lobby player before requesting stats from the server.
        NetworkedGameManagerScript._instance.SetLocalLobbyPlayer(this);

        // Reads whatever Nickname has synced so far. The request below, which sets it from the
        // menu name, has not run yet.
        NetworkedGameManagerScript._instance.localPlayerName = Nickname;

        CallCmdGenerateGameStats(MenuCanvasScript.PlayerName, SettingsManagerScript.nicknameColor, SettingsManagerScript.rainbowNicknameBoolean);

    }
    /// <summary>
    /// Tells the game canvas that the game is starting.
    /// </summary>
    void InvokeShowClassUI()
    {
        FindObjectOfType<GameCanvasScript>().GameIsStarting();
    }

    // Use this for initialization
    void Start()
    {
    }

    void MirrorProcessed() { }

    /// <summary>
    /// The setter goes through SetSyncVar with bit 1, which marks the field dirty so the next
    /// OnSerialize sends it. Assigning Name directly would not set the bit.
    /// </summary>
    public string NetworkName
    {
        get
        {
            return Name;
        }
        [param: In]
        set
        {
            SetSyncVar(value, ref Name, 1uL);
        }
    }

    /// <summary>
    /// Same pattern with bit 2; each setter's bit must match the mask tested for its field in
    /// OnSerialize and OnDeserialize.
    /// </summary>
    public string NetworkNickname
    {
        get
        {
            return Nickname;
        }
        [param: In]
        set
        {
            SetSyncVar(value, ref Nickname, 2uL);
        }
    }

    public string NetworkNicknameColorHTML
    {
        get
        {
            return NicknameColorHTML;
        }
        [param: In]
        set
        {
            SetSyncVar(value, ref NicknameColorHTML, 4uL);
        }
    }

    public bool NetworkRainbowNick
    {
        get
        {
            return RainbowNick;
        }
        [param: In]
        set
        {
            SetSyncVar(value, ref RainbowNick, 8uL);
        }
    }

    public bool NetworkEscaped
    {
        get
        {
            return Escaped;
        }
        [param: In]
        set
        {
            SetSyncVar(value, ref Escaped, 16uL);
        }
    }

    /// <summary>
    /// Bit 32, the highest mask used by this class.
    /// </summary>
    public bool NetworkReadyToBegin
    {
        get
        {
            return ReadyToBegin;
        }
        [param: In]
        set
        {
            SetSyncVar(value, ref ReadyToBegin, 32uL);
        }
    }

    /// <summary>
    /// Server-side handler registered for CmdChangeReadyState. It logs and returns when no server
    /// is active. The command carries no arguments, so the reader is left untouched.
    /// </summary>
    protected static void InvokeCmdCmdChangeReadyState(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError((object)"Command CmdChangeReadyState called on client.");
            return;
        }
        ((LobbyPlayerScript)obj).CmdChangeReadyState();
    }

    /// <summary>
    /// Reads text, nick and color in the order CallCmdSendMessage writes them. Changing one side
    /// requires the same change on the other.
    /// </summary>
    protected static void InvokeCmdCmdSendMessage(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError((object)"Command CmdSendMessage called on client.");
            return;
        }
        ((LobbyPlayerScript)obj).CmdSendMessage(reader.ReadString(), reader.ReadString(), reader.ReadString());
    }

    /// <summary>
    /// Reads string, Color and bool in the same order CallCmdGenerateGameStats writes them.
    /// </summary>
    protected static void InvokeCmdCmdGenerateGameStats(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError((object)"Command CmdGenerateGameStats called on client.");
            return;
        }
        ((LobbyPlayerScript)obj).CmdGenerateGameStats(reader.ReadString(), reader.ReadColor(), reader.ReadBoolean());
    }

    protected static void InvokeCmdCmdCreatePlayer(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError((object)"Command CmdCreatePlayer called on client.");
            return;
        }
        ((LobbyPlayerScript)obj).CmdCreatePlayer();
    }

    /// <summary>
    /// On a server the command runs in place. Otherwise an empty pooled writer is sent as the
    /// command message.
    /// </summary>
    public void CallCmdChangeReadyState()
    {
        if (isServer)
        {
            CmdChangeReadyState();
            return;
        }
        NetworkWriter networkWriter = NetworkWriterPool.GetWriter();
        base.SendCommandInternal(typeof(LobbyPlayerScript), "CmdChangeReadyState", networkWriter, 0);
    }

    /// <summary>
    /// The write order text, nick, color must match InvokeCmdCmdSendMessage.
    /// </summary>
    public void CallCmdSendMessage(string text, string nick, string color)
    {
        if (isServer)
        {
            CmdSendMessage(text, nick, color);
            return;
        }
        NetworkWriter networkWriter = NetworkWriterPool.GetWriter();
        networkWriter.Write(text);
        networkWriter.Write(nick);
        networkWriter.Write(color);
        base.SendCommandInternal(typeof(LobbyPlayerScript), "CmdSendMessage", networkWriter, 0);
    }

    /// <summary>
    /// The write order nick, color, rainbowbool must match InvokeCmdCmdGenerateGameStats.
    /// </summary>
    public void CallCmdGenerateGameStats(string nick, Color color, bool rainbowbool)
    {
        if (isServer)
        {
            CmdGenerateGameStats(nick, color, rainbowbool);
            return;
        }
        NetworkWriter networkWriter = NetworkWriterPool.GetWriter();
        networkWriter.Write(nick);
        networkWriter.Write(color);
        networkWriter.Write(rainbowbool);
        base.SendCommandInternal(typeof(LobbyPlayerScript), "CmdGenerateGameStats", networkWriter, 0);
    }

    public void CallCmdCreatePlayer()
    {
        if (isServer)
        {
            CmdCreatePlayer();
            return;
        }
        NetworkWriter networkWriter = NetworkWriterPool.GetWriter();
        base.SendCommandInternal(typeof(LobbyPlayerScript), "CmdCreatePlayer", networkWriter, 0);
    }

    /// <summary>
    /// Client-side handler for RpcPlayerKilled. It logs and ignores the call when no client is
    /// active.
    /// </summary>
    protected static void InvokeRpcRpcPlayerKilled(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError((object)"RPC RpcPlayerKilled called on server.");
            return;
        }
        ((LobbyPlayerScript)obj).RpcPlayerKilled();
    }

    /// <summary>
    /// The server calls this to broadcast RpcPlayerKilled to clients with no payload.
    /// </summary>
    public void CallRpcPlayerKilled()
    {
        NetworkWriter networkWriter = NetworkWriterPool.GetWriter();
        SendRPCInternal(typeof(LobbyPlayerScript), "RpcPlayerKilled", networkWriter, 0);
    }

    /// <summary>
    /// Runs once per type and maps each command and RPC name to its static handler; a message named
    /// CmdSendMessage, for example, goes to InvokeCmdCmdSendMessage. The strings must match those
    /// passed by the Call wrappers.
    /// </summary>
    static LobbyPlayerScript()
    {
        RegisterCommandDelegate(typeof(LobbyPlayerScript), "CmdChangeReadyState", InvokeCmdCmdChangeReadyState);
        RegisterCommandDelegate(typeof(LobbyPlayerScript), "CmdSendMessage", InvokeCmdCmdSendMessage);
        RegisterCommandDelegate(typeof(LobbyPlayerScript), "CmdGenerateGameStats", InvokeCmdCmdGenerateGameStats);
        RegisterCommandDelegate(typeof(LobbyPlayerScript), "CmdCreatePlayer", InvokeCmdCmdCreatePlayer);
        RegisterRpcDelegate(typeof(LobbyPlayerScript), "RpcPlayerKilled", InvokeRpcRpcPlayerKilled);
    }

    /// <summary>
    /// With forceAll it writes all six fields in declaration order and reports a change. Otherwise
    /// it writes the dirty mask followed by only the flagged fields. Example: after NetworkNickname
    /// and NetworkReadyToBegin change, the mask is 2|32 = 34, and Nickname then ReadyToBegin are
    /// written.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool result = base.OnSerialize(writer, forceAll);
        if (forceAll)
        {
            writer.Write(Name);
            writer.Write(Nickname);
            writer.Write(NicknameColorHTML);
            writer.Write(RainbowNick);
            writer.Write(Escaped);
            writer.Write(ReadyToBegin);
            return true;
        }
        // The mask always comes before the values so the reader knows which ones follow. If no bit
        // is set, result keeps the base call's value.
        writer.WritePackedUInt64(base.syncVarDirtyBits);
        if ((base.syncVarDirtyBits & 1uL) != 0uL)
        {
            writer.Write(Name);
            result = true;
        }
        if ((base.syncVarDirtyBits & 2uL) != 0uL)
        {
            writer.Write(Nickname);
            result = true;
        }
        if ((base.syncVarDirtyBits & 4uL) != 0uL)
        {
            writer.Write(NicknameColorHTML);
            result = true;
        }
        if ((base.syncVarDirtyBits & 8uL) != 0uL)
        {
            writer.Write(RainbowNick);
            result = true;
        }
        if ((base.syncVarDirtyBits & 0x10uL) != 0uL)
        {
            writer.Write(Escaped);
            result = true;
        }
        if ((base.syncVarDirtyBits & 0x20uL) != 0uL)
        {
            writer.Write(ReadyToBegin);
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Reverses OnSerialize. With initialState it reads all six values in the same order; otherwise
    /// it reads the mask, then each flagged value in bit order, and assigns each through its
    /// Network setter.
    /// </summary>
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
        if (initialState)
        {
            string networkName = reader.ReadString();
            NetworkName = networkName;
            string networkNickname = reader.ReadString();
            NetworkNickname = networkNickname;
            string networkNicknameColorHTML = reader.ReadString();
            NetworkNicknameColorHTML = networkNicknameColorHTML;
            bool networkRainbowNick = reader.ReadBoolean();
            NetworkRainbowNick = networkRainbowNick;
            bool networkEscaped = reader.ReadBoolean();
            NetworkEscaped = networkEscaped;
            bool networkReadyToBegin = reader.ReadBoolean();
            NetworkReadyToBegin = networkReadyToBegin;
            return;
        }
        // The bit order here must match the write order in OnSerialize, or later fields would be
        // read from the wrong bytes.
        long num = (long)reader.ReadPackedUInt64();
        if ((num & 1L) != 0L)
        {
            string networkName2 = reader.ReadString();
            NetworkName = networkName2;
        }
        if ((num & 2L) != 0L)
        {
            string networkNickname2 = reader.ReadString();
            NetworkNickname = networkNickname2;
        }
        if ((num & 4L) != 0L)
        {
            string networkNicknameColorHTML2 = reader.ReadString();
            NetworkNicknameColorHTML = networkNicknameColorHTML2;
        }
        if ((num & 8L) != 0L)
        {
            bool networkRainbowNick2 = reader.ReadBoolean();
            NetworkRainbowNick = networkRainbowNick2;
        }
        if ((num & 0x10L) != 0L)
        {
            bool networkEscaped2 = reader.ReadBoolean();
            NetworkEscaped = networkEscaped2;
        }
        if ((num & 0x20L) != 0L)
        {
            bool networkReadyToBegin2 = reader.ReadBoolean();
            NetworkReadyToBegin = networkReadyToBegin2;
        }
    }
}

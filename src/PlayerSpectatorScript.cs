/*
 * Runs the local player's view after death. It orbits a chase camera around a chosen player,
 * counts down a respawn timer while a health bonus grows, and on right click asks the server to
 * replace this spectator with a new game player. Start picks the timer and bonus from the game
 * mode and settings, then selects a first target. Update then drives the timers, input and camera
 * every frame. Chat and respawn requests go to the server as commands, whose arguments must be
 * written and read back in the same order.
 */
using Mirror;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerSpectatorScript : NetworkBehaviour
{

    #region Camera stuff

    /// <summary>
    /// Requested distance from the target, kept between 1.3 and 4 by the scroll wheel.
    /// </summary>
    private float currentDistance = 4f;

    /// <summary>
    /// Raw pitch and yaw summed from mouse input; MouseRotation eases toward it each frame.
    /// </summary>
    private Vector3 currentMouseRot;
    public Vector3 MouseRotation;
    private Vector3 MouseRotationVelocity;

    /// <summary>
    /// All layers except 10 and 12, so the camera's collision ray ignores objects on those two
    /// layers.
    /// </summary>
    private int playerLayerMask = ~((1 << 10) | (1 << 12));

    private PlayerScript currentlySpectating;


    [SerializeField] private float VerticalAxisLimit;

    #endregion Camera stuff

    #region Timers

    /// <summary>
    /// Shared by all instances. Start sets it to where this spectator appears, and CreatePlayer
    /// uses it as the spawn point in infection mode.
    /// </summary>
    public static Vector3 lastDeathPos;

    /// <summary>
    /// Health bonus handed to the new player; it grows every frame and must reach 100 before an
    /// infection respawn is allowed.
    /// </summary>
    private float DeltaHealthAdd = 100f;

    private float TimerToRespawn = 15f;

    /// <summary>
    /// Set once a respawn is requested, so further right clicks send no second command.
    /// </summary>
    private bool AlreadyCreatedMonster;

    #endregion Timers

    #region Chatting

    [Command]
    private void CmdSendMessage(string text, string nick, string color)
    {
        // With nick "[A]:", text "hi" and color "ff0000" the line becomes
        // "<color=#ff0000>[A]:</color> hi"; a null nick leaves the tag empty.
        FindObjectOfType<ChatManagerScript>().CallRpcAddMessage(string.Format("<color=#{2}>{0}</color> {1}", nick == null ? "" : nick, text, color));
    }


    public void SendChatMessage(string text)
    {
        CallCmdSendMessage(text, string.Format("[{0}]:", NetworkedGameManagerScript._instance.localPlayerName), NetworkedGameManagerScript._instance.localLobbyPlayer.NicknameColorHTML);
    }

    #endregion Chatting

    void Start()
    {
        // Spectators belonging to other clients switch their camera off, so only the local one
        // renders.
        if (!isLocalPlayer)
        {
            GetComponentInChildren<Camera>().gameObject.SetActive(false);
            return;
        }

        NetworkedGameManagerScript._instance.localSpectator = this;
        lastDeathPos = transform.position;

        // Restores the angles that CreatePlayer saved, so the camera keeps its heading across
        // respawns.
        currentMouseRot = NetworkedGameManagerScript._instance.savedCamRot;

        PauseScript._isPaused = false;

        if (NetworkedGameManagerScript._instance.gamemod == NetworkedGameManagerScript.GameModificator.GodModeMonsters)
        {
            DeltaHealthAdd = 12500f;
        }
        else
        {
            DeltaHealthAdd = 50f;
        }

        if (SettingsManagerScript.noRespawnDelayBoolean)
        {
            TimerToRespawn = 3f;
        }
        else if(NetworkedGameManagerScript._instance.PlayerInfection)
        {
            TimerToRespawn = 30f;
        }
        else
        {
            TimerToRespawn = 15f;
        }
        SpectateNextPlayer();
    }

    private void SpectateNextPlayer()
    {
        #region Change Spectating

        var players = FindObjectsOfType<PlayerScript>().ToList();
        var playersList = new List<PlayerScript>();

        // Infection mode follows corrupted players; otherwise only uncorrupted ones are eligible.
        foreach(var player in players)
        {
            if (NetworkedGameManagerScript._instance.PlayerInfection)
            {
                if (player.Corrupted == true)
                {
                    playersList.Add(player);
                }
            }
            else
            {
                if (player.Corrupted == false)
                {
                    playersList.Add(player);
                }
            }
        }
        

        // With nobody eligible, the current target stays unchanged.
        if (playersList.Count > 0)
        {
            int currentIndex;
            if (currentlySpectating != null)
            {
                 currentIndex = playersList.IndexOf(currentlySpectating);
            }
            else
            {
                currentIndex = Random.Range(0, playersList.Count);
            }
            // Steps to the next entry and wraps, so with 3 players index 2 becomes 0. A target no
            // longer in the list gives IndexOf -1, which selects the first player.
            currentIndex = (int)Mathf.Repeat(currentIndex + 1, playersList.Count);
            currentlySpectating = playersList[currentIndex];
            Debug.Log("SPECTATE!!!");
        }
        #endregion Change Spectating
    }

    void Update()
    {
        if (!isLocalPlayer)
        {
            return;
        }


        // Grows by CorruptionMultiplier per second. Starting from 50 with a multiplier of 1, the
        // bonus reaches the 100 needed for an infection respawn after 50 seconds.
        DeltaHealthAdd += Time.deltaTime * NetworkedGameManagerScript._instance.CorruptionMultiplier;

        // Stops just below zero, and the int cast sent to the display truncates, so it reads 0.
        if (TimerToRespawn > 0)
        {
            TimerToRespawn -= Time.deltaTime;
        }

        GameCanvasScript._instance.UpdateSpectatorText((int)TimerToRespawn, (int)DeltaHealthAdd, currentlySpectating);
        

        #region Host Key
        // Pressing F4 while holding L adds 50 to the bonus.
        if (Input.GetKeyDown(KeyCode.F4))
        {
            if (Input.GetKey(KeyCode.L))
            {
                DeltaHealthAdd += 50f;
            }
        }
        #endregion Host Key

        #region Mouse Movement

        if (!PauseScript._isPaused)
        {
            currentMouseRot += new Vector3(Input.GetAxis("Mouse Y"), Input.GetAxis("Mouse X"), 0);
            currentMouseRot.x = Mathf.Clamp(currentMouseRot.x, -VerticalAxisLimit, VerticalAxisLimit);

            if (Input.GetMouseButtonDown(0))
            {
                SpectateNextPlayer();
            }


            // An infection respawn needs only the bonus. Otherwise Deployments mode needs the
            // timer expired, a target to spawn at and a shared life left.
            if (Input.GetMouseButtonDown(1) && !AlreadyCreatedMonster)
            {
                if (!NetworkedGameManagerScript._instance.PlayerWon)
                {
                    if (NetworkedGameManagerScript._instance.PlayerInfection && DeltaHealthAdd >= 100)
                    {
                        CreatePlayer();
                    }
                    else if (NetworkedGameManagerScript._instance.Deployments && TimerToRespawn <= 0 && currentlySpectating != null && NetworkedGameManagerScript._instance.CoopLivesLeft > 0)
                    {
                        CreatePlayer();
                    }
                }
            }
        }

        // Smoothing runs even while paused, so the camera still settles onto the last input.
        MouseRotation = Vector3.SmoothDamp(MouseRotation, currentMouseRot, ref MouseRotationVelocity, SettingsManagerScript.MouseSmooth);

        currentDistance = Mathf.Clamp(currentDistance - Input.GetAxis("Mouse ScrollWheel") * 1.7f, 1.3f, 4f);

        #endregion Mouse Movement

        #region Move to point

        if (currentlySpectating != null)
        {
            Vector3 pointPos = currentlySpectating.transform.position + Vector3.up * 0.5f;
            float cameraDistance = currentDistance;

            // Puts the camera one unit from the target along the view rotation and faces it at the
            // target, so transform.forward points toward the target.
            transform.position = pointPos + Quaternion.Euler(MouseRotation) * Vector3.forward;
            transform.LookAt(pointPos);

            // Casts back from the target past the camera; a hit shortens the distance so geometry
            // does not sit between them.
            if (Physics.Raycast(pointPos, -transform.forward, out RaycastHit hit, currentDistance, playerLayerMask))
            {
                cameraDistance = hit.distance;
            }
            // The final gap to the target is cameraDistance minus 0.3. At the default 4 the camera
            // sits 3.7 units away, and at the minimum 1.3 it sits 1 unit away.
            transform.position += transform.forward * (-cameraDistance + 1.3f); //magic offset for camera clipping
        }
        #endregion Move to point
    }

    /// <summary>
    /// The Deployments branch in Update only calls this with currentlySpectating set, so its
    /// position can be read there.
    /// </summary>
    private void CreatePlayer()
    {
        AlreadyCreatedMonster = true;
        NetworkedGameManagerScript._instance.savedCamRot = MouseRotation;

        Vector3 savedPos = NetworkedGameManagerScript._instance.PlayerInfection ? lastDeathPos : currentlySpectating.transform.position;

        CallCmdCreateMonsterPlayer(savedPos, DeltaHealthAdd, false);

        if (NetworkedGameManagerScript._instance.Deployments && !NetworkedGameManagerScript._instance.PlayerInfection)
        {
            NetworkedGameManagerScript._instance.CoopLivesLeft--;
        }
    }

    [Command]
    private void CmdCreateMonsterPlayer(Vector3 spectatorPos, float HealthDelta, bool Alpha) //creating if deployments mode, or create if player infection mode
    {
        // Removes this spectator on the server. Then, in Deployments or infection mode, a game
        // player is created for the same connection at the given position with the bonus.
        NetworkServer.Destroy(gameObject);
        if (NetworkedGameManagerScript._instance.Deployments || NetworkedGameManagerScript._instance.PlayerInfection)
        {
            NetworkedGameManagerScript._instance.CreateGamePlayer(spectatorPos, HealthDelta, connectionToClient);
        }
    }

    static PlayerSpectatorScript()
    {
        // Maps the command names to the handlers below, so incoming commands reach them.
        RegisterCommandDelegate(typeof(PlayerSpectatorScript), "CmdSendMessage", InvokeCmdCmdSendMessage);
        RegisterCommandDelegate(typeof(PlayerSpectatorScript), "CmdCreateMonsterPlayer", InvokeCmdCmdCreateMonsterPlayer);
    }

    protected static void InvokeCmdCmdSendMessage(NetworkBehaviour obj, NetworkReader reader)
    {
        // Arguments are read in the order the matching Call method wrote them; the two must stay
        // in step.
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSendMessage called on client.");
        }
        else
        {
            ((PlayerSpectatorScript)obj).CmdSendMessage(reader.ReadString(), reader.ReadString(), reader.ReadString());
        }
    }

    protected static void InvokeCmdCmdCreateMonsterPlayer(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdCreateMonsterPlayer called on client.");
        }
        else
        {
            ((PlayerSpectatorScript)obj).CmdCreateMonsterPlayer(reader.ReadVector3(), reader.ReadSingle(), reader.ReadBoolean());
        }
    }

    public void CallCmdSendMessage(string text, string nick, string color)
    {
        // On the host the command runs directly. On a client the arguments are written in
        // parameter order and sent to the server.
        if (base.isServer)
        {
            CmdSendMessage(text, nick, color);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(text);
        writer.Write(nick);
        writer.Write(color);
        SendCommandInternal(typeof(PlayerSpectatorScript), "CmdSendMessage", writer, 0);
    }

    public void CallCmdCreateMonsterPlayer(Vector3 spectatorPos, float HealthDelta, bool Alpha)
    {
        if (base.isServer)
        {
            CmdCreateMonsterPlayer(spectatorPos, HealthDelta, Alpha);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(spectatorPos);
        writer.Write(HealthDelta);
        writer.Write(Alpha);
        SendCommandInternal(typeof(PlayerSpectatorScript), "CmdCreateMonsterPlayer", writer, 0);
    }
}

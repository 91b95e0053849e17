/*
 * Runs one networked player avatar in a Mirror game. The owning client reads input each frame to
 * move, sprint, handle the knockout meter, send voice and run cheat keys. Other copies of the same
 * object mostly play the animation, pose and sound effects sent to them. Changes go from the owner
 * to the server through Cmd methods and back out through Rpc methods and four synced fields (name,
 * health, disco light, music URL), each with its own dirty bit. A knockout adds to lockStates and
 * freezes movement. The QTE meter then either revives the player by calling RevivePlayer or kills
 * it through pl_destroy and CmdPlayerDeath.
 */
using Mirror;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

public class PlayerScript : NetworkBehaviour
{
    [Header("Pre-set variables")]
    public CharacterController charCC;
    public Animator playerANIM;
    /// <summary>
    /// Switches to a second rule set in many places: stamina never drains, the QTE meter fills by
    /// itself, spectator on death, and several game modifiers.
    /// </summary>
    public bool Corrupted;
    [SyncVar]
    public string OperativeName;
    /// <summary>
    /// The hook runs ApplyHealthChange before the field takes the new value, so PlayerHealth still
    /// holds the old health inside it.
    /// </summary>
    [SyncVar(hook = "OnPlayerHealthChange")]
    public float PlayerHealth = 100f;
    public Transform YRotationCube;
    /// <summary>
    /// Hidden from the inspector. Set by CmdPlayerReady from the owner's setting and mirrored on
    /// every copy through OnDiscoLightChange.
    /// </summary>
    [SyncVar(hook = "OnDiscoLightChange"), HideInInspector] bool discoLight = false;
    [SyncVar(hook = "OnMusicPlayerUrlChanged"), HideInInspector] string musicPlayerUrl = "";
    
    /// <summary>
    /// Stamina runs from 0 to 100. ProceedRunning refills it at 7 per second and drains it at 5 per
    /// second (2.5 with ExtraTraining) while sprinting.
    /// </summary>
    [Space]
    public float StaminaLeft = 100;
    /// <summary>
    /// Seconds left before sprint may restart. It is set to 3 when stamina runs out.
    /// </summary>
    [HideInInspector] public float StaminaCoolDownTimer = 0;
    /// <summary>
    /// Seconds of boost left, counted down in Update. While above zero, sprinting drains no stamina
    /// and runs at 1.2 times RunSpeed.
    /// </summary>
    [HideInInspector] public float AdrenalinePump;
    /// <summary>
    /// Downward acceleration per second while airborne in ProceedGravity. From a vertical speed of
    /// 0, half a second in the air gives 4 × 0.5 = -2.
    /// </summary>
    public float gravity = 4f;
    public float DefaultHeight = 1.75f;
    public float WalkSpeed = 2f;
    public float RunSpeed = 4f;
    /// <summary>
    /// Set to 1.5 by CheckGameMod under the FastPlayers modifier, which takes walking from 2 to 3
    /// and sprinting from 4 to 6.
    /// </summary>
    [HideInInspector] public float SpeedMultiplier = 1f;

    /// <summary>
    /// Per-second velocity passed to charCC.Move. x and z come from input and y from gravity.
    /// </summary>
    [HideInInspector] public Vector3 movement;
    Vector3 localMovement;
    /// <summary>
    /// Counter of active locks, not a flag. Input movement is zeroed while it is above 0, and each
    /// KnockOutPlayer increment is undone by one RevivePlayer decrement.
    /// </summary>
    public int lockStates;
    [HideInInspector] public bool inAirCheckOnceBool = false;
    /// <summary>
    /// Current horizontal speed chosen by ProceedRunning. It also clamps input magnitude, and
    /// ProceedGravity uses it as the grounded downward push.
    /// </summary>
    [HideInInspector] public float _currentSpeed = 0.0f;
    public bool isRunning;
    public AudioSource wpnSource;
    [SerializeField] private AudioClip[] wpnClips;
    public bool KnockedOut = false;
    /// <summary>
    /// Bones that receive the look pitch in LateUpdate, split evenly between them.
    /// </summary>
    public Transform[] SyncBones;
    [SerializeField] private float MaxLookDegree;
    public FreelookScript freelookscr;
    [SerializeField] private AudioSource playerVoice;
    [SerializeField] private GameObject discoLightObj;
    [Space]
    public SkinnedMeshRenderer[] materialBody;
    public SkinnedMeshRenderer[] materialHead;
    /// <summary>
    /// Shared material instance that Start assigns to every body renderer, so one change to it
    /// reaches all of them.
    /// </summary>
    [HideInInspector] public Material tempMatrlBody;
    [HideInInspector] public Material tempMatrlHead;
    [SerializeField] private ParticleSystem bloodParticles;
    /// <summary>
    /// Scales the meter gain per tap: each Fire1 tap adds 0.5 × QTEDifficulty, which is 0.125 on
    /// the first knockout. It is divided by 2 after each self-revival (by 1.5 for the Mouse skin).
    /// </summary>
    private float QTEDifficulty = 0.25f;
    private float QTEMonsterTimer = 30f;
    [HideInInspector] public bool DeathBooleanOnce = false;
    /// <summary>
    /// QTE meter read by ProceedKnockoutAndSuicideUi. At 1 or above the player revives, at 0 or
    /// below it dies. A boost sets it to 2 to force a revive.
    /// </summary>
    public float QTESuccessAmount;
    [HideInInspector] public WeaponManager wpnmgr;
    /// <summary>
    /// Every skinned renderer under this object, collected in Awake. Used for spectator shadows and
    /// invisible-monster hiding.
    /// </summary>
    [HideInInspector] public SkinnedMeshRenderer[] meshes;

    /// <summary>
    /// Starts true so the first CheckForCamSky call above ground still applies the surface
    /// settings.
    /// </summary>
    bool skyboxUnderground = true;

    public enum Sounds
    {
        Pipe = 0,
        GenAc = 3,
        Powerup1 = 4
    }

    #region Game functions
    //Messages
    public void SendChatMessage(string text)
    {
        // The chat colour comes from the local lobby player. The nickname is wrapped as
        // "[OperativeName]:" before it is sent.
        LobbyPlayerScript localLobbyPlayer = NetworkedGameManagerScript._instance.localLobbyPlayer;
        CallCmdSendMessage(text, $"[{OperativeName}]:", localLobbyPlayer.NicknameColorHTML);
    }

    [Command]
    void CmdSendMessage(string text, string nick, string color)
    {
        // Runs on the server. It wraps the nickname in a rich-text colour tag and broadcasts the
        // finished line through the chat manager's Rpc.
        ChatManagerScript chat = FindObjectOfType<ChatManagerScript>();
        chat.CallRpcAddMessage($"<color=#{color}>{nick}</color> {text}");
    }
    //Messages

    //Disco light
    void OnDiscoLightChange(bool change)
    {
        // On a client this stores the received value in the field itself. On the host the setter's
        // hook guard stops it calling this hook again.
        NetworkdiscoLight = change;
        discoLightObj.SetActive(change);
        // A new colour loop is started on every change. Each loop runs until the object is
        // destroyed.
        StartCoroutine(DiscoLightCoroutine());
    }

    System.Collections.IEnumerator DiscoLightCoroutine()
    {
        Light discoLightComp = discoLightObj.GetComponent<Light>();
        while (true)
        {
            // Each channel is picked from 0 to 0.56, so the light changes to a random dim colour
            // every half second.
            discoLightComp.color = new Color(Random.Range(0f, 0.56f), Random.Range(0f, 0.56f), Random.Range(0f, 0.56f));
            yield return new WaitForSeconds(0.5f);
        }
    }
    //Disco light

    void OnPlayerHealthChange(float change)
    {
        ApplyHealthChange(change);
    }

    public virtual void ApplyHealthChange(float change)
    {
        // PlayerHealth still holds the old value here, so this is the health lost. Going from 100
        // to 80 gives 20, which is more than 5, so blood and a ten-second decal appear.
        if (PlayerHealth - change > 5)
        {
            bloodParticles.Play();
            Destroy(Instantiate(Resources.Load("BloodProjector"), transform.position, Quaternion.Euler(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360))), 10f);
        }
        // Only the owning client reveals HUD element 0, and not when UI_type is 2.
        if (isLocalPlayer && SettingsManagerScript.UI_type != 2)
        {
            GameCanvasScript._instance.Reveal_UI_Element(0);
        }
        // Clients write the value into the field through the property. The server has already set
        // it, so it skips this.
        if (!isServer)
        {
            NetworkPlayerHealth = change;
        }
        Debug.Log("PlayerScript OnPlayerHealthChange");
    }

    /// <summary>
    /// Clears every open interaction UI first, then tells the server about the death.
    /// </summary>
    public virtual void pl_destroy()
    {
        GameCanvasScript._instance.SwitchQTEScreen(0);
        GetComponentInChildren<FreelookScript>()?.NightVisionGogglesToggle(false);
        GameCanvasScript._instance.SwitchElevatorButtonsUI(false);
        GameCanvasScript._instance.DisableDoorHackUi();
        GameCanvasScript._instance.SwitchDoorPasscodeUI(false);
        GameCanvasScript._instance.InfoDocumentsMenuUI(null);
        CallCmdPlayerDeath(NetworkedGameManagerScript._instance.localLobbyPlayer.netId);
        // Becomes a spectator unless PlayerInfection is on and the player is not Corrupted. In
        // that case CmdPlayerDeath spawns a new game player in its place.
        if (!NetworkedGameManagerScript._instance.PlayerInfection || (NetworkedGameManagerScript._instance.PlayerInfection && Corrupted))
        {
            SwitchToSpectator();
        }
        if (NetworkedGameManagerScript._instance.PlayerInfection)
        {
            // 255 for both ammo values is passed as the empty-HUD value, and an empty array clears
            // the weapon list.
            GameCanvasScript._instance.UpdateWeaponAmmunitionText(255, 255);
            GameCanvasScript._instance.UpdateWeaponsText(new int[0]);
        }
    }

    #region Monster Logic

    /// <summary>
    /// Called on every knockout. It resets the meter to 0.5 for normal players and 0 for Corrupted
    /// ones, and re-arms the one-time revival flag.
    /// </summary>
    public virtual void KnockOutPlayer()
    {
        QTEMonsterTimer = Random.Range(15, 45);
        if (!Corrupted)
        {
            QTESuccessAmount = 0.5f;
        }
        else
        {
            QTESuccessAmount = 0f;
        }
        // lockStates is raised only on the first knockout, so repeated knockouts still need just
        // one RevivePlayer to unlock.
        if (!KnockedOut)
        {
            lockStates++;
            CustomAudioSourceScript.PlayClipAtPoint((AudioClip)Resources.Load("PlayerSounds/kn_pknockedOut"), transform.position, 0.7f);
        }
        KnockedOut = true;
        RevivalOneTimeBoolean = false;
        // With no self-revival lives left, QTE screen 3 is shown instead of 2, and
        // ProceedKnockoutAndSuicideUi gives no gain per tap.
        if (GetComponent<PlayerHumanScript>() && GetComponent<PlayerHumanScript>().selfrevival_lives <= 0)
        {
            GameCanvasScript._instance.SwitchQTEScreen(3);
        }
        else
        {
            GameCanvasScript._instance.SwitchQTEScreen(2);
        }
        playerANIM.SetBool("knockedOut", true);
        freelookscr.GetComponent<Animator>().SetBool("knockedOut", true);
        wpnmgr.HideWeapon();
    }

    public virtual void RevivePlayer()
    {
        // Does nothing unless a lock is held, so a second revive cannot push lockStates below
        // zero.
        if (lockStates > 0)
        {
            wpnmgr.animWeapon = 0;
            lockStates--;
            playerANIM.SetBool("knockedOut", false);
            GameCanvasScript._instance.SwitchQTEScreen(0);
            freelookscr.GetComponent<Animator>().SetBool("knockedOut", false);
            CustomAudioSourceScript.PlayClipAtPoint((AudioClip)Resources.Load("PlayerSounds/kn_gotup"), transform.position, 0.7f);
            // KnockedOut stays true for another 1.1 seconds while the get-up plays.
            // RevivalOneTimeBoolean keeps the meter from running again during that time.
            Invoke("InvokeRevivePlayer", 1.1f);
        }
    }

    void InvokeRevivePlayer()
    {
        KnockedOut = false;
    }

    #endregion

    /// <summary>
    /// Runs on the server. It destroys this avatar and then spawns its replacement at the same
    /// position for the same connection.
    /// </summary>
    [Command]
    void CmdPlayerDeath(uint lobbyId)
    {
        NetworkServer.Destroy(gameObject);
        if (!Corrupted && NetworkedGameManagerScript._instance.PlayerInfection)
        {
            NetworkedGameManagerScript._instance.CreateGamePlayer(transform.position, 100f, connectionToClient);
        }
        else
        {
            NetworkedGameManagerScript._instance.CreateSpectatorPlayer(transform.position, connectionToClient);
        }
        // Looks up the lobby player by the net id the client sent and clears its escaped flag.
        LobbyPlayerScript lobbyPlayer = NetworkIdentity.spawned[lobbyId].GetComponent<LobbyPlayerScript>();
        lobbyPlayer.NetworkEscaped = false;

        // The player list is refreshed only for non-Corrupted deaths.
        if (!Corrupted)
        {
            NetworkedGameManagerScript._instance.CallUpdatePlayerList(true);
        }
    }

    public void SwitchToSpectator()
    {
        // Turns shadows on for every mesh and clears the local player references. The camera
        // rotation is saved so the next avatar's Start can restore it.
        foreach (SkinnedMeshRenderer mesh in meshes)
            mesh.shadowCastingMode = ShadowCastingMode.On;
        NetworkedGameManagerScript._instance.SetLocalGamePlayer(null);
        NetworkedGameManagerScript._instance.savedCamRot = GetComponentInChildren<FreelookScript>().MouseRotation;
        FindObjectOfType<LocalMusicScript>()?.SetPlayer(null);
        GameCanvasScript._instance.UpdateWeaponAmmunitionText(255, 255);
        GameCanvasScript._instance.SwitchSpectatorText(true);
        GameCanvasScript._instance.UpdateWeaponsText(new int[0]);
    }
    #endregion

    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // Touching a collider tagged "Finish" kills the owning player through the normal death
        // path.
        if (hit.collider.tag == "Finish" && isLocalPlayer)
        {
            pl_destroy();
        }
    }

    [Command]
    private void CmdStartSetName(string name)
    {
        NetworkOperativeName = name;
    }

    /// <summary>
    /// Copies the field of view and rendering path from settings onto the player camera. It is
    /// called once in Start for the local player.
    /// </summary>
    public void ApplySettings()
    {
        freelookscr.GetComponent<FreelookScript>().currentFov = SettingsManagerScript.FieldOfView;
        if (SettingsManagerScript.vertexLit)
        {
            freelookscr.GetComponent<Camera>().renderingPath = RenderingPath.VertexLit;
        }
        else
        {
            freelookscr.GetComponent<Camera>().renderingPath = RenderingPath.DeferredShading;
        }
    }

    public void DevVoidKillPlayer()
    {
        // Sends 600 damage to this player's own net id through the normal damage command.
        CallCmdCallHurtPlayer(600f, netId);
    }

    void Awake()
    {
        // Collected in Awake so the arrays exist before any Start call, including the Start of
        // another player that reads charCC.
        meshes = GetComponentsInChildren<SkinnedMeshRenderer>();
        wpnmgr = GetComponentInChildren<WeaponManager>();
    }

    public virtual void Start()
    {
        // Each new player turns off collision with every player already present. Players spawned
        // later do the same, so every pair ends up ignoring each other.
        PlayerScript[] players = FindObjectsOfType<PlayerScript>();
        foreach (PlayerScript player in players)
        {
            Physics.IgnoreCollision(charCC, player.charCC, true);
        }
        // The game modifier is applied one second after spawn rather than at once.
        Invoke("CheckGameMod", 1f);
        if (isLocalPlayer)
        {
            // The owner sends its disco setting to the server, which writes the synced field.
            CallCmdPlayerReady(SettingsManagerScript.discoLightBoolean, NetworkedGameManagerScript._instance.localLobbyPlayer.netId);
            GetComponentInChildren<FreelookScript>().currentMouseRot = NetworkedGameManagerScript._instance.savedCamRot;
            ApplySettings();
            // The synced name is stored as rich text, already wrapped in the lobby colour tag.
            CallCmdStartSetName($"<color=#{NetworkedGameManagerScript._instance.localLobbyPlayer.NicknameColorHTML}>{NetworkedGameManagerScript._instance.localLobbyPlayer.Name}</color>");
            NetworkedGameManagerScript._instance.SetLocalGamePlayer(this);
            // Moves the local player's controller to layer 10. Remote copies keep their own layer.
            charCC.gameObject.layer = 10;
            FindObjectOfType<LocalMusicScript>().SetPlayer(this);
            PauseScript._isPaused = false;
            if (Microphone.devices.Length > 0)
            {
                // Voice uses the first microphone found. With none, deviceName stays null.
                deviceName = Microphone.devices[0];
            }
        }
        else
        {
            // Remote copies turn off their own camera rig, so only the owner renders from this
            // player.
            freelookscr.gameObject.SetActive(false);
        }
        if (materialBody.Length > 0)
        {
            // Reading .material makes a per-renderer instance. Giving that one instance to all
            // renderers makes every body part share it.
            tempMatrlBody = materialBody[0].material;
            foreach (SkinnedMeshRenderer body in materialBody)
            {
                body.material = tempMatrlBody;
            }
        }
        if (materialHead.Length > 0)
        {
            tempMatrlHead = materialHead[0].material;
            foreach (SkinnedMeshRenderer head in materialHead)
            {
                head.material = tempMatrlHead;
            }
        }
    }

    [Command]
    void CmdPlayerReady(bool disco, uint lobbyId)
    {
        // Runs on the server. Setting the synced field sends the disco state to every copy.
        // lobbyId is not read.
        NetworkdiscoLight = disco;
    }

    [Command]
    public void CmdRequestElevator(uint elevator, int floor)
    {
        // Looks up the elevator by its net id among spawned objects and asks it for the floor.
        NetworkIdentity.spawned[elevator].GetComponent<ElevatorScript>().CallElevator(floor);
    }

    private void OnMusicPlayerUrlChanged(string url)
    {
        // Clients store the received URL in the field. The server already holds it.
        if (!isServer)
        {
            NetworkmusicPlayerUrl = url;
        }
    }

    #region Voice Logic
    void BeginTransmitting()
    {
        // Voice cannot start while paused.
        if (PauseScript._isPaused) return;
        ClientTransmittingVoice = true;
        // Records into a looping 900-second, 8000 Hz clip. ProceedVoiceChat reads from it in
        // slices.
        micClip = Microphone.Start(deviceName, true, 900, 8000);
    }

    /// <summary>
    /// True while the microphone is recording. It also drives the HUD voice icon.
    /// </summary>
    private bool ClientTransmittingVoice;
    /// <summary>
    /// Set by Alt plus Voicechat. Recording then continues without holding the key.
    /// </summary>
    private bool VoiceTransmittingToggle;
    string deviceName;
    void ProceedVoiceChat()
    {
        GameCanvasScript._instance.voiceChatIcon.SetActive(ClientTransmittingVoice);
        if (Input.GetButtonDown("Voicechat") && Input.GetKey(KeyCode.LeftAlt) && !PauseScript._isPaused)
        {
           // Alt plus Voicechat flips the toggle and starts recording when it turns on. Turning it
           // off only lets the release check below stop recording.
           VoiceTransmittingToggle = !VoiceTransmittingToggle;
           if (VoiceTransmittingToggle)
           {
               BeginTransmitting();
           }
        }
        if (Input.GetButtonDown("Voicechat") && !ClientTransmittingVoice)
        {
            BeginTransmitting();
        }

        // Voice is sent in batches every 0.25 seconds, about 2000 samples at 8000 Hz.
        timerToSend += Time.deltaTime;
        if (timerToSend > 0.25f)
        {
            timerToSend = 0;

            if (ClientTransmittingVoice)
            {
                // Samples recorded since the last send. When the microphone position is not ahead
                // of lastPosit, nothing is sent this round.
                int micSamples = Microphone.GetPosition(deviceName) - lastPosit;
                if (micSamples > 0)
                {
                    float[] samples = new float[micSamples * micClip.channels];
                    micClip.GetData(samples, lastPosit);
                    
                    // Keeps only the first channel of the interleaved data. With 2 channels and
                    // 2000 frames, 4000 values become 2000 by taking every second one.
                    float[] spData = new float[micSamples];
                    int index = 0;
                    while (index < samples.Length)
                    {
                        System.Array.Copy(samples, index, spData, index / micClip.channels, 1);
                        index += micClip.channels;
                    }

                    // The position is read again after sending, so the next batch starts where
                    // this one ended.
                    CallCmdSendVoiceBytes(FloatToBytes(spData), netId);
                    lastPosit = Microphone.GetPosition(deviceName);
                }

                // Recording stops only when the key is up and the toggle is off. The clip is then
                // destroyed and the read position reset.
                if (!Input.GetButton("Voicechat") && !VoiceTransmittingToggle)
                {
                    ClientTransmittingVoice = false;
                    Microphone.End(deviceName);
                    Destroy(micClip);
                    lastPosit = 1;
                }
            }
        }
    }

    /// <summary>
    /// Microphone sample position up to which audio has already been sent.
    /// </summary>
    int lastPosit = 0;
    float timerToSend = 0;
    /// <summary>
    /// Packs each float into 4 bytes with BitConverter in machine byte order. 2000 samples become
    /// 8000 bytes.
    /// </summary>
    byte[] FloatToBytes(float[] flts)
    {
        byte[] bytes = new byte[flts.Length * 4];
        int index = 0;
        foreach (float flt in flts)
        {
            System.Array.Copy(System.BitConverter.GetBytes(flt), 0, bytes, index, 4);
            index += 4;
        }
        return bytes;
    }

    /// <summary>
    /// Reverses FloatToBytes: every 4 bytes become one float, so 8000 bytes give 2000 samples.
    /// </summary>
    float[] BytesToFloat(byte[] bytes)
    {
        float[] floats = new float[bytes.Length / 4];
        for (int i = 0; i < bytes.Length; i += 4)
        {
            floats[i / 4] = System.BitConverter.ToSingle(bytes, i);
        }
        return floats;
    }

    AudioClip micClip;
    /// <summary>
    /// Runs on the server. It relays the audio on channel 3 with this object's own netId and
    /// ignores the id argument.
    /// </summary>
    [Command(channel = 3)]
    void CmdSendVoiceBytes(byte[] bytes, uint id)
    {
        CallRpcReceiveVoiceBytes(bytes, netId);
    }

    [ClientRpc(channel = 3)]
    void RpcReceiveVoiceBytes(byte[] bytes, uint id)
    {
        // Only the copy whose netId matches plays the audio, from its own playerVoice source.
        if (netId == id)
        {
            float[] floats = BytesToFloat(bytes);
            // Rebuilds a mono 8000 Hz clip to match the sender's format, plays it once, and
            // destroys it when it has played through.
            AudioClip ac = AudioClip.Create("mic", floats.Length, 1, 8000, false);
            ac.SetData(floats, 0);
            playerVoice.PlayOneShot(ac);
            Destroy(ac, ac.length);
        }
    }
    #endregion

    #region Disaster Area Gamemodes
    /// <summary>
    /// Applies the game modifier. Speed changes only the local player, and the other modifiers act
    /// only on copies that are not local.
    /// </summary>
    public void CheckGameMod()
    {
        if (isLocalPlayer)
        {
            if (NetworkedGameManagerScript._instance.gamemod == NetworkedGameManagerScript.GameModificator.FastPlayers)
            {
                SpeedMultiplier = 1.5f;
            }
        }
        else
        {
            switch (NetworkedGameManagerScript._instance.gamemod)
            {
                case NetworkedGameManagerScript.GameModificator.GodModeMonsters:
                    {
                        // Only the server sets a Corrupted player's health to infinity.
                        if (isServer && Corrupted) NetworkPlayerHealth = Mathf.Infinity;
                        break;
                    }
                case NetworkedGameManagerScript.GameModificator.InvisibleMonsters:
                    {
                        // Returns early so normal players stay visible. Only Corrupted copies have
                        // their meshes hidden.
                        if (!Corrupted) return;
                        foreach (SkinnedMeshRenderer mesh in meshes)
                            mesh.enabled = false;
                        break;
                    }
                case NetworkedGameManagerScript.GameModificator.RandomKill:
                    {
                        // Sets the health of remote normal players to 1.
                        if (!Corrupted) NetworkPlayerHealth = 1;
                        break;
                    }
            }
        }
    }

    [Command]
    void CmdSpecialPlayerSetHealth(int amount)
    {
        // Runs on the server. Used by revival to set health to the rolled value.
        NetworkPlayerHealth = amount;
    }
    #endregion

    public void RequestSendSound(int clip)
    {
        // The owner plays the clip at once, then asks the server to send it on.
        wpnSource.PlayOneShot(wpnClips[clip]);
        CallCmdSendSound(clip);
    }

    [Command]
    void CmdSendSound(int clip)
    {
        // Sends this object's own net id so each client can find the right player.
        CallRpcReceivePlaySound(clip, GetComponent<NetworkIdentity>().netId);
    }

    [ClientRpc]
    void RpcReceivePlaySound(int clip, uint netId)
    {
        // Resolves the player by net id and lets PlaySound skip the owner, which has already
        // played it.
        NetworkIdentity.spawned[netId].GetComponent<PlayerScript>().PlaySound(clip);
    }

    public virtual void PlaySound(int clip)
    {
        if (!isLocalPlayer)
        {
            wpnSource.PlayOneShot(wpnClips[clip]);
        }
    }

    public void ProceedGravity()
    {
        if (charCC.isGrounded)
        {
            // On the ground the downward speed equals the current move speed, which keeps the
            // controller pressed onto slopes.
            movement.y = -_currentSpeed;
        }
        else
        {
            movement.y -= gravity * Time.deltaTime;
        }
    }

    void ProceedMovementAndRotation()
    {
        if (charCC.isGrounded)
        {
            if (!PauseScript._isPaused && lockStates <= 0)
            {
                #region Movement
                // Combines input into a world direction relative to facing. Clamping keeps
                // diagonal input from going faster than _currentSpeed.
                localMovement = (Input.GetAxis("Vertical") * transform.forward + Input.GetAxis("Horizontal") * transform.right) * _currentSpeed;
                localMovement = Vector3.ClampMagnitude(localMovement, _currentSpeed);
                movement.x = localMovement.x;
                movement.z = localMovement.z;
                #endregion
                // The animator gets 1 for running and 0.5 for walking. PlayerSpeedA uses the
                // vertical axis when it is non-zero and the horizontal axis otherwise.
                float animSpeed = isRunning ? 1 : 0.5f;
                playerANIM.SetFloat("PlayerSpeedX", Input.GetAxisRaw("Horizontal") * animSpeed);
                playerANIM.SetFloat("PlayerSpeedZ", Input.GetAxisRaw("Vertical") * animSpeed);
                playerANIM.SetFloat("PlayerSpeedA", Input.GetAxisRaw("Vertical") != 0 ? Input.GetAxisRaw("Vertical") * animSpeed : Input.GetAxisRaw("Horizontal") * animSpeed);
            }
            else
            {
                playerANIM.SetFloat("PlayerSpeed", 0);
            }
        }
        // Checked even in mid-air, so a lock or pause also stops horizontal drift while falling.
        if (PauseScript._isPaused || lockStates > 0)
        {
            movement.x = 0;
            movement.z = 0;
        }
        charCC.Move(movement * Time.deltaTime);
        // The body always faces the camera's yaw, even while locked.
        transform.rotation = Quaternion.Euler(0, freelookscr.MouseRotation.y, 0);
    }
    /// <summary>
    /// Set once the meter has triggered a revival, so the QTE block stops running during the
    /// 1.1-second get-up. KnockOutPlayer clears it.
    /// </summary>
    bool RevivalOneTimeBoolean = false;
    void ProceedKnockoutAndSuicideUi()
    {
        // Runs only while knocked out and before a revival has been triggered.
        if (KnockedOut && !RevivalOneTimeBoolean)
        {
            #region qte tap
            if (Input.GetButtonDown("Fire1"))
            {
                if (Corrupted)
                {
                    // Corrupted taps add a flat 0.01. Normal taps add 0.5 × QTEDifficulty, and
                    // only while self-revival lives remain.
                    QTESuccessAmount += 0.01f;
                }
                else
                {
                    if (GetComponent<PlayerHumanScript>().selfrevival_lives > 0)
                        QTESuccessAmount += (0.50f * QTEDifficulty);
                }
            }
            if (!Corrupted)
            {
                // Holding AimDownSights slows the drain from 0.05 to 0.02 per second. From 0.5
                // with no taps, death comes after 10 seconds, or 25 seconds while aiming.
                var QTESuccessAmountDropSpeed = Input.GetButton("AimDownSights") ? 0.02f : 0.05f;
                if (QTESuccessAmount > 0f)
                {
                    QTESuccessAmount -= Time.deltaTime * QTESuccessAmountDropSpeed;
                }
                if (QTESuccessAmount >= 1f)
                {
                    RevivalOneTimeBoolean = true;
                    // The integer Random.Range leaves out its upper bound, so the new health is 5
                    // to 9.
                    CallCmdSpecialPlayerSetHealth(Random.Range(5, 10));
                    RevivePlayer();
                    if (GetComponent<PlayerHumanScript>().ModelSkin == (int)PlayerHumanScript.PlayerModel.Mouse)
                    {
                        QTEDifficulty /= 1.50f;
                    }
                    else
                    {
                        QTEDifficulty /= 2.00f;
                    }
                    if (GetComponent<PlayerHumanScript>().ModelSkin == (int)PlayerHumanScript.PlayerModel.Hare)
                    {
                        AdrenalinePump = 5;
                    }
                }
            }
            else
            {
                // Corrupted players fill by themselves at 0.013 per second, about 77 seconds from
                // 0 without taps. They then revive with 130 to 449 health.
                if (QTESuccessAmount < 1f)
                {
                    QTESuccessAmount += Time.deltaTime * 0.013f;
                }
                else
                {
                    RevivalOneTimeBoolean = true;
                    CallCmdSpecialPlayerSetHealth(Random.Range(130, 450));
                    RevivePlayer();
                }
            }
            // A Corrupted meter starting at 0 has already gained a little this frame, so this
            // check does not kill it straight away.
            if (QTESuccessAmount <= 0f)
            {
                pl_destroy();
            }
            GameCanvasScript._instance.QTEFillMeterSet(QTESuccessAmount);
            #endregion
        }
    }

    void ProceedDebug()
    {
        // Every debug key combination needs CheatMode.
        if (!SettingsManagerScript.CheatMode)
            return;
        if (Input.GetKeyDown(KeyCode.F7) && Input.GetKey(KeyCode.L))
        {
            // F7 with L deals 11 damage to self. F7 with K deals -11, which heals.
            CallCmdCallHurtPlayer(11, netId);
        }
        if (Input.GetKeyDown(KeyCode.F7) && Input.GetKey(KeyCode.K))
        {
            CallCmdCallHurtPlayer(-11, netId);
        }
        if (Input.GetKeyDown(KeyCode.F10) && Input.GetKey(KeyCode.F7))
        {
            RevivePlayer();
        }
        if (Input.GetKeyDown(KeyCode.F5) && Input.GetKey(KeyCode.L))
        {
            // F5 with L saves the position to PlayerPrefs. F10 with L loads it back.
            PlayerPrefs.SetFloat("PlayerX", transform.position.x);
            PlayerPrefs.SetFloat("PlayerY", transform.position.y);
            PlayerPrefs.SetFloat("PlayerZ", transform.position.z);
            PlayerPrefs.Save();
        }
        if (Input.GetKeyDown(KeyCode.F10) && Input.GetKey(KeyCode.L))
        {
            transform.position = new Vector3(PlayerPrefs.GetFloat("PlayerX"), PlayerPrefs.GetFloat("PlayerY"), PlayerPrefs.GetFloat("PlayerZ"));
        }
        if (Input.GetKeyDown(KeyCode.F9) && Input.GetKey(KeyCode.F7))
        {
            // F9 with F7 moves forward 3 units. F10 with K moves to a network start position.
            transform.Translate(transform.forward * 3f);
        }
        if (Input.GetKeyDown(KeyCode.F10) && Input.GetKey(KeyCode.K))
        {
            transform.position = LobbyNetworkManagerScript._instance.GetStartPosition().position;
        }
    }

    void ProceedRunning()
    {
        if (StaminaCoolDownTimer > 0)
        {
            StaminaCoolDownTimer -= Time.deltaTime;
        }
        if (StaminaLeft < 100)
        {
            // Refills at 7 per second when not sprinting or when nearly still. An empty bar takes
            // about 14 seconds to fill.
            if (isRunning == false || charCC.velocity.magnitude <= 0.1f) StaminaLeft += Time.deltaTime * 7;
        }
        if (isRunning && !Corrupted)
        {
            // Stamina drains only while actually moving and without adrenaline. At 5 per second a
            // full bar lasts 20 seconds.
            if (charCC.velocity.magnitude > 0.1f && AdrenalinePump <= 0)
            {
                if (SettingsManagerScript.ExtraTraining)
                {
                    StaminaLeft -= Time.deltaTime * 2.5f;
                }
                else
                {
                    StaminaLeft -= Time.deltaTime * 5;
                }
            }
        }
        if (Input.GetButtonDown("Sprint") && StaminaCoolDownTimer <= 0)
        {
            isRunning = true;
        }
        // Running out forces walking and starts a 3-second cooldown. Corrupted players can sprint
        // without limit.
        if (Input.GetButtonUp("Sprint") || (StaminaLeft <= 0 && !Corrupted))
        {
            isRunning = false;
            if (StaminaLeft <= 0)
            {
                StaminaCoolDownTimer = 3;
            }
        }
        if (isRunning)
        {
            if (AdrenalinePump > 0)
            {
                // Adrenaline comes first (4 × 1.2 = 4.8), then the Hare skin (4.4), then the
                // modifier (4 or 6). The Hare and adrenaline speeds ignore SpeedMultiplier.
                _currentSpeed = RunSpeed * 1.2f;
            }
            else if (GetComponent<PlayerHumanScript>()?.ModelSkin == (int)PlayerHumanScript.PlayerModel.Hare)
            {
                _currentSpeed = RunSpeed * 1.1f;
            }
            else
            {
                _currentSpeed = RunSpeed * SpeedMultiplier;
            }
        }
        else
        {
            _currentSpeed = WalkSpeed * SpeedMultiplier;
        }
    }

    public virtual void Update()
    {
        // Input, stamina, voice, QTE, debug and sky checks run only on the owning client.
        if (isLocalPlayer)
        {
            ProceedMovementAndRotation();
            #region Cosmetic
            ProceedRunning();
            if (NetworkedGameManagerScript._instance.VoiceChat)
            {
                ProceedVoiceChat();
            }
            #endregion
            #region Interact
            ProceedKnockoutAndSuicideUi();
            #endregion
            #region Developer
            ProceedDebug();
            #endregion
            CheckForCamSky();
            if (AdrenalinePump > 0)
            {
                AdrenalinePump -= Time.deltaTime;
            }
            YRotationCube.rotation = Quaternion.Euler(freelookscr.MouseRotation.x, freelookscr.MouseRotation.y, 0f);
        }
        else if (lockStates > 0)
        {
            playerANIM.SetFloat("PlayerSpeed", 0);
        }
        // Sway eases back to zero on every copy over about 0.18 seconds.
        if (hurtSwayVector.magnitude > 0f)
        {
            hurtSwayVector = Vector3.SmoothDamp(hurtSwayVector, Vector3.zero, ref hurtSwayVectorVelocity, 0.18f);
        }
        if (NetworkedGameManagerScript._instance.localGamePlayer != null)
        {
            float distSqr = (playerVoice.transform.position - NetworkedGameManagerScript._instance.localGamePlayer.transform.position).sqrMagnitude;
            // Full volume up to a squared distance of 400 (20 units), then falling in a straight
            // line to zero at 800. A squared distance of 600 gives 0.5.
            playerVoice.volume = distSqr <= 400f ? 1f : (800f - distSqr) / 400f;
        }
    }

    void CheckForCamSky()
    {
        // Below y = -20 the player counts as underground. The flag makes the render settings
        // change only when the player crosses that line.
        if (transform.position.y < -20)
        {
            if (!skyboxUnderground)
            {
                Debug.Log("skyboxUnderground = true");
                skyboxUnderground = true;
                // Underground uses a short 65-unit draw distance with fog and a dark skybox. The
                // surface uses 1000 units, no fog and exposure 1.8.
                GetComponentInChildren<Camera>().farClipPlane = 65;
                RenderSettings.fog = true;
                RenderSettings.skybox.SetFloat("_Exposure", 0f);
            }
        }
        else
        {
            if (skyboxUnderground)
            {
                Debug.Log("skyboxUnderground = false");
                skyboxUnderground = false;
                GetComponentInChildren<Camera>().farClipPlane = 1000;
                RenderSettings.fog = false;
                RenderSettings.skybox.SetFloat("_Exposure", 1.8f);
            }
        }
    }

    /// <summary>
    /// Pushes the camera's shock, stun and sway effects to full through FreelookScript.
    /// </summary>
    public virtual void StunPlayer()
    {
        freelookscr.ShockValue = 1f;
        freelookscr.StunValue = 1f;
        freelookscr.HurtSwayAdd(60f);
    }

    [Command]
    public void CmdMonsterHurtDoor(float dmg, uint door)
    {
        // Runs on the server. It looks up the door by its net id and applies the damage.
        NetworkIdentity.spawned[door].GetComponent<DoorScript>().HurtDoor(dmg);
    }

    [Command]
    public void CmdCallHurtPlayer(float dmg, uint player)
    {
        // The skin checks read the sender's own object, while the damage goes to the player given
        // by net id.
        if (GetComponent<PlayerHumanScript>() && GetComponent<PlayerHumanScript>().ModelSkin == (int)PlayerHumanScript.PlayerModel.Dog)
        {
            // For Dog, healing is capped so health cannot rise above 100. At 90 health, -20
            // becomes -10. Positive damage is then cut, so 20 becomes 15.
            if (PlayerHealth - dmg > 100)
            {
                dmg = PlayerHealth - 100f;
            }
            if (dmg > 0) dmg *= 0.75f;
        }
        if (GetComponent<PlayerHumanScript>() && GetComponent<PlayerHumanScript>().ModelSkin == (int)PlayerHumanScript.PlayerModel.Fox && dmg > 0)
        {
            // For Fox, positive damage is raised: 20 becomes 23.
            dmg *= 1.15f;
        }
        NetworkedGameManagerScript._instance.HurtPlayer(dmg, player);
    }

    [Command]
    public void CmdCallBoostPlayer(float adr, uint player)
    {
        // Runs on the server and sends the boost to every client.
        CallRpcReceiveBoostFromPlayer(adr, player);
    }

    [ClientRpc]
    public void RpcReceiveBoostFromPlayer(float adr, uint player)
    {
        PlayerScript boostedPlayer = NetworkIdentity.spawned[player].GetComponent<PlayerScript>();
        // Every client adds the adrenaline to its copy of the target. Only the owner's Update acts
        // on it.
        boostedPlayer.AdrenalinePump += adr;
        if (boostedPlayer.KnockedOut && boostedPlayer.GetComponent<PlayerHumanScript>().ModelSkin != (int)PlayerHumanScript.PlayerModel.Hare)
        {
            // For a knocked-out target that is not a Hare, a meter of 2 makes the owner's next QTE
            // check revive at once.
            boostedPlayer.QTESuccessAmount = 2;
        }
    }

    private void OnDestroy()
    {
    }

    void LateUpdate()
    {
        // Turns the camera pitch from 0–360 into a signed angle: 30 stays 30 and 350 becomes -10.
        float angleX = (YRotationCube.localRotation.eulerAngles.x < 90) ? YRotationCube.localRotation.eulerAngles.x : -(360 - YRotationCube.localRotation.eulerAngles.x);
        if (!isLocalPlayer)
        {
            // Remote copies bend their bones only while alive. The owner always bends its own.
            if (PlayerHealth > 0)
            {
                foreach (Transform bone in SyncBones)
                {
                    // Runs after animation, so each bone adds its share of pitch on top of the
                    // animated pose. -10 over two bones gives -5 each.
                    bone.localRotation *= Quaternion.Euler(new Vector3(0f, angleX / SyncBones.Length, 0f) + hurtSwayVector);
                }
            }
        }
        else
        {
            foreach (Transform bone in SyncBones)
            {
                bone.localRotation *= Quaternion.Euler(new Vector3(0f, angleX / SyncBones.Length, 0f) + hurtSwayVector);
            }
        }
    }

    /// <summary>
    /// Extra bone rotation set from outside this class and eased back to zero in Update.
    /// </summary>
    [HideInInspector] public Vector3 hurtSwayVector;
    Vector3 hurtSwayVectorVelocity;

    /// <summary>
    /// Registers every Cmd and Rpc handler under its method name. The names must match the strings
    /// passed to SendCommandInternal and SendRPCInternal.
    /// </summary>
    static PlayerScript()
    {
        RegisterCommandDelegate(typeof(PlayerScript), "CmdSendMessage", InvokeCmdCmdSendMessage);
        RegisterCommandDelegate(typeof(PlayerScript), "CmdPlayerDeath", InvokeCmdCmdPlayerDeath);
        RegisterCommandDelegate(typeof(PlayerScript), "CmdStartSetName", InvokeCmdCmdStartSetName);
        RegisterCommandDelegate(typeof(PlayerScript), "CmdPlayerReady", InvokeCmdCmdPlayerReady);
        RegisterCommandDelegate(typeof(PlayerScript), "CmdRequestElevator", InvokeCmdCmdRequestElevator);
        RegisterCommandDelegate(typeof(PlayerScript), "CmdSendVoiceBytes", InvokeCmdCmdSendVoiceBytes);
        RegisterCommandDelegate(typeof(PlayerScript), "CmdSpecialPlayerSetHealth", InvokeCmdCmdSpecialPlayerSetHealth);
        RegisterCommandDelegate(typeof(PlayerScript), "CmdSendSound", InvokeCmdCmdSendSound);
        RegisterCommandDelegate(typeof(PlayerScript), "CmdMonsterHurtDoor", InvokeCmdCmdMonsterHurtDoor);
        RegisterCommandDelegate(typeof(PlayerScript), "CmdCallHurtPlayer", InvokeCmdCmdCallHurtPlayer);
        RegisterCommandDelegate(typeof(PlayerScript), "CmdCallBoostPlayer", InvokeCmdCmdCallBoostPlayer);
        RegisterRpcDelegate(typeof(PlayerScript), "RpcReceiveVoiceBytes", InvokeRpcRpcReceiveVoiceBytes);
        RegisterRpcDelegate(typeof(PlayerScript), "RpcReceivePlaySound", InvokeRpcRpcReceivePlaySound);
        RegisterRpcDelegate(typeof(PlayerScript), "RpcReceiveBoostFromPlayer", InvokeRpcRpcReceiveBoostFromPlayer);
    }

    public string NetworkOperativeName
    {
        get
        {
            return OperativeName;
        }
        [param: In]
        set
        {
            // Dirty bit 1 marks the name for the next delta in OnSerialize.
            SetSyncVar(value, ref OperativeName, 1uL);
        }
    }

    public float NetworkPlayerHealth
    {
        get
        {
            return PlayerHealth;
        }
        [param: In]
        set
        {
            // On the host there is no deserialize step, so the setter runs the hook itself. The
            // guard stops the hook from running again when it writes this property.
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                OnPlayerHealthChange(value);
                base.syncVarHookGuard = false;
            }
            // Bit 2 marks health as changed. The hook has already run, so it still saw the old
            // value.
            SetSyncVar(value, ref PlayerHealth, 2uL);
        }
    }

    public bool NetworkdiscoLight
    {
        get
        {
            return discoLight;
        }
        [param: In]
        set
        {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                OnDiscoLightChange(value);
                base.syncVarHookGuard = false;
            }
            // Bit 4 is the disco light.
            SetSyncVar(value, ref discoLight, 4uL);
        }
    }

    public string NetworkmusicPlayerUrl
    {
        get
        {
            return musicPlayerUrl;
        }
        [param: In]
        set
        {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                OnMusicPlayerUrlChanged(value);
                base.syncVarHookGuard = false;
            }
            // Bit 8 is the music URL.
            SetSyncVar(value, ref musicPlayerUrl, 8uL);
        }
    }

    protected static void InvokeCmdCmdSendMessage(NetworkBehaviour obj, NetworkReader reader)
    {
        // Commands are handled only while the server is active. Otherwise an error is logged and
        // nothing runs.
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSendMessage called on client.");
        }
        else
        {
            ((PlayerScript)obj).CmdSendMessage(reader.ReadString(), reader.ReadString(), reader.ReadString());
        }
    }

    protected static void InvokeCmdCmdPlayerDeath(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdPlayerDeath called on client.");
        }
        else
        {
            ((PlayerScript)obj).CmdPlayerDeath(reader.ReadPackedUInt32());
        }
    }

    protected static void InvokeCmdCmdStartSetName(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdStartSetName called on client.");
        }
        else
        {
            ((PlayerScript)obj).CmdStartSetName(reader.ReadString());
        }
    }

    protected static void InvokeCmdCmdPlayerReady(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdPlayerReady called on client.");
        }
        else
        {
            ((PlayerScript)obj).CmdPlayerReady(reader.ReadBoolean(), reader.ReadPackedUInt32());
        }
    }

    protected static void InvokeCmdCmdRequestElevator(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestElevator called on client.");
        }
        else
        {
            ((PlayerScript)obj).CmdRequestElevator(reader.ReadPackedUInt32(), reader.ReadPackedInt32());
        }
    }

    protected static void InvokeCmdCmdSendVoiceBytes(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSendVoiceBytes called on client.");
        }
        else
        {
            ((PlayerScript)obj).CmdSendVoiceBytes(reader.ReadBytesAndSize(), reader.ReadPackedUInt32());
        }
    }

    protected static void InvokeCmdCmdSpecialPlayerSetHealth(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSpecialPlayerSetHealth called on client.");
        }
        else
        {
            ((PlayerScript)obj).CmdSpecialPlayerSetHealth(reader.ReadPackedInt32());
        }
    }

    protected static void InvokeCmdCmdSendSound(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSendSound called on client.");
        }
        else
        {
            ((PlayerScript)obj).CmdSendSound(reader.ReadPackedInt32());
        }
    }

    protected static void InvokeCmdCmdMonsterHurtDoor(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdMonsterHurtDoor called on client.");
        }
        else
        {
            ((PlayerScript)obj).CmdMonsterHurtDoor(reader.ReadSingle(), reader.ReadPackedUInt32());
        }
    }

    protected static void InvokeCmdCmdCallHurtPlayer(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdCallHurtPlayer called on client.");
        }
        else
        {
            ((PlayerScript)obj).CmdCallHurtPlayer(reader.ReadSingle(), reader.ReadPackedUInt32());
        }
    }

    protected static void InvokeCmdCmdCallBoostPlayer(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdCallBoostPlayer called on client.");
        }
        else
        {
            ((PlayerScript)obj).CmdCallBoostPlayer(reader.ReadSingle(), reader.ReadPackedUInt32());
        }
    }

    public void CallCmdSendMessage(string text, string nick, string color)
    {
        // On the server the command runs directly. Otherwise the arguments are written in order
        // and sent on channel 0.
        if (base.isServer)
        {
            CmdSendMessage(text, nick, color);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(text);
        writer.Write(nick);
        writer.Write(color);
        // The name string must match the one registered in the static constructor.
        SendCommandInternal(typeof(PlayerScript), "CmdSendMessage", writer, 0);
    }

    public void CallCmdPlayerDeath(uint lobbyId)
    {
        if (base.isServer)
        {
            CmdPlayerDeath(lobbyId);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.WritePackedUInt32(lobbyId);
        SendCommandInternal(typeof(PlayerScript), "CmdPlayerDeath", writer, 0);
    }

    public void CallCmdStartSetName(string name)
    {
        if (base.isServer)
        {
            CmdStartSetName(name);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(name);
        SendCommandInternal(typeof(PlayerScript), "CmdStartSetName", writer, 0);
    }

    public void CallCmdPlayerReady(bool disco, uint lobbyId)
    {
        if (base.isServer)
        {
            CmdPlayerReady(disco, lobbyId);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(disco);
        writer.WritePackedUInt32(lobbyId);
        SendCommandInternal(typeof(PlayerScript), "CmdPlayerReady", writer, 0);
    }

    public void CallCmdRequestElevator(uint elevator, int floor)
    {
        if (base.isServer)
        {
            CmdRequestElevator(elevator, floor);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.WritePackedUInt32(elevator);
        writer.WritePackedInt32(floor);
        SendCommandInternal(typeof(PlayerScript), "CmdRequestElevator", writer, 0);
    }

    public void CallCmdSendVoiceBytes(byte[] bytes, uint id)
    {
        if (base.isServer)
        {
            CmdSendVoiceBytes(bytes, id);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.WriteBytesAndSize(bytes);
        writer.WritePackedUInt32(id);
        // Voice goes on channel 3, the channel given in the Command attribute, apart from the
        // other commands.
        SendCommandInternal(typeof(PlayerScript), "CmdSendVoiceBytes", writer, 3);
    }

    public void CallCmdSpecialPlayerSetHealth(int amount)
    {
        if (base.isServer)
        {
            CmdSpecialPlayerSetHealth(amount);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.WritePackedInt32(amount);
        SendCommandInternal(typeof(PlayerScript), "CmdSpecialPlayerSetHealth", writer, 0);
    }

    public void CallCmdSendSound(int clip)
    {
        if (base.isServer)
        {
            CmdSendSound(clip);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.WritePackedInt32(clip);
        SendCommandInternal(typeof(PlayerScript), "CmdSendSound", writer, 0);
    }

    public void CallCmdMonsterHurtDoor(float dmg, uint door)
    {
        if (base.isServer)
        {
            CmdMonsterHurtDoor(dmg, door);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(dmg);
        writer.WritePackedUInt32(door);
        SendCommandInternal(typeof(PlayerScript), "CmdMonsterHurtDoor", writer, 0);
    }

    public void CallCmdCallHurtPlayer(float dmg, uint player)
    {
        if (base.isServer)
        {
            CmdCallHurtPlayer(dmg, player);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(dmg);
        writer.WritePackedUInt32(player);
        SendCommandInternal(typeof(PlayerScript), "CmdCallHurtPlayer", writer, 0);
    }

    public void CallCmdCallBoostPlayer(float adr, uint player)
    {
        if (base.isServer)
        {
            CmdCallBoostPlayer(adr, player);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(adr);
        writer.WritePackedUInt32(player);
        SendCommandInternal(typeof(PlayerScript), "CmdCallBoostPlayer", writer, 0);
    }

    protected static void InvokeRpcRpcReceiveVoiceBytes(NetworkBehaviour obj, NetworkReader reader)
    {
        // RPCs run only where a client is active. A server without a client logs an error.
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcReceiveVoiceBytes called on server.");
        }
        else
        {
            ((PlayerScript)obj).RpcReceiveVoiceBytes(reader.ReadBytesAndSize(), reader.ReadPackedUInt32());
        }
    }

    protected static void InvokeRpcRpcReceivePlaySound(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcReceivePlaySound called on server.");
        }
        else
        {
            ((PlayerScript)obj).RpcReceivePlaySound(reader.ReadPackedInt32(), reader.ReadPackedUInt32());
        }
    }

    protected static void InvokeRpcRpcReceiveBoostFromPlayer(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcReceiveBoostFromPlayer called on server.");
        }
        else
        {
            ((PlayerScript)obj).RpcReceiveBoostFromPlayer(reader.ReadSingle(), reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// Sent from the server to all clients on the voice channel 3.
    /// </summary>
    public void CallRpcReceiveVoiceBytes(byte[] bytes, uint id)
    {
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.WriteBytesAndSize(bytes);
        writer.WritePackedUInt32(id);
        SendRPCInternal(typeof(PlayerScript), "RpcReceiveVoiceBytes", writer, 3);
    }

    public void CallRpcReceivePlaySound(int clip, uint netId)
    {
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.WritePackedInt32(clip);
        writer.WritePackedUInt32(netId);
        SendRPCInternal(typeof(PlayerScript), "RpcReceivePlaySound", writer, 0);
    }

    public void CallRpcReceiveBoostFromPlayer(float adr, uint player)
    {
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(adr);
        writer.WritePackedUInt32(player);
        SendRPCInternal(typeof(PlayerScript), "RpcReceiveBoostFromPlayer", writer, 0);
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool result = base.OnSerialize(writer, forceAll);
        // A full write sends all four values in fixed order. OnDeserialize reads them back in the
        // same order.
        if (forceAll)
        {
            writer.Write(OperativeName);
            writer.Write(PlayerHealth);
            writer.Write(discoLight);
            writer.Write(musicPlayerUrl);
            return true;
        }
        // A delta write starts with the dirty mask, then only the flagged values in bit order 1,
        // 2, 4, 8. The result is true if any were written.
        writer.WritePackedUInt64(base.syncVarDirtyBits);
        if ((base.syncVarDirtyBits & 1L) != 0L)
        {
            writer.Write(OperativeName);
            result = true;
        }
        if ((base.syncVarDirtyBits & 2L) != 0L)
        {
            writer.Write(PlayerHealth);
            result = true;
        }
        if ((base.syncVarDirtyBits & 4L) != 0L)
        {
            writer.Write(discoLight);
            result = true;
        }
        if ((base.syncVarDirtyBits & 8L) != 0L)
        {
            writer.Write(musicPlayerUrl);
            result = true;
        }
        return result;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
        // The first snapshot sets every value and calls the hooks for health, disco light and
        // music URL, so a new client gets the current state.
        if (initialState)
        {
            string networkOperativeName = reader.ReadString();
            NetworkOperativeName = networkOperativeName;
            float networkPlayerHealth = reader.ReadSingle();
            OnPlayerHealthChange(networkPlayerHealth);
            NetworkPlayerHealth = networkPlayerHealth;
            bool networkDiscoLight = reader.ReadBoolean();
            OnDiscoLightChange(networkDiscoLight);
            NetworkdiscoLight = networkDiscoLight;
            string networkMusicPlayerUrl = reader.ReadString();
            OnMusicPlayerUrlChanged(networkMusicPlayerUrl);
            NetworkmusicPlayerUrl = networkMusicPlayerUrl;
            return;
        }
        // Reads the sender's mask and then only the flagged values, in the order OnSerialize wrote
        // them.
        long num = (long)reader.ReadPackedUInt64();
        if ((num & 1L) != 0L)
        {
            string networkOperativeName2 = reader.ReadString();
            NetworkOperativeName = networkOperativeName2;
        }
        if ((num & 2L) != 0L)
        {
            float networkPlayerHealth2 = reader.ReadSingle();
            OnPlayerHealthChange(networkPlayerHealth2);
            NetworkPlayerHealth = networkPlayerHealth2;
        }
        if ((num & 4L) != 0L)
        {
            bool networkDiscoLight2 = reader.ReadBoolean();
            OnDiscoLightChange(networkDiscoLight2);
            NetworkdiscoLight = networkDiscoLight2;
        }
        if ((num & 8L) != 0L)
        {
            string networkMusicPlayerUrl2 = reader.ReadString();
            OnMusicPlayerUrlChanged(networkMusicPlayerUrl2);
            NetworkmusicPlayerUrl = networkMusicPlayerUrl2;
        }
    }
}

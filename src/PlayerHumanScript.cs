/*
 * Human player on the Mirror network, built on PlayerScript. On the local player, Start sends the
 * chosen class, model and sunglasses to the server and builds that class's weapon loadout. Update
 * watches MentalHealth to begin the suicidal-influence sequence. Gameplay actions go through
 * paired members: a CallCmd method either runs the command directly on the server or writes its
 * arguments and sends them, and the matching InvokeCmd reads them back in the same order.
 * ClientRpc methods work the same way in the other direction. Three SyncVars are written through
 * Network properties that set dirty bits 0x10, 0x20 and 0x40, which OnSerialize and OnDeserialize
 * then read.
 */
using Mirror;
using System.Runtime.InteropServices;
using UnityEngine;

public class PlayerHumanScript : PlayerScript
{
    /// <summary>
    /// The order of PlayerClass must match the loadouts array in ApplyLoadout. Recon is 0 and picks
    /// reconLoadout; Commando is 3 and picks commandoLoadout.
    /// </summary>
    public enum PlayerClass { Recon, Assault, Medic, Commando }
    public enum PlayerModel { Cat, Dog, Hare, Fox, Mouse, Raccoon, Hazard }

    [System.Serializable]
    public class LoadoutWeapon
    {
        public int weaponId;
        public int inventorySlot;
        public int ammoOut;
    }

    [SyncVar]
    public int ModelSkin;
    [SyncVar]
    public PlayerClass currentClass;
    /// <summary>
    /// Its hook, OnSunglassesChange, shows or hides sunglassesObj on each instance.
    /// </summary>
    [SyncVar(hook = "OnSunglassesChange"), HideInInspector] bool sunglasses = false;
    /// <summary>
    /// Set to 3 at start when SelfRevivals is on, otherwise 0. RevivePlayer takes one away each
    /// time a knocked-out player is revived.
    /// </summary>
    [HideInInspector] public int selfrevival_lives;
    /// <summary>
    /// Starts at 100. Each TakeMentalHealth removes 25, so four calls reach 0 and allow the
    /// sequence in Update to start.
    /// </summary>
    [HideInInspector] public float MentalHealth = 100f;
    /// <summary>
    /// Latch that stops Update from starting the sequence again until SuicidalInfluenceOvercame
    /// clears it.
    /// </summary>
    bool suicidalInfluence = false;

    [Header("Class loadouts")]
    public LoadoutWeapon[] reconLoadout;
    public LoadoutWeapon[] assaultLoadout;
    public LoadoutWeapon[] medicLoadout;
    public LoadoutWeapon[] commandoLoadout;
    [Header("Unlockable loadout perks")]
    public LoadoutWeapon reconRevolver;
    public LoadoutWeapon riflemanLMG;
    public LoadoutWeapon medicFirstAids;
    public LoadoutWeapon medicShotgun;
    [Space]
    [SerializeField] private GameObject[] throwables;
    [SerializeField] private GameObject nightVisionGoggles;
    [SerializeField] private GameObject sunglassesObj;

    public override void Start()
    {
        base.Start();
        if (isLocalPlayer)
        {
            selfrevival_lives = NetworkedGameManagerScript._instance.SelfRevivals ? 3 : 0;
            // The enums travel as ints, and CmdApplyClassAndModel casts them back.
            CallCmdApplyClassAndModel((int)SettingsManagerScript.selectedPlayerClass, (int)SettingsManagerScript.selectedPlayerModel, SettingsManagerScript.Sunglasses);
            ApplyLoadout(SettingsManagerScript.selectedPlayerClass);
            GameCanvasScript._instance.ShowClassInfo(SettingsManagerScript.selectedPlayerClass);
        }
    }

    public override void Update()
    {
        if (isLocalPlayer)
        {
            ProceedGravity();
            // Every test must pass. Mental health is used up, no sequence is running, the player
            // is not knocked out, nothing else holds a lock, no weapon change is in progress, and
            // the current weapon has a non-empty ammunition type.
            if (MentalHealth <= 0 && !suicidalInfluence && !KnockedOut && lockStates <= 0 && !wpnmgr.isChangingWeapon && wpnmgr.getCurrentWeaponScript().TypeOfAmmunition != "")
            {
                suicidalInfluence = true;
                // Raising lockStates makes the lockStates <= 0 test fail on later frames.
                lockStates++;
                GameCanvasScript._instance.SwitchQTEScreen(1);
                wpnmgr.SuicidalInfluence();
                wpnmgr.getCurrentWeaponScript().GetComponentInChildren<Animator>().SetTrigger("SuicidalInfluence");
            }
        }
        base.Update();
    }

    void ApplyLoadout(PlayerClass playerClass)
    {
        // The array order follows PlayerClass, so the cast enum value selects the class's list.
        LoadoutWeapon[][] loadouts = { reconLoadout, assaultLoadout, medicLoadout, commandoLoadout };
        foreach (LoadoutWeapon weapon in loadouts[(int)playerClass])
        {
            wpnmgr.PresetWeaponAdd(weapon.weaponId, weapon.inventorySlot, weapon.ammoOut);
        }
        // Perk weapons are added after the base list and only when their setting is on. A Medic
        // can receive both the first aids and the shotgun.
        if (playerClass == PlayerClass.Recon && SettingsManagerScript.RevolverForRecon)
        {
            wpnmgr.PresetWeaponAdd(reconRevolver.weaponId, reconRevolver.inventorySlot, reconRevolver.ammoOut);
        }
        if (playerClass == PlayerClass.Assault && SettingsManagerScript.RiflemanLMG)
        {
            wpnmgr.PresetWeaponAdd(riflemanLMG.weaponId, riflemanLMG.inventorySlot, riflemanLMG.ammoOut);
        }
        if (playerClass == PlayerClass.Medic && SettingsManagerScript.FirstAidsForMedic)
        {
            wpnmgr.PresetWeaponAdd(medicFirstAids.weaponId, medicFirstAids.inventorySlot, medicFirstAids.ammoOut);
        }
        if (playerClass == PlayerClass.Medic && SettingsManagerScript.MedicShotgunDB)
        {
            wpnmgr.PresetWeaponAdd(medicShotgun.weaponId, medicShotgun.inventorySlot, medicShotgun.ammoOut);
        }
        // The weapon text is sent once, after every weapon has been added.
        wpnmgr.SendUpdateWpnsText();
    }

    [Command]
    void CmdApplyClassAndModel(int playerClass, int model, bool glasses)
    {
        // Setting the values through the Network properties marks them dirty, so clients receive
        // class, skin and sunglasses.
        NetworkcurrentClass = (PlayerClass)playerClass;
        NetworkModelSkin = model;
        Networksunglasses = glasses;
    }

    void OnSunglassesChange(bool change)
    {
        // Called as the SyncVar hook and from OnDeserialize. On an instance that is not the
        // server, it also stores the value through Networksunglasses before toggling the object.
        if (!isServer)
        {
            Networksunglasses = change;
        }
        sunglassesObj.SetActive(change);
    }

    public override void ApplyHealthChange(float change)
    {
        // The base change applies on every instance. Only the local player updates the UI and
        // handles death.
        base.ApplyHealthChange(change);
        if (!isLocalPlayer) return;
        GameCanvasScript._instance.UpdatePlayerHealthUI((int)change);
        // A value at or below zero is handled once. With SelfRevivals on and the player still
        // standing, it knocks the player out. Otherwise DeathBooleanOnce latches and pl_destroy
        // runs, so later calls skip this branch.
        if (change <= 0 && !DeathBooleanOnce)
        {
            if (NetworkedGameManagerScript._instance.SelfRevivals && !KnockedOut)
            {
                KnockOutPlayer();
            }
            else
            {
                DeathBooleanOnce = true;
                pl_destroy();
            }
        }
    }

    public override void RevivePlayer()
    {
        // A life is spent only when reviving from a knockout, and it is taken before the base
        // revive runs.
        if (KnockedOut)
        {
            selfrevival_lives--;
        }
        base.RevivePlayer();
    }

    #region Mental health
    public void TakeMentalHealth()
    {
        // There is no lower bound, so 100 goes to 75, 50, 25, 0 and then -25.
        MentalHealth -= 25f;
    }

    public void SuicidalInfluenceOvercame()
    {
        suicidalInfluence = false;
        // Resets to 50, so two more hits are needed to reach 0 again. The latch is cleared and the
        // QTE screen switches back to 0.
        MentalHealth = 50f;
        GameCanvasScript._instance.SwitchQTEScreen(0);
    }
    #endregion

    #region Weapons
    public void WeaponChange()
    {
        playerANIM.SetInteger("animWeapon", wpnmgr.animWeapon);
    }

    public void WeaponOnAimToggled(bool isAiming)
    {
        playerANIM.SetBool("aiming", isAiming);
    }

    public void WeaponDrop(int ammoIn)
    {
        // The weapon manager's animWeapon value is sent as the weapon id to drop.
        CallCmdDropWeapon(wpnmgr.animWeapon, ammoIn);
    }

    [Command]
    void CmdDropWeapon(int weaponId, int ammoIn)
    {
        // Uses the first registered item whose PickupItemScript has a matching inventoryId. If
        // nothing matches, nothing is spawned.
        foreach (GameObject item in NetworkedGameManagerScript._instance.registeredItems)
        {
            if (item.GetComponent<PickupItemScript>() && item.GetComponent<PickupItemScript>().inventoryId == weaponId)
            {
                GameObject drop = Instantiate(item, YRotationCube.position + YRotationCube.forward * 0.5f, Random.rotation);
                // Ammo is set before Spawn, so clients get it in the object's first state.
                drop.GetComponent<PickupItemScript>().NetworkAmmoIn = ammoIn;
                NetworkServer.Spawn(drop);
                return;
            }
        }
    }

    [Command]
    void CmdUnloadWeaponItem(uint item)
    {
        // The id must belong to an object spawned on the server that has a PickupItemScript.
        NetworkIdentity.spawned[item].GetComponent<PickupItemScript>().NetworkAmmoIn = 0;
    }

    [Command]
    void CmdDestroyPickedItem(uint item)
    {
        NetworkServer.Destroy(NetworkIdentity.spawned[item].gameObject);
    }

    [Command]
    void CmdTransferAmmoToPlayer(uint player, string typeOfAmmunition, int amount)
    {
        // The RPC goes out on the target player's object. Every client runs it, but only the
        // client owning that player adds the ammo.
        NetworkIdentity.spawned[player].GetComponent<PlayerHumanScript>().CallRpcReceiveAmmunition(typeOfAmmunition, amount);
    }

    [ClientRpc]
    void RpcReceiveAmmunition(string typeOfAmmunition, int amount)
    {
        if (isLocalPlayer)
        {
            wpnmgr.AddAmmunition(amount, typeOfAmmunition);
            wpnmgr.SendUpdateWpnsText();
        }
    }

    [Command]
    void CmdCreateBulletHoles(int bullets, float spread)
    {
        // The server only relays. Every client then recreates the holes on its own.
        CallRpcCreateBulletHoles(bullets, spread);
    }

    [ClientRpc]
    void RpcCreateBulletHoles(int bullets, float spread)
    {
        // The shooter's own client returns here, and each other client draws random holes of its
        // own, so positions differ between clients.
        if (isLocalPlayer) return;
        // spread 10 gives 0.1, so each ray leans up to 0.1 to the right or left and up or down
        // from forward.
        float tempSpread = spread / 100;
        for (int i = 0; i < bullets; i++)
        {
            Vector3 direction = YRotationCube.forward + YRotationCube.right * Random.Range(-tempSpread, tempSpread) + YRotationCube.up * Random.Range(-tempSpread, tempSpread);
            RaycastHit Hit;
            // Starts half a unit along the ray, reaches at most 50 units, and the mask leaves out
            // layer 17.
            if (Physics.Raycast(YRotationCube.position + direction * 0.5f, direction, out Hit, 50, ~(1 << 17)))
            {
                // Players and bots get no holes.
                if (!Hit.collider.GetComponent<PlayerScript>() && !Hit.collider.GetComponent<BotScript>())
                {
                    GameObject bulletHole = Instantiate((GameObject)Resources.Load("Bullethole"));
                    bulletHole.transform.parent = Hit.collider.transform;
                    bulletHole.transform.position = Hit.point;
                    bulletHole.transform.rotation = Quaternion.LookRotation(-Hit.normal);
                    // LookRotation(-normal) points local z into the surface. Moving -0.08 on z
                    // lifts the hole off the surface by that much. Each hole is removed after 20
                    // seconds.
                    bulletHole.transform.Translate(0, 0, -0.08f, Space.Self);
                    Destroy(bulletHole, 20);
                }
            }
        }
    }

    [Command]
    void CmdSpawnThrowable(Vector3 rotation, int drop, int type)
    {
        // The rotation arrives as Euler angles. The object spawns half a unit ahead of
        // YRotationCube along that direction.
        Quaternion look = Quaternion.Euler(rotation);
        GameObject throwable = Instantiate(throwables[type], YRotationCube.position + look * Vector3.forward * 0.5f, look);
        NetworkServer.Spawn(throwable);
        // drop 0 throws with a 10-unit forward impulse. Any other value just places the object.
        if (drop == 0)
        {
            throwable.GetComponent<Rigidbody>().AddForce(look * Vector3.forward * 10f, ForceMode.Impulse);
        }
    }

    [Command]
    void CmdToggleNightVisionGoggles(bool state)
    {
        // The server relays the state to all clients.
        CallRpcToggleNightVisionGoggles(state);
    }

    [ClientRpc]
    void RpcToggleNightVisionGoggles(bool state)
    {
        // The owning client is skipped; only the copies others see are changed.
        if (!isLocalPlayer)
        {
            nightVisionGoggles.SetActive(state);
        }
    }

    [Command]
    void CmdToggleHelmetFlashlight(bool state)
    {
        CallRpcToggleHelmetFlashlight(state);
    }

    [ClientRpc]
    void RpcToggleHelmetFlashlight(bool state)
    {
        if (!isLocalPlayer)
        {
            wpnmgr.HelmetFlashlight.SetActive(state);
        }
    }
    #endregion

    #region Interaction
    [Command]
    void CmdRequestDoorOpen(uint door)
    {
        // The door is found by its network id and operated on the server.
        NetworkIdentity.spawned[door].GetComponent<DoorScript>().InteractWithDoor();
    }

    [Command]
    void CmdUseInteractScript(uint interact)
    {
        NetworkIdentity.spawned[interact].GetComponent<InteractScriptNet>().StartInteraction();
    }

    [Command]
    void CmdPlayerCreateProp(string path, uint player)
    {
        Transform owner = NetworkIdentity.spawned[player].transform;
        // Loads the prefab at path from Resources and spawns it at the given player's position and
        // rotation.
        GameObject prop = Instantiate((GameObject)Resources.Load(path), owner.position, owner.rotation);
        NetworkServer.Spawn(prop);
    }
    #endregion

    #region Ending
    public void UselessVoidToTeleportToEndingPoint()
    {
        EndDoorScript closest = null;
        // Picks the key door closest to this player by squared distance, which keeps the order
        // without a square root. At distances 3 and 5 the squares are 9 and 25, so the first door
        // wins. An empty dictionary leaves the player where they are.
        foreach (EndDoorScript door in EndDoorScript.endDoorDict.Keys)
        {
            if (closest == null || (door.transform.position - transform.position).sqrMagnitude < (closest.transform.position - transform.position).sqrMagnitude)
            {
                closest = door;
            }
        }
        if (closest != null)
        {
            Transform exit = EndDoorScript.endDoorDict[closest].transform;
            // Moves to one unit in front of the transform stored as that door's value.
            transform.position = exit.position + exit.forward;
        }
    }

    public void UselessVoidToDeactivateCamera()
    {
        freelookscr.gameObject.SetActive(false);
    }

    public void PlayerEscaped()
    {
        // Sends the lobby player's net id rather than this object's.
        CallCmdPlayerEscaped(NetworkedGameManagerScript._instance.localLobbyPlayer.netId);
    }

    [Command]
    void CmdPlayerEscaped(uint lobbyId)
    {
        // Marks the lobby player as escaped and passes this player object to the game manager.
        NetworkIdentity.spawned[lobbyId].GetComponent<LobbyPlayerScript>().NetworkEscaped = true;
        NetworkedGameManagerScript._instance.PlayerHasEscaped(gameObject);
    }
    #endregion

    static PlayerHumanScript()
    {
        // Maps each command and RPC name to the static reader that runs it. These names must match
        // the strings used by the Call methods below.
        RegisterCommandDelegate(typeof(PlayerHumanScript), "CmdApplyClassAndModel", InvokeCmdCmdApplyClassAndModel);
        RegisterCommandDelegate(typeof(PlayerHumanScript), "CmdDropWeapon", InvokeCmdCmdDropWeapon);
        RegisterCommandDelegate(typeof(PlayerHumanScript), "CmdUnloadWeaponItem", InvokeCmdCmdUnloadWeaponItem);
        RegisterCommandDelegate(typeof(PlayerHumanScript), "CmdDestroyPickedItem", InvokeCmdCmdDestroyPickedItem);
        RegisterCommandDelegate(typeof(PlayerHumanScript), "CmdTransferAmmoToPlayer", InvokeCmdCmdTransferAmmoToPlayer);
        RegisterCommandDelegate(typeof(PlayerHumanScript), "CmdCreateBulletHoles", InvokeCmdCmdCreateBulletHoles);
        RegisterCommandDelegate(typeof(PlayerHumanScript), "CmdSpawnThrowable", InvokeCmdCmdSpawnThrowable);
        RegisterCommandDelegate(typeof(PlayerHumanScript), "CmdToggleNightVisionGoggles", InvokeCmdCmdToggleNightVisionGoggles);
        RegisterCommandDelegate(typeof(PlayerHumanScript), "CmdToggleHelmetFlashlight", InvokeCmdCmdToggleHelmetFlashlight);
        RegisterCommandDelegate(typeof(PlayerHumanScript), "CmdRequestDoorOpen", InvokeCmdCmdRequestDoorOpen);
        RegisterCommandDelegate(typeof(PlayerHumanScript), "CmdUseInteractScript", InvokeCmdCmdUseInteractScript);
        RegisterCommandDelegate(typeof(PlayerHumanScript), "CmdPlayerCreateProp", InvokeCmdCmdPlayerCreateProp);
        RegisterCommandDelegate(typeof(PlayerHumanScript), "CmdPlayerEscaped", InvokeCmdCmdPlayerEscaped);
        RegisterRpcDelegate(typeof(PlayerHumanScript), "RpcReceiveAmmunition", InvokeRpcRpcReceiveAmmunition);
        RegisterRpcDelegate(typeof(PlayerHumanScript), "RpcCreateBulletHoles", InvokeRpcRpcCreateBulletHoles);
        RegisterRpcDelegate(typeof(PlayerHumanScript), "RpcToggleNightVisionGoggles", InvokeRpcRpcToggleNightVisionGoggles);
        RegisterRpcDelegate(typeof(PlayerHumanScript), "RpcToggleHelmetFlashlight", InvokeRpcRpcToggleHelmetFlashlight);
    }

    public int NetworkModelSkin
    {
        get
        {
            return ModelSkin;
        }
        [param: In]
        set
        {
            // Bit 16 (0x10) is the same mask that OnSerialize and OnDeserialize test for
            // ModelSkin.
            SetSyncVar(value, ref ModelSkin, 16uL);
        }
    }

    public PlayerClass NetworkcurrentClass
    {
        get
        {
            return currentClass;
        }
        [param: In]
        set
        {
            SetSyncVar(value, ref currentClass, 32uL);
        }
    }

    public bool Networksunglasses
    {
        get
        {
            return sunglasses;
        }
        [param: In]
        set
        {
            // On a host the hook runs here directly. The guard stops the hook's own write to
            // Networksunglasses from calling the hook again.
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                OnSunglassesChange(value);
                base.syncVarHookGuard = false;
            }
            SetSyncVar(value, ref sunglasses, 64uL);
        }
    }

    /// <summary>
    /// Each InvokeCmd refuses to run without an active server. Otherwise it reads the arguments in
    /// the order the matching Call method wrote them: packed ints, then the bool.
    /// </summary>
    protected static void InvokeCmdCmdApplyClassAndModel(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdApplyClassAndModel called on client.");
        }
        else
        {
            ((PlayerHumanScript)obj).CmdApplyClassAndModel(reader.ReadPackedInt32(), reader.ReadPackedInt32(), reader.ReadBoolean());
        }
    }

    protected static void InvokeCmdCmdDropWeapon(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDropWeapon called on client.");
        }
        else
        {
            ((PlayerHumanScript)obj).CmdDropWeapon(reader.ReadPackedInt32(), reader.ReadPackedInt32());
        }
    }

    protected static void InvokeCmdCmdUnloadWeaponItem(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdUnloadWeaponItem called on client.");
        }
        else
        {
            ((PlayerHumanScript)obj).CmdUnloadWeaponItem(reader.ReadPackedUInt32());
        }
    }

    protected static void InvokeCmdCmdDestroyPickedItem(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDestroyPickedItem called on client.");
        }
        else
        {
            ((PlayerHumanScript)obj).CmdDestroyPickedItem(reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// Read order must stay uint, string, int, matching CallCmdTransferAmmoToPlayer.
    /// </summary>
    protected static void InvokeCmdCmdTransferAmmoToPlayer(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdTransferAmmoToPlayer called on client.");
        }
        else
        {
            ((PlayerHumanScript)obj).CmdTransferAmmoToPlayer(reader.ReadPackedUInt32(), reader.ReadString(), reader.ReadPackedInt32());
        }
    }

    protected static void InvokeCmdCmdCreateBulletHoles(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdCreateBulletHoles called on client.");
        }
        else
        {
            ((PlayerHumanScript)obj).CmdCreateBulletHoles(reader.ReadPackedInt32(), reader.ReadSingle());
        }
    }

    /// <summary>
    /// The Vector3 comes first, then drop and type, matching CallCmdSpawnThrowable.
    /// </summary>
    protected static void InvokeCmdCmdSpawnThrowable(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSpawnThrowable called on client.");
        }
        else
        {
            ((PlayerHumanScript)obj).CmdSpawnThrowable(reader.ReadVector3(), reader.ReadPackedInt32(), reader.ReadPackedInt32());
        }
    }

    protected static void InvokeCmdCmdToggleNightVisionGoggles(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdToggleNightVisionGoggles called on client.");
        }
        else
        {
            ((PlayerHumanScript)obj).CmdToggleNightVisionGoggles(reader.ReadBoolean());
        }
    }

    protected static void InvokeCmdCmdToggleHelmetFlashlight(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdToggleHelmetFlashlight called on client.");
        }
        else
        {
            ((PlayerHumanScript)obj).CmdToggleHelmetFlashlight(reader.ReadBoolean());
        }
    }

    protected static void InvokeCmdCmdRequestDoorOpen(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRequestDoorOpen called on client.");
        }
        else
        {
            ((PlayerHumanScript)obj).CmdRequestDoorOpen(reader.ReadPackedUInt32());
        }
    }

    protected static void InvokeCmdCmdUseInteractScript(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdUseInteractScript called on client.");
        }
        else
        {
            ((PlayerHumanScript)obj).CmdUseInteractScript(reader.ReadPackedUInt32());
        }
    }

    protected static void InvokeCmdCmdPlayerCreateProp(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdPlayerCreateProp called on client.");
        }
        else
        {
            ((PlayerHumanScript)obj).CmdPlayerCreateProp(reader.ReadString(), reader.ReadPackedUInt32());
        }
    }

    protected static void InvokeCmdCmdPlayerEscaped(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdPlayerEscaped called on client.");
        }
        else
        {
            ((PlayerHumanScript)obj).CmdPlayerEscaped(reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// On the server the body runs at once. Otherwise the arguments go into a pooled writer in
    /// parameter order and are sent by name. Every Call method below follows this pattern.
    /// </summary>
    public void CallCmdApplyClassAndModel(int playerClass, int model, bool glasses)
    {
        if (base.isServer)
        {
            CmdApplyClassAndModel(playerClass, model, glasses);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.WritePackedInt32(playerClass);
        writer.WritePackedInt32(model);
        writer.Write(glasses);
        SendCommandInternal(typeof(PlayerHumanScript), "CmdApplyClassAndModel", writer, 0);
    }

    public void CallCmdDropWeapon(int weaponId, int ammoIn)
    {
        if (base.isServer)
        {
            CmdDropWeapon(weaponId, ammoIn);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.WritePackedInt32(weaponId);
        writer.WritePackedInt32(ammoIn);
        SendCommandInternal(typeof(PlayerHumanScript), "CmdDropWeapon", writer, 0);
    }

    public void CallCmdUnloadWeaponItem(uint item)
    {
        if (base.isServer)
        {
            CmdUnloadWeaponItem(item);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.WritePackedUInt32(item);
        SendCommandInternal(typeof(PlayerHumanScript), "CmdUnloadWeaponItem", writer, 0);
    }

    public void CallCmdDestroyPickedItem(uint item)
    {
        if (base.isServer)
        {
            CmdDestroyPickedItem(item);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.WritePackedUInt32(item);
        SendCommandInternal(typeof(PlayerHumanScript), "CmdDestroyPickedItem", writer, 0);
    }

    public void CallCmdTransferAmmoToPlayer(uint player, string typeOfAmmunition, int amount)
    {
        if (base.isServer)
        {
            CmdTransferAmmoToPlayer(player, typeOfAmmunition, amount);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.WritePackedUInt32(player);
        writer.Write(typeOfAmmunition);
        writer.WritePackedInt32(amount);
        SendCommandInternal(typeof(PlayerHumanScript), "CmdTransferAmmoToPlayer", writer, 0);
    }

    public void CallCmdCreateBulletHoles(int bullets, float spread)
    {
        if (base.isServer)
        {
            CmdCreateBulletHoles(bullets, spread);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.WritePackedInt32(bullets);
        writer.Write(spread);
        SendCommandInternal(typeof(PlayerHumanScript), "CmdCreateBulletHoles", writer, 0);
    }

    public void CallCmdSpawnThrowable(Vector3 rotation, int drop, int type)
    {
        if (base.isServer)
        {
            CmdSpawnThrowable(rotation, drop, type);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(rotation);
        writer.WritePackedInt32(drop);
        writer.WritePackedInt32(type);
        SendCommandInternal(typeof(PlayerHumanScript), "CmdSpawnThrowable", writer, 0);
    }

    public void CallCmdToggleNightVisionGoggles(bool state)
    {
        if (base.isServer)
        {
            CmdToggleNightVisionGoggles(state);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(state);
        SendCommandInternal(typeof(PlayerHumanScript), "CmdToggleNightVisionGoggles", writer, 0);
    }

    public void CallCmdToggleHelmetFlashlight(bool state)
    {
        if (base.isServer)
        {
            CmdToggleHelmetFlashlight(state);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(state);
        SendCommandInternal(typeof(PlayerHumanScript), "CmdToggleHelmetFlashlight", writer, 0);
    }

    public void CallCmdRequestDoorOpen(uint door)
    {
        if (base.isServer)
        {
            CmdRequestDoorOpen(door);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.WritePackedUInt32(door);
        SendCommandInternal(typeof(PlayerHumanScript), "CmdRequestDoorOpen", writer, 0);
    }

    public void CallCmdUseInteractScript(uint interact)
    {
        if (base.isServer)
        {
            CmdUseInteractScript(interact);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.WritePackedUInt32(interact);
        SendCommandInternal(typeof(PlayerHumanScript), "CmdUseInteractScript", writer, 0);
    }

    public void CallCmdPlayerCreateProp(string path, uint player)
    {
        if (base.isServer)
        {
            CmdPlayerCreateProp(path, player);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(path);
        writer.WritePackedUInt32(player);
        SendCommandInternal(typeof(PlayerHumanScript), "CmdPlayerCreateProp", writer, 0);
    }

    public void CallCmdPlayerEscaped(uint lobbyId)
    {
        if (base.isServer)
        {
            CmdPlayerEscaped(lobbyId);
            return;
        }
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.WritePackedUInt32(lobbyId);
        SendCommandInternal(typeof(PlayerHumanScript), "CmdPlayerEscaped", writer, 0);
    }

    /// <summary>
    /// The InvokeRpc readers need an active client. Their argument order matches the CallRpc
    /// writers.
    /// </summary>
    protected static void InvokeRpcRpcReceiveAmmunition(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcReceiveAmmunition called on server.");
        }
        else
        {
            ((PlayerHumanScript)obj).RpcReceiveAmmunition(reader.ReadString(), reader.ReadPackedInt32());
        }
    }

    protected static void InvokeRpcRpcCreateBulletHoles(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcCreateBulletHoles called on server.");
        }
        else
        {
            ((PlayerHumanScript)obj).RpcCreateBulletHoles(reader.ReadPackedInt32(), reader.ReadSingle());
        }
    }

    protected static void InvokeRpcRpcToggleNightVisionGoggles(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcToggleNightVisionGoggles called on server.");
        }
        else
        {
            ((PlayerHumanScript)obj).RpcToggleNightVisionGoggles(reader.ReadBoolean());
        }
    }

    protected static void InvokeRpcRpcToggleHelmetFlashlight(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcToggleHelmetFlashlight called on server.");
        }
        else
        {
            ((PlayerHumanScript)obj).RpcToggleHelmetFlashlight(reader.ReadBoolean());
        }
    }

    /// <summary>
    /// Has no isServer check and is sent to clients. CmdTransferAmmoToPlayer calls it on the target
    /// player.
    /// </summary>
    public void CallRpcReceiveAmmunition(string typeOfAmmunition, int amount)
    {
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(typeOfAmmunition);
        writer.WritePackedInt32(amount);
        SendRPCInternal(typeof(PlayerHumanScript), "RpcReceiveAmmunition", writer, 0);
    }

    public void CallRpcCreateBulletHoles(int bullets, float spread)
    {
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.WritePackedInt32(bullets);
        writer.Write(spread);
        SendRPCInternal(typeof(PlayerHumanScript), "RpcCreateBulletHoles", writer, 0);
    }

    public void CallRpcToggleNightVisionGoggles(bool state)
    {
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(state);
        SendRPCInternal(typeof(PlayerHumanScript), "RpcToggleNightVisionGoggles", writer, 0);
    }

    public void CallRpcToggleHelmetFlashlight(bool state)
    {
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(state);
        SendRPCInternal(typeof(PlayerHumanScript), "RpcToggleHelmetFlashlight", writer, 0);
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool result = base.OnSerialize(writer, forceAll);
        // The full state writes all three fields with no mask.
        if (forceAll)
        {
            writer.WritePackedInt32(ModelSkin);
            writer.WritePackedInt32((int)currentClass);
            writer.Write(sunglasses);
            return true;
        }
        // A change update writes the dirty mask, then only the marked fields in bit order. If only
        // sunglasses changed, the mask is 0x40, followed by one bool.
        writer.WritePackedUInt64(base.syncVarDirtyBits);
        if ((base.syncVarDirtyBits & 0x10L) != 0L)
        {
            writer.WritePackedInt32(ModelSkin);
            result = true;
        }
        if ((base.syncVarDirtyBits & 0x20L) != 0L)
        {
            writer.WritePackedInt32((int)currentClass);
            result = true;
        }
        if ((base.syncVarDirtyBits & 0x40L) != 0L)
        {
            writer.Write(sunglasses);
            result = true;
        }
        return result;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
        // Reads exactly what OnSerialize wrote, field for field, in the same order. Any change to
        // one side must be made to the other.
        if (initialState)
        {
            int networkModelSkin = reader.ReadPackedInt32();
            NetworkModelSkin = networkModelSkin;
            PlayerClass networkcurrentClass = (PlayerClass)reader.ReadPackedInt32();
            NetworkcurrentClass = networkcurrentClass;
            bool flag = reader.ReadBoolean();
            // The hook runs for sunglasses before the value is stored, so the object's visibility
            // follows the received state.
            OnSunglassesChange(flag);
            Networksunglasses = flag;
            return;
        }
        long num = (long)reader.ReadPackedUInt64();
        if ((num & 0x10L) != 0L)
        {
            int networkModelSkin2 = reader.ReadPackedInt32();
            NetworkModelSkin = networkModelSkin2;
        }
        if ((num & 0x20L) != 0L)
        {
            PlayerClass networkcurrentClass2 = (PlayerClass)reader.ReadPackedInt32();
            NetworkcurrentClass = networkcurrentClass2;
        }
        if ((num & 0x40L) != 0L)
        {
            bool flag2 = reader.ReadBoolean();
            OnSunglassesChange(flag2);
            Networksunglasses = flag2;
        }
    }
}

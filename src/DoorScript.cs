/*
 * Networks a door's health, open state, passcode, clearance level and name through Mirror sync
 * variables, and drives the door's animation, sound, labels and navmesh obstacle from them.
 * Server-side calls such as HurtDoor, InteractWithDoor and Start change state through the Network*
 * properties. Each property marks a dirty bit and, on a host, runs the matching hook at once.
 * OnSerialize writes the dirty values in bit order, and OnDeserialize reads them back in the same
 * order on clients, running each hook before storing the value. Placement travels separately,
 * through the RpcSetTransform client call.
 */
using Mirror;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class DoorScript : NetworkBehaviour
{
    /// <summary>
    /// Uses dirty bit 1, and a value of 0 or below switches the door to its broken look in
    /// OnDoorHealthChange. Start overwrites this default for clearance levels below 6.
    /// </summary>
    [SyncVar(hook = "OnDoorHealthChange")]
    public float DoorHealth = 2000f;
    [SyncVar(hook = "OnIsOpenedChange")]
    public bool isOpened = false;
    /// <summary>
    /// Uses dirty bit 4 and has no hook, so a change only updates the field.
    /// </summary>
    [SyncVar]
    public int Passcode = 1234;
    [SerializeField]
    GameObject particles;
    [SerializeField]
    NavMeshObstacle navComp;
    /// <summary>
    /// Seconds left before InteractWithDoor accepts another toggle; Update counts it down.
    /// </summary>
    float CooldownTimer;
    /// <summary>
    /// Uses dirty bit 8. The value is shown on every levelInfo label, and Start uses it to set
    /// health.
    /// </summary>
    [SyncVar(hook = "OnClearanceLevelChange")]
    public int ClearanceLevel;
    /// <summary>
    /// Uses dirty bit 16, and the value is shown on every nameInfo label.
    /// </summary>
    [SyncVar(hook = "OnDoorNameChange")]
    public string DoorName;
    [SerializeField]
    Text[] nameInfo;
    [SerializeField]
    Text[] levelInfo;
    [SerializeField]
    Animator anim;
    [SerializeField]
    AudioClip doorOpenSound;
    public float hackingProgress;

    /// <summary>
    /// Hook for ClearanceLevel. On a client the received value is stored through the property so
    /// the field matches it. On the server the setter is already running, so that step is skipped.
    /// Each levelInfo label then shows the number.
    /// </summary>
    void OnClearanceLevelChange(int change)
    {
        if (!isServer)
        {
            this.NetworkClearanceLevel = change;
        }
        if (levelInfo.Length != 0)
        {
            foreach (var piece in levelInfo)
            {
                piece.text = "" + change;
            }
        }
    }
    void OnDoorNameChange(string change)
    {
        if (!isServer)
        {
            this.NetworkDoorName = change;
        }
        if (nameInfo.Length != 0)
        {
            foreach (var piece in nameInfo)
            {
                piece.text = "" + change;
            }
        }

    }
    /// <summary>
    /// Plays the door sound on every change in either direction, and sets the animator's Closed
    /// flag to the inverse of the new open state.
    /// </summary>
    void OnIsOpenedChange(bool change)
    {
        if (!isServer)
        {
            this.NetworkisOpened = change;
        }
        CustomAudioSourceScript.PlayClipAtPoint(doorOpenSound, this.transform.position, 0.3f);
        anim.SetBool("Closed", !change);

    }

    /// <summary>
    /// Server entry point for placing the door; the actual move happens on clients in
    /// RpcSetTransform.
    /// </summary>
    public void NetSetTransform(Vector3 pos, float yrot)
    {
        CallRpcSetTransform(pos, yrot);
    }
    [ClientRpc]
    void RpcSetTransform(Vector3 pos, float yrot)
    {
        // The door is lowered 2.06 units below the given point, turned only about the vertical
        // axis, and its scale is reset to 1 on all axes.
        transform.position = new Vector3(pos.x, pos.y-2.06f, pos.z);
        transform.rotation = Quaternion.Euler(0, yrot, 0);
        transform.localScale = new Vector3(1, 1, 1);
    }
    /// <summary>
    /// Hook for DoorHealth. Any change plays one of the doorbust resources. Random.Range with int
    /// bounds excludes the upper one, so the name is doorbust1 or doorbust2. At 0 or below, the
    /// broken animation flag and the particles are switched on, and nothing here switches them back
    /// off.
    /// </summary>
    void OnDoorHealthChange(float change)
    {
        if (!isServer)
        {
            this.NetworkDoorHealth = change;
        }
        if (change <= 0)
        {
            anim.SetBool("NoHealth", true);
            particles.SetActive(true);
        }
        CustomAudioSourceScript.PlayClipAtPoint((AudioClip)Resources.Load("doorbust" + Random.Range(1, 3)), this.transform.position, 1.5f);
    }
    /// <summary>
    /// Server-side damage. Subtracting through the property marks the value dirty and, on a host,
    /// runs the hook. A result below zero is clamped: health 100 hit for 150 gives -50, then 0. At
    /// 0 the navmesh obstacle is disabled so agents can path through the broken door.
    /// </summary>
    public void HurtDoor(float dmg)
    {
        NetworkDoorHealth -= dmg;
        if (DoorHealth <= 0)
        {
            if (DoorHealth < 0)
            {
                NetworkDoorHealth = 0;
            }
            navComp.enabled = false;
        }
    }
    /// <summary>
    /// Toggles the door at most once per 0.7 seconds; calls made while CooldownTimer is positive
    /// are ignored.
    /// </summary>
    public void InteractWithDoor()
    {

        if (CooldownTimer <= 0f)
        {
            CooldownTimer = 0.7f;
            this.NetworkisOpened = !isOpened;
            // The obstacle is active only while the door is closed and not broken.
            navComp.enabled = !isOpened && DoorHealth > 0;
        }
    }
    /// <summary>
    /// Syncs the animator with the initial open state, then derives health from clearance: level 3
    /// gives 200 + 125 * 3 = 575. Levels of 6 or more keep the default or inspector value.
    /// </summary>
    private void Start()
    {
        anim.SetBool("Closed", !isOpened);
        if (ClearanceLevel < 6)
        {
            NetworkDoorHealth = 200 + (125 * ClearanceLevel);
        }
    }
    /// <summary>
    /// Counts the cooldown down on whichever instance runs InteractWithDoor.
    /// </summary>
    private void Update()
    {
        if (CooldownTimer > 0f)
        {
            CooldownTimer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Registers the handler clients use for RpcSetTransform. The name string must match the one
    /// passed to SendRPCInternal in CallRpcSetTransform.
    /// </summary>
    static DoorScript()
    {
        RegisterRpcDelegate(typeof(DoorScript), "RpcSetTransform", InvokeRpcRpcSetTransform);
    }

    /// <summary>
    /// Setter used by every server-side write to DoorHealth. When a host's local client is active,
    /// it runs the hook first with syncVarHookGuard set, so a hook that writes the same property
    /// does not recurse. SetSyncVar then stores the value and marks dirty bit 1.
    /// </summary>
    public float NetworkDoorHealth
    {
        get
        {
            return DoorHealth;
        }
        [param: In]
        set
        {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                OnDoorHealthChange(value);
                base.syncVarHookGuard = false;
            }
            SetSyncVar(value, ref DoorHealth, 1uL);
        }
    }

    /// <summary>
    /// Follows the same pattern as NetworkDoorHealth and marks dirty bit 2.
    /// </summary>
    public bool NetworkisOpened
    {
        get
        {
            return isOpened;
        }
        [param: In]
        set
        {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                OnIsOpenedChange(value);
                base.syncVarHookGuard = false;
            }
            SetSyncVar(value, ref isOpened, 2uL);
        }
    }

    /// <summary>
    /// Runs no hook; it only stores the value and marks dirty bit 4.
    /// </summary>
    public int NetworkPasscode
    {
        get
        {
            return Passcode;
        }
        [param: In]
        set
        {
            SetSyncVar(value, ref Passcode, 4uL);
        }
    }

    /// <summary>
    /// Follows the same pattern as NetworkDoorHealth and marks dirty bit 8.
    /// </summary>
    public int NetworkClearanceLevel
    {
        get
        {
            return ClearanceLevel;
        }
        [param: In]
        set
        {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                OnClearanceLevelChange(value);
                base.syncVarHookGuard = false;
            }
            SetSyncVar(value, ref ClearanceLevel, 8uL);
        }
    }

    /// <summary>
    /// Follows the same pattern as NetworkDoorHealth and marks dirty bit 16.
    /// </summary>
    public string NetworkDoorName
    {
        get
        {
            return DoorName;
        }
        [param: In]
        set
        {
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                OnDoorNameChange(value);
                base.syncVarHookGuard = false;
            }
            SetSyncVar(value, ref DoorName, 16uL);
        }
    }

    /// <summary>
    /// Client-side dispatcher that reads position, then yaw, in the order CallRpcSetTransform wrote
    /// them. If no client is active, the call is only logged and dropped.
    /// </summary>
    protected static void InvokeRpcRpcSetTransform(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetTransform called on server.");
        }
        else
        {
            ((DoorScript)obj).RpcSetTransform(reader.ReadVector3(), reader.ReadSingle());
        }
    }

    /// <summary>
    /// Takes a pooled writer, writes the position and then the yaw, and sends the named call to
    /// clients.
    /// </summary>
    public void CallRpcSetTransform(Vector3 pos, float yrot)
    {
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(pos);
        writer.Write(yrot);
        SendRPCInternal(typeof(DoorScript), "RpcSetTransform", writer, 0);
    }

    /// <summary>
    /// A full snapshot (forceAll) writes all five values without a mask and reports true. A delta
    /// update first writes the dirty mask, then only the flagged values in bit order. For example,
    /// a mask of 3 writes health and then the open flag. OnDeserialize must read in exactly this
    /// order.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool result = base.OnSerialize(writer, forceAll);
        if (forceAll)
        {
            writer.Write(DoorHealth);
            writer.Write(isOpened);
            writer.WritePackedInt32(Passcode);
            writer.WritePackedInt32(ClearanceLevel);
            writer.Write(DoorName);
            return true;
        }
        writer.WritePackedUInt64(base.syncVarDirtyBits);
        if ((base.syncVarDirtyBits & 1L) != 0L)
        {
            writer.Write(DoorHealth);
            result = true;
        }
        if ((base.syncVarDirtyBits & 2L) != 0L)
        {
            writer.Write(isOpened);
            result = true;
        }
        if ((base.syncVarDirtyBits & 4L) != 0L)
        {
            writer.WritePackedInt32(Passcode);
            result = true;
        }
        if ((base.syncVarDirtyBits & 8L) != 0L)
        {
            writer.WritePackedInt32(ClearanceLevel);
            result = true;
        }
        if ((base.syncVarDirtyBits & 0x10L) != 0L)
        {
            writer.Write(DoorName);
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Mirrors OnSerialize's order. Each received value goes first to its hook and then to its
    /// property. On a pure client the setter does not rerun the hook, because that only happens
    /// while a host's local client is active. Passcode has no hook and is just stored.
    /// </summary>
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
        if (initialState)
        {
            float networkDoorHealth = reader.ReadSingle();
            OnDoorHealthChange(networkDoorHealth);
            NetworkDoorHealth = networkDoorHealth;
            bool networkIsOpened = reader.ReadBoolean();
            OnIsOpenedChange(networkIsOpened);
            NetworkisOpened = networkIsOpened;
            int networkPasscode = reader.ReadPackedInt32();
            NetworkPasscode = networkPasscode;
            int networkClearanceLevel = reader.ReadPackedInt32();
            OnClearanceLevelChange(networkClearanceLevel);
            NetworkClearanceLevel = networkClearanceLevel;
            string networkDoorName = reader.ReadString();
            OnDoorNameChange(networkDoorName);
            NetworkDoorName = networkDoorName;
            return;
        }
        // The mask says which values follow; fields whose bits are clear are not read and keep
        // their current values.
        long num = (long)reader.ReadPackedUInt64();
        if ((num & 1L) != 0L)
        {
            float networkDoorHealth2 = reader.ReadSingle();
            OnDoorHealthChange(networkDoorHealth2);
            NetworkDoorHealth = networkDoorHealth2;
        }
        if ((num & 2L) != 0L)
        {
            bool networkIsOpened2 = reader.ReadBoolean();
            OnIsOpenedChange(networkIsOpened2);
            NetworkisOpened = networkIsOpened2;
        }
        if ((num & 4L) != 0L)
        {
            int networkPasscode2 = reader.ReadPackedInt32();
            NetworkPasscode = networkPasscode2;
        }
        if ((num & 8L) != 0L)
        {
            int networkClearanceLevel2 = reader.ReadPackedInt32();
            OnClearanceLevelChange(networkClearanceLevel2);
            NetworkClearanceLevel = networkClearanceLevel2;
        }
        if ((num & 0x10L) != 0L)
        {
            string networkDoorName2 = reader.ReadString();
            OnDoorNameChange(networkDoorName2);
            NetworkDoorName = networkDoorName2;
        }
    }
}

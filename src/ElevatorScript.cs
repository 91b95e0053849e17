/*
 * Runs a networked elevator whose trips are scripted on the server and acted out on clients
 * through RPCs. CallElevator or GoToFloor starts ElevatorCoroutine, which closes the doors and
 * teleports the car to floor -25. It then waits in proportion to the distance, teleports the car
 * to the destination and reopens the doors. Each teleport moves the car by 75 units per floor and
 * carries players and rigidbodies inside its box along with it. While the local player is aboard,
 * Update scrolls a shared material to suggest motion, in the direction sent by
 * RpcElevatorStartMoving.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using System.Runtime.InteropServices;
using UnityEngine;

public class ElevatorScript : NetworkBehaviour
{
    [SerializeField]
    ElevatorButtonScript[] buttons;
    [HideInInspector]
    public int currentFloor;
    [SerializeField]
    AudioSource source;
    [SerializeField]
    AudioClip[] elevatorSfxs;
    [SerializeField]
    MeshRenderer elevatorMesh;
    /// <summary>
    /// Fourth shared material of the car mesh, cached in Start. Scrolling its texture offset
    /// changes every renderer that shares the material.
    /// </summary>
    Material elevatorMeshSharedMat;
    /// <summary>
    /// Set when a teleport carries the player that has a child Camera. It enables scrolling in
    /// Update and is cleared when the trip ends.
    /// </summary>
    bool isLocalPlayerInElevator;
    /// <summary>
    /// Target scroll speed of -1, 0 or 1, set by RpcElevatorStartMoving.
    /// </summary>
    float elevatorMat_vs;
    /// <summary>
    /// Eased scroll speed that follows elevatorMat_vs.
    /// </summary>
    float elevatorMat_vsActual;
    [SerializeField]
    Collider elevatorOuterDoorsTrigger;
    [SerializeField]
    Animator[] doors;
    [SyncVar]
    public bool Emergency;


    /// <summary>
    /// True on the server for the whole coroutine, including the waits after arrival; CallElevator
    /// ignores requests during that time.
    /// </summary>
    bool isMoving;
    /// <summary>
    /// Travel time in seconds: 6 per floor of distance.
    /// </summary>
    float timer;
    int destinationFloor;
    /// <summary>
    /// The server pushes its spawn position to clients. The cached index requires the mesh to have
    /// at least four materials.
    /// </summary>
    private void Start()
    {
        if (isServer)
        {
            CallRpcAfterSpawnPosSend(transform.position);
        }
        elevatorMeshSharedMat = elevatorMesh.sharedMaterials[3];
    }
    private void Update()
    {
        if (isLocalPlayerInElevator)
        {
            // Eases toward the target at a rate scaled by frame time, then scrolls the texture by
            // twice that speed per second. A target of -1 scrolls it downward.
            elevatorMat_vsActual = Mathf.Lerp(elevatorMat_vsActual, elevatorMat_vs, Time.deltaTime * 0.65f);
            elevatorMeshSharedMat.mainTextureOffset += Vector2.up * elevatorMat_vsActual * Time.deltaTime * 2f;
        }
    }

    [ClientRpc]
    void RpcAfterSpawnPosSend(Vector3 pos)
    {
        transform.position = pos;
    }
    [ClientRpc]
    public void RpcChangeDoorsState(bool state)
    {
        // Each door is checked before it is set. The loop returns as soon as one door already has
        // the requested state, which leaves later doors unchanged and plays no sound.
        foreach (var door in doors)
        {
            if (door.GetBool("opened") == state)
            {
                return;
            }
            door.SetBool("opened", state);
        }
        // Requires at least four clips: index 3 plays when opening and index 0 when closing.
        if (state)
        {
            source.PlayOneShot(elevatorSfxs[3]);
        }
        else
        {
            source.PlayOneShot(elevatorSfxs[0]);
        }
    }
    /// <summary>
    /// Ignores calls while a trip is running; GoToFloor itself has no such check.
    /// </summary>
    public void CallElevator(int floor)
    {
        if (!isMoving)
        {
            GoToFloor(floor);
        }
    }
    /// <summary>
    /// From floor 1 to floor 4, timer is 3 * 6 = 18 seconds. When the car is already at the floor,
    /// the doors open and the outer displays update at once, with no trip.
    /// </summary>
    public void GoToFloor(int floor)
    {
        destinationFloor = floor;
        timer = Mathf.Abs(currentFloor - destinationFloor) * 6;
        if (currentFloor == destinationFloor)
        {
            CallRpcChangeDoorsState(true);
            CallRpcOuterElevatorDoorsSwitch(currentFloor);
            return;
        }
        StartCoroutine(ElevatorCoroutine());
    }
    /// <summary>
    /// Tells every floor's button panel where the car is, so only the matching floor opens its
    /// outer doors.
    /// </summary>
    [ClientRpc]
    void RpcOuterElevatorDoorsSwitch(int floor)
    {
        foreach (var button in buttons)
        {
            button.ElevatorChangedPos(floor);
        }
    }
    /// <summary>
    /// Server trip sequence. The car teleports to -25, waits timer seconds, then teleports to
    /// destinationFloor. The 2-second waits cover door closing, arrival and reopening, so a trip
    /// lasts timer + 6 seconds, and isMoving is cleared only at the end.
    /// </summary>
    IEnumerator ElevatorCoroutine()
    {
        isMoving = true;
        CallRpcChangeDoorsState(false);
        CallRpcOuterElevatorDoorsSwitch(-25);
        yield return new WaitForSeconds(2);
        // Sent before the first teleport, while currentFloor is still the starting floor, so
        // clients receive the real direction of travel.
        CallRpcElevatorStartMoving(currentFloor, destinationFloor);
        CallRpcElevatorStateChange(true);
        TeleportElevator(-25);
        yield return new WaitForSeconds(timer);
        TeleportElevator(destinationFloor);
        CallRpcElevatorStateChange(false);
        yield return new WaitForSeconds(2);
        CallRpcChangeDoorsState(true);
        // By this point the second teleport has set currentFloor to destinationFloor.
        CallRpcOuterElevatorDoorsSwitch(currentFloor);
        yield return new WaitForSeconds(2);
        isMoving = false;
    }
    /// <summary>
    /// The offset is 75 units per floor of difference from the current floor: from 2 to -25 it is
    /// -27 * 75 = -2025, and from -25 to 4 it is 29 * 75 = 2175. currentFloor is updated before
    /// sending, so the next call measures from the new floor. The car's own transform moves in
    /// RpcElevatorChangePosAndCheckTeleport.
    /// </summary>
    void TeleportElevator(int floor)
    {
        float ypos = (floor - currentFloor) * 75;
        currentFloor = floor;
        CallRpcElevatorChangePosAndCheckTeleport(ypos);
        CheckPlayerTeleport(ypos);
        CheckItemTeleport(ypos);


    }
    [ClientRpc]
    void RpcElevatorStartMoving(int floor, int design)
    {
        // Sends only the direction: Clamp reduces any positive floor difference to 1 and any
        // negative one to -1, so a trip from 1 to 4 gives 1.
        elevatorMat_vs = Mathf.Clamp(design - floor, -1, 1);
    }
    [ClientRpc]
    void RpcElevatorChangePosAndCheckTeleport(float ypos)
    {
        // The car moves first. The checks below offset their box by -ypos, so they search where
        // the car stood before this move.
        transform.position = new Vector3(transform.position.x, transform.position.y+ypos, transform.position.z);
        Debug.Log("RpcElevatorPLAYERSTELEPORT");
        CheckPlayerTeleport(ypos);
        CheckItemTeleport(ypos);
    }
    /// <summary>
    /// Moves each collider in the box that has a PlayerScript by ypos plus 0.05. The
    /// CharacterController is disabled around the move because an enabled controller overrides
    /// direct position changes. movement.y is set to 0.2 before the controller is re-enabled. A
    /// player with a child Camera marks the local player as aboard.
    /// </summary>
    void CheckPlayerTeleport(float ypos)
    {
        foreach(Collider col in Physics.OverlapBox(new Vector3(transform.position.x, transform.position.y + 0.4f-ypos, transform.position.z + 0.25f), new Vector3(2.05f, 1.9f, 2.1f)))
        {

            if (col.GetComponent<PlayerScript>())
            {
                Debug.Log("RpcElevatorPLAYERSTELEPORT PLAYER DETECTED AND TELEPORTED");
                col.GetComponent<CharacterController>().enabled = false;
                col.GetComponent<PlayerScript>().movement.y = 0.2f;
                col.transform.position = new Vector3(col.transform.position.x, col.transform.position.y+ypos+0.05f, col.transform.position.z);
                col.GetComponent<CharacterController>().enabled = true;
                if (col.GetComponentInChildren<Camera>())
                {
                    isLocalPlayerInElevator = true;
                    
                }
            }
        }
    }
    /// <summary>
    /// Uses the same box as CheckPlayerTeleport and moves each collider that has a Rigidbody but no
    /// PlayerHumanScript by exactly ypos.
    /// </summary>
    void CheckItemTeleport(float ypos)
    {
        foreach (Collider col in Physics.OverlapBox(new Vector3(transform.position.x, transform.position.y + 0.4f - ypos, transform.position.z + 0.25f), new Vector3(2.05f, 1.9f, 2.1f)))
        {
            if (col.GetComponent<Rigidbody>() && !col.GetComponent<PlayerHumanScript>())
            {
                Debug.Log("RpcElevatorITEMSTELEPORT ITEM DETECTED AND TELEPORTED");
                col.transform.position = new Vector3(col.transform.position.x, col.transform.position.y + ypos, col.transform.position.z);
            }

        }
    }
    /// <summary>
    /// On start, plays the source's own clip and then clip 1. On stop, halts the source, plays clip
    /// 2 and resets the scroll speeds and the aboard flag, so Update stops scrolling.
    /// </summary>
    [ClientRpc]
    void RpcElevatorStateChange(bool start)
    {
        if (start)
        {
            source.Play();
            source.PlayOneShot(elevatorSfxs[1]);
        }
        else
        {
            source.Stop();
            source.PlayOneShot(elevatorSfxs[2]);
            elevatorMat_vs = 0;
            elevatorMat_vsActual = 0;
            isLocalPlayerInElevator = false;
        }
    }

    /// <summary>
    /// Registers each client RPC handler by name; every string must match the one passed to
    /// SendRPCInternal.
    /// </summary>
    static ElevatorScript()
    {
        RegisterRpcDelegate(typeof(ElevatorScript), "RpcAfterSpawnPosSend", InvokeRpcRpcAfterSpawnPosSend);
        RegisterRpcDelegate(typeof(ElevatorScript), "RpcChangeDoorsState", InvokeRpcRpcChangeDoorsState);
        RegisterRpcDelegate(typeof(ElevatorScript), "RpcOuterElevatorDoorsSwitch", InvokeRpcRpcOuterElevatorDoorsSwitch);
        RegisterRpcDelegate(typeof(ElevatorScript), "RpcElevatorStartMoving", InvokeRpcRpcElevatorStartMoving);
        RegisterRpcDelegate(typeof(ElevatorScript), "RpcElevatorChangePosAndCheckTeleport", InvokeRpcRpcElevatorChangePosAndCheckTeleport);
        RegisterRpcDelegate(typeof(ElevatorScript), "RpcElevatorStateChange", InvokeRpcRpcElevatorStateChange);
    }

    /// <summary>
    /// Sync setter for Emergency; it marks dirty bit 1 and runs no hook.
    /// </summary>
    public bool NetworkEmergency
    {
        get
        {
            return Emergency;
        }
        [param: In]
        set
        {
            SetSyncVar(value, ref Emergency, 1uL);
        }
    }

    /// <summary>
    /// Each InvokeRpc handler logs and drops the call when no client is active. Otherwise it reads
    /// the arguments in the order its CallRpc method wrote them.
    /// </summary>
    protected static void InvokeRpcRpcAfterSpawnPosSend(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcAfterSpawnPosSend called on server.");
        }
        else
        {
            ((ElevatorScript)obj).RpcAfterSpawnPosSend(reader.ReadVector3());
        }
    }

    protected static void InvokeRpcRpcChangeDoorsState(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcChangeDoorsState called on server.");
        }
        else
        {
            ((ElevatorScript)obj).RpcChangeDoorsState(reader.ReadBoolean());
        }
    }

    protected static void InvokeRpcRpcOuterElevatorDoorsSwitch(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcOuterElevatorDoorsSwitch called on server.");
        }
        else
        {
            ((ElevatorScript)obj).RpcOuterElevatorDoorsSwitch(reader.ReadPackedInt32());
        }
    }

    /// <summary>
    /// Reads the start floor and then the destination, matching CallRpcElevatorStartMoving.
    /// </summary>
    protected static void InvokeRpcRpcElevatorStartMoving(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcElevatorStartMoving called on server.");
        }
        else
        {
            ((ElevatorScript)obj).RpcElevatorStartMoving(reader.ReadPackedInt32(), reader.ReadPackedInt32());
        }
    }

    protected static void InvokeRpcRpcElevatorChangePosAndCheckTeleport(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcElevatorChangePosAndCheckTeleport called on server.");
        }
        else
        {
            ((ElevatorScript)obj).RpcElevatorChangePosAndCheckTeleport(reader.ReadSingle());
        }
    }

    protected static void InvokeRpcRpcElevatorStateChange(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcElevatorStateChange called on server.");
        }
        else
        {
            ((ElevatorScript)obj).RpcElevatorStateChange(reader.ReadBoolean());
        }
    }

    /// <summary>
    /// Each CallRpc method fills a pooled writer with its arguments and sends the named RPC to
    /// clients.
    /// </summary>
    public void CallRpcAfterSpawnPosSend(Vector3 pos)
    {
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(pos);
        SendRPCInternal(typeof(ElevatorScript), "RpcAfterSpawnPosSend", writer, 0);
    }

    public void CallRpcChangeDoorsState(bool state)
    {
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(state);
        SendRPCInternal(typeof(ElevatorScript), "RpcChangeDoorsState", writer, 0);
    }

    public void CallRpcOuterElevatorDoorsSwitch(int floor)
    {
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.WritePackedInt32(floor);
        SendRPCInternal(typeof(ElevatorScript), "RpcOuterElevatorDoorsSwitch", writer, 0);
    }

    /// <summary>
    /// Writes the start floor before the destination; InvokeRpcRpcElevatorStartMoving reads them in
    /// that order.
    /// </summary>
    public void CallRpcElevatorStartMoving(int floor, int design)
    {
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.WritePackedInt32(floor);
        writer.WritePackedInt32(design);
        SendRPCInternal(typeof(ElevatorScript), "RpcElevatorStartMoving", writer, 0);
    }

    public void CallRpcElevatorChangePosAndCheckTeleport(float ypos)
    {
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(ypos);
        SendRPCInternal(typeof(ElevatorScript), "RpcElevatorChangePosAndCheckTeleport", writer, 0);
    }

    public void CallRpcElevatorStateChange(bool start)
    {
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(start);
        SendRPCInternal(typeof(ElevatorScript), "RpcElevatorStateChange", writer, 0);
    }

    /// <summary>
    /// Emergency is the only sync value. A full snapshot writes it alone, and a delta writes the
    /// mask, then the value if bit 1 is set.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool result = base.OnSerialize(writer, forceAll);
        if (forceAll)
        {
            writer.Write(Emergency);
            return true;
        }
        writer.WritePackedUInt64(base.syncVarDirtyBits);
        if ((base.syncVarDirtyBits & 1L) != 0L)
        {
            writer.Write(Emergency);
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Reads in OnSerialize's order and stores the value through NetworkEmergency.
    /// </summary>
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
        if (initialState)
        {
            bool networkEmergency = reader.ReadBoolean();
            NetworkEmergency = networkEmergency;
            return;
        }
        long num = (long)reader.ReadPackedUInt64();
        if ((num & 1L) != 0L)
        {
            bool networkEmergency2 = reader.ReadBoolean();
            NetworkEmergency = networkEmergency2;
        }
    }
}

/*
 * Grows a floor outward from seed spawn points. Each accepted room adds its tagged child points to
 * the list being walked. Points that overlap another room or come after the room limit get dead
 * ends, and offices then fill the office points collected along the way. Each choice that clients
 * must match comes from GetGenInt, which steps one static index through the game manager's number
 * table, so the order and count of draws must stay the same wherever the table is read. Once
 * everything is placed, colliders return to non-convex and wall materials are swapped. Then either
 * the next floor's generator takes over, or, on the server, a navmesh is baked and documents, a
 * bomb or corpses are spawned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using UnityEngine.AI;
using Random = UnityEngine.Random;
using UnityEngine.Events;

/// <summary>
/// Builds one floor on the server and mirrors every room, dead end and corpse to clients by RPC.
/// The server draws from the shared random table and the RPCs carry what it drew, so clients
/// build the same rooms and dead ends without drawing themselves.
/// </summary>
public class RandomRoomGenerationScript : NetworkBehaviour
{
    /// <summary>
    /// Stuff | public variables
    /// </summary>
    [SerializeField] private bool firstToGenerate = false;
    public int floor = 0;
    /// <summary>
    /// Overwritten in StartRandomGeneration with MapSize / 3 before generation runs.
    /// </summary>
    [SerializeField] private int MaxRooms = 100;
    /// <summary>
    /// Counts accepted rooms only, not offices. Once it reaches MaxRooms, each remaining spawn
    /// point gets a dead end instead of a room.
    /// </summary>
    int TotalRooms = 0;
    /// <summary>
    /// Static, so chained generators carry on from where the previous floor stopped instead of
    /// restarting the sequence.
    /// </summary>
    public static int currentGenNumber = 0;
    // spawn point list and etc
    [SerializeField] private List<Transform> spawnPoints = new List<Transform>();
    [SerializeField] private List<Transform> officePoints = new List<Transform>();
    /// <summary>
    /// Gets every light found on each generated room, including rooms later destroyed for
    /// overlapping. Start empties it.
    /// </summary>
    public static List<Light> lightstotal = new List<Light>();
    /// <summary>
    /// GameObjects
    /// </summary>
    public static RandomRoomGenerationScript inst = null;
    [SerializeField] private GameObject[] possibleRooms;
    [SerializeField] private GameObject[] possibleOffices;
    [SerializeField] private GameObject[] possibleEnds;
    [SerializeField] private GameObject generatorRoom;
    private bool GeneratorSpawned = false;
    [SerializeField] private GameObject[] randomObjects;
    [SerializeField] private GameObject[] randomRareObjects;
    [SerializeField] private GameObject docObject;
    public Material[] wallMats;
    public Material defMaterial;
    [SerializeField] private GameObject nextGenerationObj;
    /// <summary>
    /// Various data type lists
    /// </summary>
    private List<GameObject> roomsGeneratedTotal = new List<GameObject>();
    /// <summary>
    /// Vars
    /// </summary>
    private int roomLightRarity = 32;
    /// <summary>
    /// CheckRoom only sees colliders on this layer, so room colliders must sit on it to block each
    /// other.
    /// </summary>
    private int layermask = (1 << 8); // only layer 8 (256)
    /// <summary>
    /// Components
    /// </summary>
    NavMeshSurface navSurface;
    /// <summary>
    /// Holds the latest CheckRoom result and is set to true before each check.
    /// </summary>
    bool roomOverlaps = false;


    #region Enable
    /// <summary>
    /// Only the generator flagged firstToGenerate makes itself the current instance here.
    /// </summary>
    void OnEnable()
    {
        if (firstToGenerate)
        {
            inst = this;
        }
    }
    /// <summary>
    /// Static collections outlive scene loads, so they are emptied before this floor adds to them.
    /// </summary>
    void Start()
    {
        EndDoorScript.endDoorDict.Clear();
        lightstotal.Clear();
    }
    #endregion

    #region Generation Go!
    public void StartRandomGeneration ()
    {
        Debug.Log("game started: start random generation " + NetworkedGameManagerScript._instance.RandomGenerationSeed);
        // Integer division: a MapSize of 300 allows 100 rooms, and 100 allows 33.
        MaxRooms = NetworkedGameManagerScript._instance.MapSize / 3;
        StartCoroutine(RoomGeneration());
    } 

    /// <summary>
    /// Steps the shared index first, then reads. Mathf.Repeat(x, 511) keeps the index in 0..510, so
    /// 510 + 1 wraps to 0. The table value is then wrapped into [0, max), and a negative value
    /// comes out positive: -3 with max 10 gives 7. Each call uses up one entry, so adding or
    /// removing a call shifts every later draw.
    /// </summary>
    public int GetGenInt (int max)
    {
        currentGenNumber = (int)Mathf.Repeat(currentGenNumber + 1, 512 - 1);
        return (int)Mathf.Repeat(NetworkedGameManagerScript._instance.RandomGenNumbers[currentGenNumber], max);
    }

    IEnumerator RoomGeneration()
    {
        // Waits one frame before placing anything.
        yield return null;
        Debug.Log("start random generation coroutine");
        /// <summary>
        /// Level generation
        /// </summary>
        int n = 0;
        // Count is read again on each pass, and accepted rooms append their MapGen points, so the
        // loop keeps walking the list as it grows. Once the limit is reached, no more points are
        // added and the remaining ones are closed.
        while (n < spawnPoints.Count) // spawning rooms
        {
            if (TotalRooms < MaxRooms)
            {
                // All four draws happen before the mod overrides below, so every room uses up the
                // same number of table entries whatever the game mod is.
                int GenBundle = GetGenInt(100);
                int GenRoom = GetGenInt(possibleRooms.Length);
                // Odd draws mirror the room, which is 50 of the 100 values.
                bool GenMirror = ((GetGenInt(100) % 2 == 1) ? (true) : (false));
                bool GenLights = ((GetGenInt(100) % roomLightRarity == 1) ? (true) : (false));
                if (NetworkedGameManagerScript._instance.gamemod == NetworkedGameManagerScript.GameModificator.LightsOut) {
                    GenLights = false;
                }
                if (NetworkedGameManagerScript._instance.gamemod == NetworkedGameManagerScript.GameModificator.LightenUp) {
                    GenLights = true;
                }
                // Built locally first. The RPC goes out only after the room passes the overlap
                // check.
                GameObject genRoom = GenerateRoom(spawnPoints[n].position, spawnPoints[n].rotation.eulerAngles.y, GenBundle, GenRoom, false, GenMirror, GenLights);
                roomOverlaps = true;
                // The convex collider is synced and two physics steps are waited out before
                // CheckRoom runs its overlap query against the placed room.
                for (int i = 0; i < 1; i++)
                {
                    genRoom.GetComponent<RandomRoomScript>().roomCollider.convex = true;
                    Physics.SyncTransforms();
                    yield return new WaitForFixedUpdate();
                    yield return new WaitForFixedUpdate();
                    roomOverlaps = CheckRoom(genRoom);
                }
                // A rejected room is replaced by a dead end and destroyed. No spawn RPC was sent,
                // so clients never build it. The dead end uses up one more draw.
                if (roomOverlaps == true)
                {
                    Debug.Log("ROOM WAS DELETED");
                    GenerateBrickEnd(spawnPoints[n]);
                    Destroy(genRoom);
                }
                else
                {
                    roomsGeneratedTotal.Add(genRoom);
                    genRoom.GetComponent<RandomRoomScript>().ChangeBundle(GenBundle);
                    // Sends the placed room's position and yaw with the drawn values. The host
                    // skips it in RpcSpawnRoom because it already has the room.
                    CallRpcSpawnRoom(genRoom.transform.position, genRoom.transform.rotation.eulerAngles.y, GenBundle, GenRoom, false, GenMirror, GenLights);
                    TotalRooms++;
                    roomOverlaps = false;
                    // Draws divisible by 3 (0, 3, ... 99) are 34 of the 100 values. The door goes
                    // at the point this room grew from.
                    if ((GetGenInt(100) % 3) == 0) { 
                        GenerateDoor(spawnPoints[n]);
                    }
                    // Includes the room's own root transform. Office points are only collected
                    // here and filled after all rooms are placed.
                    foreach (Transform point in genRoom.GetComponentsInChildren<Transform>())
                    {
                        if (point.gameObject.tag == "MapGen")
                        {
                            spawnPoints.Add(point);
                        }
                        if (point.gameObject.tag == "MapGenOffice")
                        {
                            officePoints.Add(point);
                        }
                    }
                }
            }
            else
            {
                // Over the room limit, so no draws for a room are taken, only the dead-end index.
                GenerateBrickEnd(spawnPoints[n]);
            }
            n++;
        }
        n = 0;
        // Offices are not capped by MaxRooms and add no new points, so this loop ends at the
        // office points gathered by the room loop.
        while (n < officePoints.Count) // spawning offices
        {
            // The draws come in the same order as in the room loop: bundle, office index, mirror,
            // lights. The RPC sends them in that order, so clients rebuild the same office.
            int GenBundle = GetGenInt(100);
            int GenRoom = GetGenInt(possibleOffices.Length);
            bool GenMirror = ((GetGenInt(100) % 2 == 1) ? (true) : (false));
            bool GenLights = ((GetGenInt(100) % roomLightRarity == 1) ? (true) : (false));
            if (NetworkedGameManagerScript._instance.gamemod == NetworkedGameManagerScript.GameModificator.LightsOut) {
                GenLights = false;
            }
            if (NetworkedGameManagerScript._instance.gamemod == NetworkedGameManagerScript.GameModificator.LightenUp) {
                GenLights = true;
            }
            GameObject genRoom = GenerateRoom(officePoints[n].position, officePoints[n].rotation.eulerAngles.y, GenBundle, GenRoom, true, GenMirror, GenLights);
            roomOverlaps = true;
            for (int i = 0; i < 1; i++)
            {
                genRoom.GetComponent<RandomRoomScript>().roomCollider.convex = true;
                Physics.SyncTransforms();
                yield return new WaitForFixedUpdate();
                yield return new WaitForFixedUpdate();
                roomOverlaps = CheckRoom(genRoom);
            }
            if (roomOverlaps == true)
            {
                Debug.Log("ROOM WAS DELETED");
                GenerateBrickEnd(officePoints[n]);
                Destroy(genRoom);
            }
            else
            {
                roomsGeneratedTotal.Add(genRoom);
                genRoom.GetComponent<RandomRoomScript>().ChangeBundle(GenBundle);
                CallRpcSpawnRoom(genRoom.transform.position, genRoom.transform.rotation.eulerAngles.y, GenBundle, GenRoom, true, GenMirror, GenLights);
                // Every accepted office gets an item roll and a door, while rooms get a door only
                // on the 34-in-100 draw.
                GenerateRandomItem(genRoom.transform);
                roomOverlaps = false;
                GenerateDoor(officePoints[n]);
            }

            n++;
        }
        // Holds only accepted rooms and offices, so destroyed rooms are skipped. Colliders go back
        // to non-convex before the navmesh bake further down reads them.
        for (int i = 0; i < roomsGeneratedTotal.Count; i++)
        {
            GameObject room = roomsGeneratedTotal[i];
            room.GetComponent<RandomRoomScript>().roomCollider.convex = false;
            room.GetComponent<RandomRoomScript>().PlaceRandomProps();
        }
        Debug.Log("end random generation coroutine");

        // inst moves to the next generator before it starts, so its rooms take wall materials from
        // it. Only the last generator in the chain bakes the navmesh and spawns pickups.
        if (nextGenerationObj != null && nextGenerationObj.activeInHierarchy) {
            inst = nextGenerationObj.GetComponent<RandomRoomGenerationScript>();
            nextGenerationObj.GetComponent<RandomRoomGenerationScript>().StartRandomGeneration();
        }
        else if (NetworkedGameManagerScript._instance.isServer)
        {
            /// <summary>
            /// NavMesh creation
            /// </summary>
            navSurface = gameObject.AddComponent<NavMeshSurface>();
            // Collects geometry from physics colliders, restricted by the layer mask below.
            navSurface.useGeometry = NavMeshCollectGeometry.PhysicsColliders;
            navSurface.layerMask = ~56836;
            Physics.SyncTransforms();
            // Two physics steps after syncing, so the colliders made non-convex above are in place
            // when the bake reads them.
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();
            navSurface.BuildNavMesh();

            GameObject[] spawns = GameObject.FindGameObjectsWithTag("InGameSpawn");

            /// <summary>
            /// doc spawning
            /// </summary>
            if (NetworkedGameManagerScript._instance.currentGameMode == NetworkedGameManagerScript.GameMode.DocumentFetch || 
                NetworkedGameManagerScript._instance.currentGameMode == NetworkedGameManagerScript.GameMode.DocumentFetchPlus)
            {
                // A DocsAmount of -5 picks the count with Random.Range(1, 65), which gives 1 to
                // 64. Otherwise the configured amount is used.
                int docsnumber = (NetworkedGameManagerScript._instance.DocsAmount == -5) ? (Random.Range(1, 64 + 1)) : (NetworkedGameManagerScript._instance.DocsAmount);
                for (int i = 0; i < docsnumber; i++)
                {
                    // Documents use UnityEngine.Random rather than the shared table. They reach
                    // clients as network-spawned objects, not through matching draws.
                    Transform spawnpoint = spawns[Random.Range(0, spawns.Length)].transform;
                    GameObject doc = Instantiate(docObject);
                    NetworkServer.Spawn(doc);
                    // Placed one unit behind the spawn point's facing, then thrown with an impulse
                    // along its random forward.
                    doc.transform.position = spawnpoint.position - spawnpoint.forward;
                    doc.transform.rotation = Random.rotation;
                    doc.GetComponent<Rigidbody>().AddForce(doc.transform.forward * 100, ForceMode.Impulse);
                }
            }

            // DemoSquad gets a single bomb and no corpses.
            if (NetworkedGameManagerScript._instance.currentGameMode == NetworkedGameManagerScript.GameMode.DemoSquad)
            {
                Transform spawnpoint = spawns[Random.Range(0, spawns.Length)].transform;
                DS_placeBomb(spawnpoint.position);
            }
            else
            {
                for (int i = 0; i < Random.Range(8, 16); i++)
                {
                    Transform spawnpoint = spawns[Random.Range(0, spawns.Length)].transform;
                    // Only the position is sent, and each machine places its own corpse.
                    CallRpcCreateCorpse(spawnpoint.position);
                }
            }

            // Reports completion only after the bake and spawns above.
            NetworkedGameManagerScript._instance.MapGenerationCompleted();
        }
    }
    #endregion

    /// <summary>
    /// Spawning stuff
    /// </summary>

    /// <summary>
    /// Rpc ClientRpcs for client compartibility
    /// </summary>
    #region Corpse Spawning
    [ClientRpc]
    void RpcCreateCorpse (Vector3 pos)
    {
        CreateCorpse(pos);
    }
    /// <summary>
    /// Drops a ray straight down from the sent point and places the corpse 0.758 above the hit. The
    /// yaw comes from each machine's own Random, so corpse headings can differ between machines.
    /// </summary>
    void CreateCorpse(Vector3 pos)
    {
        RaycastHit hit;
        Physics.Raycast(pos, Vector3.down, out hit);
        Instantiate((GameObject)Resources.Load("RandGen_roomCorpse"), hit.point + Vector3.up * 0.758f, Quaternion.Euler(0, Random.Range(0, 360), 0));
    }

    /// <summary>
    /// Server-side only: the bomb is network-spawned, and its position is set again after Spawn.
    /// </summary>
    void DS_placeBomb (Vector3 pos)
    {
        RaycastHit hit;
        Physics.Raycast(pos, Vector3.down, out hit);
        GameObject bomb = Instantiate((GameObject)Resources.Load("DemoSquadBomb"), hit.point, Quaternion.Euler(0, 0, 0));
        NetworkServer.Spawn(bomb);
        bomb.transform.position = hit.point;
    }
    #endregion

    #region Generate Room
    /// <summary>
    /// The server loops and RpcSpawnRoom both call this, so the same parameters give the same room
    /// on every machine. The office flag picks which array the index reads from.
    /// </summary>
    GameObject GenerateRoom (Vector3 pos, float yrot, int bundle, int room, bool office, bool mirrored, bool lights)
    {
        GameObject genRoom;
        if (office == false)
        {
            genRoom = Instantiate(possibleRooms[room]);
        }
        else
        {
            genRoom = Instantiate(possibleOffices[room]);
        }
        genRoom.transform.position = pos;
        genRoom.transform.rotation = Quaternion.Euler(0f, yrot, 0f);
        if (mirrored == true)
        {
            // A negative x scale flips the room's layout.
            genRoom.transform.localScale = new Vector3(-1.027f, 1.027f, 1.027f);
        }
        genRoom.GetComponent<RandomRoomScript>().ChangeBundle(bundle);
        // Lights are collected before SwitchLights runs, so ones switched off here are still in
        // the list for ActivateLights.
        lightstotal.AddRange(genRoom.GetComponentsInChildren<Light>());
        genRoom.GetComponent<RandomRoomScript>().SwitchLights(lights);
        return genRoom;
    }

    [ClientRpc]
    void RpcSpawnRoom(Vector3 pos, float yrot, int bundle, int room, bool office, bool mirrored, bool lights)
    {
        // The host already built this room in the generation loop.
        if (!isServer) // no doubles 
        {
            GenerateRoom(pos, yrot, bundle, room, office, mirrored, lights);
        }
    }

    /// <summary>
    /// Builds nothing itself. It draws the dead-end index and broadcasts it, and RpcCreateBrickEnd
    /// makes the object on every client, host included.
    /// </summary>
    void GenerateBrickEnd (Transform point)
    {
        CallRpcCreateBrickEnd(point.position, point.rotation.eulerAngles.y, GetGenInt(possibleEnds.Length));
    }

    /// <summary>
    /// Runs on every client, host included, with the dead end that the server drew, so a pure
    /// client, whose shared index the room loops never move, builds the same one.
    /// </summary>
    [ClientRpc]
    void RpcCreateBrickEnd (Vector3 pos, float yrot, int end) {
        GameObject brickend = Instantiate(possibleEnds[end]);
        brickend.transform.position = new Vector3(pos.x, pos.y, pos.z);
        brickend.transform.rotation = Quaternion.Euler(0f, yrot, 0f);
    }

    #endregion

    #region Door Generation/Item Generation
    /// <summary>
    /// Runs on the server only. The door is network-spawned and its fields are set through the
    /// Network properties after Spawn. Clearance is 0..5, passcode 0..9998, and the name is two
    /// letters plus two digits from 0 to 8, for example "kQ37". These use UnityEngine.Random, so
    /// they take nothing from the shared table.
    /// </summary>
    void GenerateDoor(Transform point)
    {
        if (NetworkedGameManagerScript._instance.isServer)
        {
            // generating door
            GameObject door = Instantiate((GameObject)Resources.Load("Door"));
            NetworkServer.Spawn(door);
            door.GetComponent<DoorScript>().NetworkClearanceLevel = Random.Range(0, 6);
            door.GetComponent<DoorScript>().NetworkPasscode = Random.Range(0, 9999);
            string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            door.GetComponent<DoorScript>().NetworkDoorName = string.Format("{0}{1}{2}{3}", chars[Random.Range(0, chars.Length)], chars[Random.Range(0, chars.Length)], Random.Range(0, 9), Random.Range(0, 9));
            door.GetComponent<DoorScript>().NetSetTransform(point.position, point.rotation.eulerAngles.y);
            // Rolls of 76 to 99 (24 in 100) open the door, but only at clearance 3 or lower.
            if (Random.Range(0, 100) > 75) // open some doors
            {
                if (door.GetComponent<DoorScript>().ClearanceLevel <= 3)
                {
                    door.GetComponent<DoorScript>().InteractWithDoor();
                }
            }
        }
    }
    /// <summary>
    /// The server rolls 0..99. Rolls of 0 to 35 spawn nothing, 36 to 85 draw from randomObjects,
    /// and 86 to 99 from randomRareObjects. Every item in one call comes from the same pool.
    /// </summary>
    void GenerateRandomItem(Transform point)
    {
        if (!NetworkedGameManagerScript._instance.isServer) { return; }

        int GenObject = Random.Range(0, 100);
        if (GenObject > 35)
        {
            for (int i = 0; i < Random.Range(0, 3) + 1; i++)
            {
                GameObject item;
                if (GenObject > 85)
                {
                    item = Instantiate(randomRareObjects[Random.Range(0, randomRareObjects.Length)]);
                }
                else
                {
                    item = Instantiate(randomObjects[Random.Range(0, randomObjects.Length)]);
                }
                NetworkServer.Spawn(item);
                item.transform.position = point.position - point.forward;
                item.transform.rotation = Random.rotation;
                item.GetComponent<Rigidbody>().AddForce(item.transform.forward * 100, ForceMode.Impulse);
            }
        }
    }
    #endregion

    #region Other
    /// <summary>
    /// Turns on every collected light, whatever SwitchLights set when the room was built.
    /// </summary>
    public void ActivateLights()
    {
        foreach (Light light in lightstotal)
        {
            // Rooms removed for overlapping leave destroyed lights behind.
            if (light != null) light.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Returns true when a collider from another room overlaps. The box is the collider's world
    /// bounds with half-extents cut to 90%: bounds of 20 x 4 x 10 give 9, 1.8 and 4.5. Only the
    /// collider's z angle rotates the box. Hits that share the room collider's parent count as the
    /// room itself.
    /// </summary>
    bool CheckRoom(GameObject room)
    {
        MeshCollider roomcollider = room.GetComponent<RandomRoomScript>().roomCollider;
        roomcollider.convex = true;
        Bounds bounds = roomcollider.bounds;
        Debug.Log(bounds.size);
        Vector3 sizes = bounds.size / 2;
        sizes.x = Mathf.Abs(sizes.x) * 0.9f; // some side space
        sizes.y = Mathf.Abs(sizes.y) * 0.9f; // some side space
        sizes.z = Mathf.Abs(sizes.z) * 0.9f; // some side space
        Collider[] overlaps = Physics.OverlapBox(bounds.center, sizes, Quaternion.identity * Quaternion.Euler(0, 0, roomcollider.transform.rotation.eulerAngles.z), layermask);
        if (overlaps.Length != 0) {
            foreach (Collider coll in overlaps) {
                if (coll.transform.parent != roomcollider.transform.parent)
                {
                    Debug.Log("[RGS] Room intersection detected: removing new room");
                    return true;
                }
                else
                {
                    Debug.Log("[RGS] Room is intersecting with itself: skipped");
                    continue;
                }

            }
            return false;
        }
        else
        {
            Debug.Log("[RGS] New room is not intersecting with any of the current rooms");
            return false;
        }
    }
    #endregion

    /// <summary>
    /// Mirror dispatches incoming RPCs by the type and the method name string given here, so
    /// renaming an RPC means changing its string too.
    /// </summary>
    static RandomRoomGenerationScript()
    {
        RegisterRpcDelegate(typeof(RandomRoomGenerationScript), "RpcCreateCorpse", InvokeRpcRpcCreateCorpse);
        RegisterRpcDelegate(typeof(RandomRoomGenerationScript), "RpcSpawnRoom", InvokeRpcRpcSpawnRoom);
        RegisterRpcDelegate(typeof(RandomRoomGenerationScript), "RpcCreateBrickEnd", InvokeRpcRpcCreateBrickEnd);
    }

    /// <summary>
    /// Logs an error instead of running when no client is active.
    /// </summary>
    protected static void InvokeRpcRpcCreateCorpse(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcCreateCorpse called on server.");
        }
        else
        {
            ((RandomRoomGenerationScript)obj).RpcCreateCorpse(reader.ReadVector3());
        }
    }

    /// <summary>
    /// Reads in exactly the order CallRpcSpawnRoom writes: position, yaw, packed bundle, packed
    /// room index, then office, mirrored and lights. The two sides must change together.
    /// </summary>
    protected static void InvokeRpcRpcSpawnRoom(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSpawnRoom called on server.");
        }
        else
        {
            ((RandomRoomGenerationScript)obj).RpcSpawnRoom(reader.ReadVector3(), reader.ReadSingle(), reader.ReadPackedInt32(), reader.ReadPackedInt32(), reader.ReadBoolean(), reader.ReadBoolean(), reader.ReadBoolean());
        }
    }

    /// <summary>
    /// Reads position, yaw and packed end index, matching CallRpcCreateBrickEnd.
    /// </summary>
    protected static void InvokeRpcRpcCreateBrickEnd(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcCreateBrickEnd called on server.");
        }
        else
        {
            ((RandomRoomGenerationScript)obj).RpcCreateBrickEnd(reader.ReadVector3(), reader.ReadSingle(), reader.ReadPackedInt32());
        }
    }

    /// <summary>
    /// Writes the arguments to a pooled writer and sends the RPC on channel 0.
    /// </summary>
    public void CallRpcCreateCorpse(Vector3 pos)
    {
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(pos);
        SendRPCInternal(typeof(RandomRoomGenerationScript), "RpcCreateCorpse", writer, 0);
    }

    /// <summary>
    /// Any change to the write order must be made in InvokeRpcRpcSpawnRoom as well.
    /// </summary>
    public void CallRpcSpawnRoom(Vector3 pos, float yrot, int bundle, int room, bool office, bool mirrored, bool lights)
    {
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(pos);
        writer.Write(yrot);
        writer.WritePackedInt32(bundle);
        writer.WritePackedInt32(room);
        writer.Write(office);
        writer.Write(mirrored);
        writer.Write(lights);
        SendRPCInternal(typeof(RandomRoomGenerationScript), "RpcSpawnRoom", writer, 0);
    }

    /// <summary>
    /// Its write order must match InvokeRpcRpcCreateBrickEnd.
    /// </summary>
    public void CallRpcCreateBrickEnd(Vector3 pos, float yrot, int end)
    {
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(pos);
        writer.Write(yrot);
        writer.WritePackedInt32(end);
        SendRPCInternal(typeof(RandomRoomGenerationScript), "RpcCreateBrickEnd", writer, 0);
    }
}

using Mirror;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Networked door whose health, open state, clearance level and name are synced from the server;
/// each hook updates animation, sound or label text on clients.
/// </summary>
public class DoorScript : NetworkBehaviour
{
    [SyncVar(hook = "OnDoorHealthChange")]
    public float DoorHealth = 2000f;
    [SyncVar(hook = "OnIsOpenedChange")]
    public bool isOpened = false;
    [SyncVar]
    public int Passcode = 1234;
    [SerializeField]
    GameObject particles;
    [SerializeField]
    NavMeshObstacle navComp;
    float CooldownTimer;
    [SyncVar(hook = "OnClearanceLevelChange")]
    public int ClearanceLevel;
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

    void OnClearanceLevelChange(int change)
    {
        // On clients the hook runs instead of the field assignment, so the new value is copied
        // into the field here; the server already holds it.
        if (!isServer)
        {
            this.ClearanceLevel = change;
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
            this.DoorName = change;
        }
        if (nameInfo.Length != 0)
        {
            foreach (var piece in nameInfo)
            {
                piece.text = "" + change;
            }
        }

    }
    void OnIsOpenedChange(bool change)
    {
        if (!isServer)
        {
            this.isOpened = change;
        }
        // The sound plays on every change, whether the door is opening or closing.
        CustomAudioSourceScript.PlayClipAtPoint(doorOpenSound, this.transform.position, 0.3f);
        anim.SetBool("Closed", !change);

    }

    public void NetSetTransform(Vector3 pos, float yrot)
    {
        RpcSetTransform(pos, yrot);
    }
    [ClientRpc]
    void RpcSetTransform(Vector3 pos, float yrot)
    {
        // Lowers the door 2.06 below the given position, so callers pass a point 2.06 above where
        // the door should stand.
        transform.position = new Vector3(pos.x, pos.y-2.06f, pos.z);
        transform.rotation = Quaternion.Euler(0, yrot, 0);
        transform.localScale = new Vector3(1, 1, 1);
    }
    void OnDoorHealthChange(float change)
    {
        if (!isServer)
        {
            this.DoorHealth = change;
        }
        if (change <= 0)
        {
            anim.SetBool("NoHealth", true);
            particles.SetActive(true);
        }
        // Random.Range with ints excludes the upper bound, so this only ever loads "doorbust1" or
        // "doorbust2".
        CustomAudioSourceScript.PlayClipAtPoint((AudioClip)Resources.Load("doorbust" + Random.Range(1, 3)), this.transform.position, 1.5f);
    }
    public void HurtDoor(float dmg)
    {
        // Health is clamped at zero, so further damage leaves it at zero.
        DoorHealth -= dmg;
        if (DoorHealth <= 0)
        {
            if (DoorHealth < 0)
            {
                DoorHealth = 0;
            }
            // With health gone the obstacle is switched off so agents can path through the broken
            // door.
            navComp.enabled = false;
        }
    }
    public void InteractWithDoor()
    {

        // The 0.7 second cooldown stops rapid toggling; Update counts it down each frame.
        if (CooldownTimer <= 0f)
        {
            CooldownTimer = 0.7f;
            this.isOpened = !isOpened;
            // The obstacle is active only while the door is closed.
            navComp.enabled = !isOpened;
        }
    }
    private void Start()
    {
        anim.SetBool("Closed", !isOpened);
        // Clearance 0 to 5 sets health to 200 + 125 per level, so level 3 gives 575; level 6 and
        // up keeps the serialized value.
        if (ClearanceLevel < 6)
        {
            DoorHealth = 200 + (125 * ClearanceLevel);
        }
    }
    private void Update()
    {
        if (CooldownTimer > 0f)
        {
            CooldownTimer -= Time.deltaTime;
        }
    }
}

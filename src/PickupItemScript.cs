/*
 * A networked pickup that passes its weapon id and synced ammo count to the player's
 * WeaponManager, and plays a collision sound on impact. AmmoIn is a Mirror SyncVar tracked by
 * dirty bit 1: the NetworkAmmoIn setter marks it changed, and OnSerialize and OnDeserialize either
 * send it in full or send a dirty mask followed by the value only when that bit is set.
 */
using UnityEngine;
using Mirror;
using System.Runtime.InteropServices;

public class PickupItemScript : NetworkBehaviour
{
    public Vector2Int pickUpSfx_Id = new Vector2Int(11, 14);
    public int inventoryId;
    [SyncVar] public int AmmoIn;
    [SerializeField] AudioClip[] physCollideSfx;

    public bool PickUpItem(PlayerScript player)
    {
        // Read before AddWeapon; when the weapon is unloadable, a successful add leaves the pickup
        // in the world.
        bool selfDestruct = !player.GetComponentInChildren<WeaponManager>().IsWeaponUnloadable(inventoryId);
        bool addSuccess = player.GetComponentInChildren<WeaponManager>().AddWeapon(inventoryId, AmmoIn);
        if (addSuccess)
        {
            if (selfDestruct) Destroy(this.gameObject);
            return true;
        }
        // A failed add keeps the pickup and reports false.
        return false;
    }

    /// <summary>
    /// Volume grows with impact: an impulse magnitude of 50 gives 0.3 + 50 / 100 = 0.8.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        //Local
        CustomAudioSourceScript.PlayClipAtPoint(physCollideSfx[Random.Range(0, physCollideSfx.Length)], transform.position, 0.3f + (collision.impulse.magnitude / 100));
    }

    public int NetworkAmmoIn
    {
        get
        {
            return AmmoIn;
        }
        [param: In]
        set
        {
            // Bit 1 is the same mask OnSerialize writes and OnDeserialize tests for AmmoIn.
            SetSyncVar(value, ref AmmoIn, 1uL);
        }
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool result = base.OnSerialize(writer, forceAll);
        // A full sync writes the value with no dirty mask, matching the initialState branch of
        // OnDeserialize.
        if (forceAll)
        {
            writer.WritePackedInt32(AmmoIn);
            return true;
        }
        // The mask goes first so the reader knows whether an ammo value follows.
        writer.WritePackedUInt64(base.syncVarDirtyBits);
        if ((base.syncVarDirtyBits & 1L) != 0L)
        {
            writer.WritePackedInt32(AmmoIn);
            result = true;
        }
        return result;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
        if (initialState)
        {
            int networkAmmoIn = reader.ReadPackedInt32();
            // Assigning through the property routes the incoming value through SetSyncVar.
            NetworkAmmoIn = networkAmmoIn;
            return;
        }
        long num = (long)reader.ReadPackedUInt64();
        if ((num & 1L) != 0L)
        {
            int networkAmmoIn2 = reader.ReadPackedInt32();
            NetworkAmmoIn = networkAmmoIn2;
        }
    }
}

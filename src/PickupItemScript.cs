using UnityEngine;
using Mirror;

public class PickupItemScript : NetworkBehaviour
{
    public Vector2Int pickUpSfx_Id = new Vector2Int(11, 14);
    public int inventoryId;
    [SyncVar] public int AmmoIn;
    [SerializeField] AudioClip[] physCollideSfx;

    public bool PickUpItem(PlayerScript player)
    {
        // Checked before adding, so the unloadable state reflects the weapon before pickup.
        bool selfDestruct = !player.GetComponentInChildren<WeaponManager>().IsWeaponUnloadable(inventoryId);
        bool addSuccess = player.GetComponentInChildren<WeaponManager>().AddWeapon(inventoryId, AmmoIn);
        if (addSuccess)
        {
            // The pickup is removed only when the add succeeded and the weapon is not unloadable;
            // otherwise it stays in the world.
            if (selfDestruct) Destroy(this.gameObject);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Plays locally only; volume is 0.3 plus impulse/100, so an impulse of 20 gives 0.5.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        //Local
        CustomAudioSourceScript.PlayClipAtPoint(physCollideSfx[Random.Range(0, physCollideSfx.Length)], transform.position, 0.3f + (collision.impulse.magnitude / 100));
    }
}

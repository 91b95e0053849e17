/*
 * Runs a thrown flare or flashbang on each client, timed with Invoke from Start. A flare hides all
 * of its effect objects after 35 seconds. A flashbang goes off after 3 seconds and shows its flash
 * and effects. Each client then decides whether to stun only its own local player. The server
 * alone applies the physics kick and stuns corrupted bots nearby. After 0.1 seconds
 * FlashbangImplode turns the flash off, and the server adds a spin.
 */
using UnityEngine;
using Mirror;

public class ThrowableFlareScript : NetworkBehaviour
{
    public enum ThrowableType { Flare, Flashbang }
    public ThrowableType type;

    [SerializeField]
    GameObject[] spec_objs;


    private void Start()
    {
        if (type == ThrowableType.Flare)
        {
            Invoke("EliminateFlare", 35);
        }
        if(type == ThrowableType.Flashbang)
        {
            Invoke("FlashbangExplode", 3);
        }
    }

    void EliminateFlare()
    {
        foreach (GameObject obj in spec_objs)
        {
            obj.SetActive(false);
        }
    }

    void FlashbangExplode()
    {
        // spec_objs[0] is the flash that FlashbangImplode hides again; [1] must have an
        // AudioSource. The array needs at least four entries.
        spec_objs[0].SetActive(true);
        spec_objs[2].SetActive(true);
        spec_objs[3].SetActive(true);
        spec_objs[1].GetComponent<AudioSource>().Play();

        PlayerScript player = NetworkedGameManagerScript._instance.localGamePlayer;
        if (!player.Corrupted)
        {
            Debug.Log("FLASHBANG: the local player is not corrupted");
            // A player who is not corrupted is stunned only with a clear line within 20 units. The
            // ray aims 0.1 above the player's origin, and the first collider it hits must be that
            // player, so walls block the stun.
            if (Physics.Raycast(transform.position, player.transform.position + Vector3.up * 0.1f - transform.position, out RaycastHit hit, 20))
            {
                Debug.Log("FLASHBANG: raycast hit");
                if (hit.collider.GetComponent<PlayerScript>() == player)
                {
                    Debug.Log("FLASHBANG: raycast hit the player -> stunned");
                    player.StunPlayer();
                }
            }
        }
        else
        {
            Debug.Log("FLASHBANG: the local player is corrupted");
            // A corrupted player is stunned by distance alone, whether or not anything is in the
            // way.
            if (Vector3.Distance(transform.position, player.transform.position) < 20)
            {
                Debug.Log("FLASHBANG: local player is in range -> stunned");
                player.GetComponent<PlayerScript>().StunPlayer();
            }
        }
        // Bots and the rigidbody are handled only on the server, so the impulse and bot stuns
        // happen once and not on every client.
        if (isServer)
        {
            GetComponent<Rigidbody>().AddForce(Vector3.up * 40, ForceMode.Impulse);
            foreach (Collider sphere_col in Physics.OverlapSphere(transform.position, 20))
            {
                // Only objects tagged Player that carry a BotScript count, and only corrupted bots
                // get stunned.
                if (sphere_col.tag == "Player" && sphere_col.GetComponent<BotScript>())
                {
                    BotScript bot_in_range = sphere_col.GetComponent<BotScript>();
                    if (bot_in_range.Corrupted)
                    {
                        bot_in_range.StunBot();
                    }
                }
            }
        }
        // The flash stays visible for 0.1 seconds before FlashbangImplode hides it.
        Invoke("FlashbangImplode", 0.1f);
    }

    void FlashbangImplode()
    {
        spec_objs[0].SetActive(false);
        if (isServer)
        {
            GetComponent<Rigidbody>().AddTorque(new Vector3(0, 365, 365), ForceMode.Impulse);
        }
    }
}

using UnityEngine;
using Mirror;

public class ParentScript : MonoBehaviour
{

    // OnTriggerEnter is called when the Collider other enters the trigger.
    void OnTriggerEnter(Collider other)
    {
        // Only the local player is reparented, so each client moves just its own player with this
        // object.
        if (other.gameObject.tag == "Player" && other.GetComponent<NetworkIdentity>().isLocalPlayer)
        {
            other.transform.SetParent(transform);
        }
    }
    // OnTriggerExit is called when the Collider other has stopped touching the trigger.
    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Player" && other.GetComponent<NetworkIdentity>().isLocalPlayer)
        {
            // Unparents to the scene root on leaving, so the player stops being carried.
            other.transform.SetParent(null);
        }    
    }
}

/*
 * Spawns a gore burst: each child line stretches toward a random surface within 30 units, then, on
 * the server only, nearby players lose health.
 */
using UnityEngine;
using Mirror;



public class MeatExplosionScript : MonoBehaviour
{
    LineRenderer[] meatLines;
    void Start()
    {
        meatLines = GetComponentsInChildren<LineRenderer>();
        foreach (LineRenderer meatLine in meatLines)
        {
            if(Physics.Raycast(transform.position, Random.onUnitSphere, out RaycastHit hitInfo, 30f))
            {
                meatLine.SetPosition(1, hitInfo.point - transform.position);
                meatLine.widthMultiplier = Random.Range(0.2f, 0.7f);
            }
        }

        if(!NetworkedGameManagerScript._instance.isServer)
        {
            return;
        }

        foreach (PlayerHumanScript player in FindObjectsOfType<PlayerHumanScript>())
        {
            // 225 is 15 squared; at 5 units away the loss is (15 - 5) * 4 = 40, at the centre 60.
            if ((transform.position - player.transform.position).sqrMagnitude < 225)
            {
                player.NetworkPlayerHealth = player.PlayerHealth - (15f - (transform.position - player.transform.position).magnitude) * 4;
            }
        }
    }

}

/*
 * Moves the local player 75 units up or down, choosing the direction from which 75-unit floor band
 * this stairwell sits in.
 */
using UnityEngine;

public class StairwellTeleportScript : MonoBehaviour
{
    public void TeleportPlayerToFloor()
    {
        // For example, y = -80 gives -1.07, which rounds to -1, so the player goes down 75. Any
        // other band, such as y = 0, sends the player up 75.
        int direction = Mathf.RoundToInt(transform.position.y / 75) == -1 ? -1 : 1;
        NetworkedGameManagerScript._instance.localGamePlayer.transform.position += Vector3.up * direction * 75;
    }
}

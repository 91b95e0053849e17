/*
 * Replaces a connection's current player object with a newly spawned player instance at a network
 * start position.
 */
using UnityEngine;
using Mirror;

public class GamePlayerScript : NetworkBehaviour
{
    public void PlayerReady(bool hardcoreCorrect)
    {
        GameObject replaceMinimalPlayer = (GameObject) Instantiate(Resources.Load("PlayerInstance"), NetworkManager.singleton.GetStartPosition().position, Quaternion.Euler(Vector3.zero));
        NetworkServer.ReplacePlayerForConnection(connectionToClient, replaceMinimalPlayer);
        // Removes the replaced object from the server and every client.
        NetworkServer.Destroy(gameObject);
    }
    
}

using Mirror;
using UnityEngine;

/// <summary>
/// Scene component that turns the lobby view off once a round begins.
/// </summary>
public class GameRoundManager : MonoBehaviour
{
    [SerializeField]
    private GameObject[] lobbycameras;

    [SerializeField]
    private GameObject thirdFloor;
    

    public void DisableLobbyCamera()
    {
        //This Function disables all lobby cameras and hides the third floor if we play the hardcore mode
        foreach (GameObject g in lobbycameras)
        {
            g.SetActive(false);
        }
        // Assumes the networked manager singleton already exists; a null _instance here throws.
        if(NetworkedGameManagerScript._instance.currentGameMode == NetworkedGameManagerScript.GameMode.Hardcore)
        {
            thirdFloor.SetActive(false);
        }
    }
}

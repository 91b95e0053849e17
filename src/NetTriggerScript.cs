/*
 * Runs an action chosen in the Inspector when a collider enters this trigger, for player-tagged
 * objects that aren't corrupted and only while the trigger is unused. Each action runs only on the
 * client whose own player entered, so hints, score and ending steps stay local. Only the
 * flashlight task marks the trigger as used.
 */
using UnityEngine;
using UnityEngine.Events;
using Mirror;



public class NetTriggerScript : NetworkBehaviour
{
    private bool isActive;

    [SerializeField]
    private TriggerTask task;

    private void OnTriggerEnter(Collider other)
    {
        // The tag test comes first so PlayerScript is only fetched from player objects, and the &&
        // short-circuits.
        if (other.gameObject.tag == "Player" && !other.GetComponent<PlayerScript>().Corrupted && !isActive == true)
        {
            Debug.Log("TRIGGER COLLIDED!");
            switch (task)
            {
                case TriggerTask.WrongWay:
                    if (other.gameObject.GetComponent<NetworkIdentity>().isLocalPlayer == true)
                    {
                        GameCanvasScript._instance.Hint("I came in through these doors.");
                    }
                    break;
                case TriggerTask.TutorialFlashlight:
                    if (other.gameObject.GetComponent<NetworkIdentity>().isLocalPlayer == true)
                    {
                        MenuCanvasUnlockablesScript.AddScore(25);
                        GameCanvasScript._instance.Hint("Press F to activate flashlight.");
                        // The flag lives on this client's copy alone, so each client gets this
                        // hint and 25 points once, and later entries skip every task.
                        isActive = true;
                    }    
                    break;
                case TriggerTask.EndTeleport:
                    if (other.gameObject.GetComponent<NetworkIdentity>().isLocalPlayer == true)
                    {
                        other.gameObject.GetComponent<PlayerHumanScript>().UselessVoidToTeleportToEndingPoint();
                    }
                    break;
                case TriggerTask.EndGame:
                    if (other.gameObject.GetComponent<NetworkIdentity>().isLocalPlayer == true)
                    {
                        MenuCanvasUnlockablesScript.AddScore(5350);
                        other.gameObject.GetComponent<PlayerScript>().lockStates += 1;
                        other.gameObject.GetComponent<PlayerScript>().SwitchToSpectator();
                        other.gameObject.GetComponent<PlayerHumanScript>().UselessVoidToDeactivateCamera();
                        NetworkedGameManagerScript._instance.PlayerWon = true;
                        other.gameObject.GetComponent<PlayerHumanScript>().PlayerEscaped();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// ElevatorDescent has no case in the switch above, so such triggers do nothing on entry.
    /// </summary>
    public enum TriggerTask {ElevatorDescent, EndGame, EndTeleport, WrongWay, TutorialFlashlight}
}

using Mirror;
using UnityEngine;

public class InteractScriptNet : NetworkBehaviour {

	/*
		This script is used to control interaction with objects.
		When an interaction occurs this script will call the NetworkedGameManagerScript.
	*/
	//This Enum stores the possible tasks thats have special tasks

	public enum InteractTask
	{
		GasolinePickup,
		GeneratorStart,
		DocumentPickup,
		ClearanceLevelAddition,
		ElevatorButton,
		DemoSquadBomb
	}

	//This way i can easily control it from inspector
	public InteractTask task;




	//Network synced stuff
	[SyncVar]
	public int clearaceLevel;



	[SerializeField]
	private GameObject[] specObjs;
    //This way the scripts and the interaction methods will be able to tell if the player has already interacted with the object and dont call multiple interactions
    private bool active;

	public virtual void StartInteraction()
	{
		// Stops a second call from repeating the effect, such as counting the same document twice.
		if (active) {
			return;
		}
		switch (task) {

			//DocumentPickup
			case InteractTask.DocumentPickup:
			// The document is counted before its object is despawned, since no code runs on it
			// after Destroy.
			NetworkedGameManagerScript._instance.AddDocument ();
			NetworkServer.Destroy (this.gameObject);
			break;

			case InteractTask.DemoSquadBomb:
			NetworkedGameManagerScript._instance.DS_DefuseCharge ();
            // The manager counts the defuse on the server and the RPC hides the bomb visuals on
            // every client.
            RpcDSDefused();
            break;

		}
        // Set for every task, including ones with no case, so each object reacts at most once.
        active = true;
	}

    //This is used in DemoSquad for the Nuke disarmment stuff;
    [ClientRpc]
    void RpcDSDefused()
    {
        
        // Runs on each client; specObjs must be assigned in the inspector or the loop does
        // nothing.
        foreach (GameObject g in specObjs)
        {
            g.SetActive(false);
        }
    }


}

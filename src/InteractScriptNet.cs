using Mirror;
using System.Runtime.InteropServices;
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
            CallRpcDSDefused();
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


	static InteractScriptNet()
	{
		RegisterRpcDelegate(typeof(InteractScriptNet), "RpcDSDefused", InvokeRpcRpcDSDefused);
	}

	public int NetworkclearaceLevel
	{
		get
		{
			return clearaceLevel;
		}
		[param: In]
		set
		{
			SetSyncVar(value, ref clearaceLevel, 1uL);
		}
	}

	protected static void InvokeRpcRpcDSDefused(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcDSDefused called on server.");
		}
		else
		{
			((InteractScriptNet)obj).RpcDSDefused();
		}
	}

	public void CallRpcDSDefused()
	{
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		SendRPCInternal(typeof(InteractScriptNet), "RpcDSDefused", writer, 0);
	}

	public override bool OnSerialize(NetworkWriter writer, bool forceAll)
	{
		bool result = base.OnSerialize(writer, forceAll);
		if (forceAll)
		{
			writer.WritePackedInt32(clearaceLevel);
			return true;
		}
		writer.WritePackedUInt64(base.syncVarDirtyBits);
		if ((base.syncVarDirtyBits & 1L) != 0L)
		{
			writer.WritePackedInt32(clearaceLevel);
			result = true;
		}
		return result;
	}

	public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
		base.OnDeserialize(reader, initialState);
		if (initialState)
		{
			int networkClearaceLevel = reader.ReadPackedInt32();
			NetworkclearaceLevel = networkClearaceLevel;
			return;
		}
		long num = (long)reader.ReadPackedUInt64();
		if ((num & 1L) != 0L)
		{
			int networkClearaceLevel2 = reader.ReadPackedInt32();
			NetworkclearaceLevel = networkClearaceLevel2;
		}
	}
}

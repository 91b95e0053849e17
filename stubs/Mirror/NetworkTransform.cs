// Networking replacement for Mirror, written from the game's calls (does the real work).
using UnityEngine;

namespace Mirror
{
	// Carries the server's position and rotation of its object to the clients: in the spawn, then whenever they change.
	public class NetworkTransform : NetworkBehaviour
	{
		Vector3 sentPosition;
		Quaternion sentRotation;

		void Update()
		{
			if (isServer && (transform.position != sentPosition || !transform.rotation.Equals(sentRotation))) syncVarDirtyBits |= 1;
		}

		public override bool OnSerialize(NetworkWriter writer, bool initialState)
		{
			// a spawn's state goes to one client, a delta to all: only a delta counts as sent
			if (!initialState) { sentPosition = transform.position; sentRotation = transform.rotation; }
			writer.Write(transform.position);
			writer.Write(transform.rotation);
			return true;
		}

		public override void OnDeserialize(NetworkReader reader, bool initialState)
		{
			Vector3 position = reader.ReadVector3();
			Quaternion rotation = reader.ReadQuaternion();
			if (isServer) return;
			transform.position = position;
			transform.rotation = rotation;
		}
	}
}

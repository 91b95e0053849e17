// Stand-in for the Unity engine (plain; written from the game's calls, not from Unity).
namespace UnityEngine.AI
{
	public enum NavMeshCollectGeometry { PhysicsColliders }

	// No navmesh: the agent walks straight at its destination at speed, facing where it goes, and
	// stops once it is within stoppingDistance of it.
	public class NavMeshAgent : MonoBehaviour
	{
		public float speed = 3.5f, stoppingDistance;
		public Vector3 velocity { get; private set; }
		public Vector3 desiredVelocity { get { return velocity; } }
		Vector3 target;
		bool hasPath;
		public Vector3 destination
		{
			get { return hasPath ? target : transform.position; }
			set { target = value; hasPath = true; }
		}
		public bool SetDestination(Vector3 target) { destination = target; return true; }

		void Update()
		{
			velocity = Vector3.zero;
			if (!hasPath) return;
			Vector3 d = target - transform.position;
			float dist = d.magnitude, step = speed * Time.deltaTime;
			if (dist <= stoppingDistance) { hasPath = false; return; }
			if (dist <= step) { transform.position = target; hasPath = false; return; }
			velocity = d / dist * speed;
			transform.position += velocity * Time.deltaTime;
			Vector3 flat = new Vector3(d.x, 0f, d.z);
			if (flat.sqrMagnitude > 0f) transform.rotation = Quaternion.LookRotation(flat);
		}
	}

	public class NavMeshObstacle : Behaviour { }

	public class NavMeshSurface : Behaviour
	{
		public NavMeshCollectGeometry useGeometry;
		public LayerMask layerMask;
		public void BuildNavMesh() { }
	}
}

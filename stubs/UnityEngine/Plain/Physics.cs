// Stand-in for the Unity engine (plain; written from the game's calls, not from Unity).
namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public struct Ray { }

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
	}

	public struct Bounds
	{
		public Vector3 center, size;
	}

	public struct LayerMask
	{
		public static implicit operator LayerMask(int value) { return new LayerMask(); }
	}

	// Nothing is simulated: casts hit nothing and overlaps find nothing.
	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { hitInfo = default; return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { hitInfo = default; return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default; return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default; return false; }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) { hitInfo = default; return false; }
		public static Collider[] OverlapSphere(Vector3 position, float radius) { return new Collider[0]; }
		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents) { return new Collider[0]; }
		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask) { return new Collider[0]; }
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore) { }
		public static void SyncTransforms() { }
	}

	// The shapes' data is local to the transform, as a scene or prefab holds it.
	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Bounds bounds { get { return new Bounds { center = transform.position }; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f;
	}

	// A mesh is not loaded: its local bounds stand for it.
	public class MeshCollider : Collider
	{
		public bool convex;
		public Bounds localBounds = new Bounds { size = Vector3.one };
	}

	// No physics: the ground is wherever the controller stands, so a downward motion is stopped there and it counts as grounded.
	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f;
		public bool isGrounded { get; private set; }
		public Vector3 velocity { get; private set; }
		public void Move(Vector3 motion)
		{
			isGrounded = motion.y <= 0f;
			if (isGrounded) motion.y = 0f;
			transform.position += motion;
			velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
		}
	}

	public class Rigidbody : Component
	{
		public void AddForce(Vector3 force, ForceMode mode) { }
		public void AddTorque(Vector3 torque, ForceMode mode) { }
	}

	public class Collision
	{
		public Vector3 impulse;
	}

	public class ControllerColliderHit
	{
		public Collider collider;
	}
}

// Stand-in for the Unity engine (plain; written from the game's calls, not from Unity).
namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } }
		public void SetSelectedGameObject(GameObject selected) { }
	}
}

// Stand-in for the Unity engine (plain; written from the game's calls, not from Unity).
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveListener(UnityAction call) { calls.Remove(call); }
		public void Invoke() { foreach (var c in calls.ToArray()) c(); }
	}
}

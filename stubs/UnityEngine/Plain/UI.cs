// Stand-in for the Unity engine (plain; written from the game's calls, not from Unity).
using UnityEngine.Events;

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
		// A UI graphic always sits on a RectTransform; one is put in place on first use.
		public RectTransform rectTransform { get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); } }
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Mask : MonoBehaviour { }

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		[SerializeField] bool on;
		public ToggleGroup group;
		public UnityEvent onValueChanged = new UnityEvent();
		public bool isOn { get { return on; } set { if (on == value) return; on = value; if (on && group != null) group.SwitchOthersOff(this); onValueChanged.Invoke(); } }
	}

	/// <summary>One toggle on at a time: a toggle of the group that switches on switches the group's other shown toggles off.</summary>
	public class ToggleGroup : MonoBehaviour
	{
		internal void SwitchOthersOff(Toggle switchedOn)
		{
			foreach (Toggle toggle in FindObjectsOfType<Toggle>())
				if (toggle != switchedOn && toggle.group == this) toggle.isOn = false;
		}
	}

	public class Slider : Selectable
	{
		public float minValue = 0f;
		public float maxValue = 1f;
		[SerializeField] float current;
		public float value { get { return current; } set { current = Mathf.Clamp(value, minValue, maxValue); } }
	}

	public class InputField : Selectable
	{
		public string text = "";
		public void ActivateInputField() { }
	}
}

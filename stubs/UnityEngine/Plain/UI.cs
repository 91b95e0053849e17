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
		public UnityEvent onValueChanged = new UnityEvent();
		public bool isOn { get { return on; } set { if (on == value) return; on = value; onValueChanged.Invoke(); } }
	}

	public class ToggleGroup : MonoBehaviour { }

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

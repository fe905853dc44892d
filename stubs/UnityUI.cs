// Stand-in for Unity's UI (Image, Text, Button and its click event), the EventSystems handler
// interfaces and the standard-assets grayscale effect: only what the game's scripts call.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData { }
	public class PointerEventData : BaseEventData { }
	public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
	public interface ISelectHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler { void OnDeselect(BaseEventData eventData); }
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
		public Material material = new Material();
		public Texture mainTexture => sprite == null ? null : sprite.texture;
	}

	public class Text : Behaviour { public string text = ""; public Color color = Color.white; }

	public class Button : Behaviour
	{
		internal static GameObject selected;
		public bool interactable = true;
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public class ButtonClickedEvent : Events.UnityEvent { }

		// Moves the selection here: the old selection is told it lost it, this object that it has it.
		public void Select()
		{
			if (selected == gameObject) return;
			if (selected) foreach (var h in selected.GetComponents<EventSystems.IDeselectHandler>()) h.OnDeselect(new EventSystems.BaseEventData());
			selected = gameObject;
			foreach (var h in gameObject.GetComponents<EventSystems.ISelectHandler>()) h.OnSelect(new EventSystems.BaseEventData());
		}
	}
}

namespace UnityStandardAssets.ImageEffects
{
	public class Grayscale : UnityEngine.MonoBehaviour { }
}

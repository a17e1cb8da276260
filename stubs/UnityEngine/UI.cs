// Stand-in for the Unity engine: UnityEngine.UI (text, images, buttons). Nothing is drawn; a Button's onClick
// runs its listeners when the host taps it.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = new Color(1, 1, 1);
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class Selectable : MonoBehaviour
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }
		public Transition transition = Transition.ColorTint;
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		ButtonClickedEvent clicked;
		object owner; // not typed Button, so that Instantiate does not point it at the copy
		// A copy made by Instantiate starts with no listeners of its own.
		public ButtonClickedEvent onClick
		{
			get { if (!ReferenceEquals(owner, this)) { clicked = new ButtonClickedEvent(); owner = this; } return clicked; }
			set { clicked = value; owner = this; }
		}
	}

	// The host types into it with "<path> set_text <words>".
	public class InputField : Selectable
	{
		public string text { get; set; } = "";
	}

	public class Outline : MonoBehaviour
	{
		public Color effectColor = new Color(0, 0, 0, 0.5f);
	}

	public class GraphicRaycaster : MonoBehaviour { }

	public class CanvasScaler : MonoBehaviour
	{
		public Vector2 referenceResolution = new Vector2(800, 600);
	}
}

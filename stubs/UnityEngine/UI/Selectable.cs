// Part of the stand-in for the Unity engine: uGUI controls (Selectable, Button, InputField,
// ScrollRect). No device drives them; a pointer event sent to them does what the engine's would:
// a Button's click runs its onClick listeners.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Plain property holders for uGUI control settings; the pointer handlers only set
	/// isPointerDown, or on a Button click call onClick after the active and interactable checks.
	/// </summary>
	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }
		public Color pressedColor { get; set; }
		public Color disabledColor { get; set; }
		public float colorMultiplier { get; set; }
		public float fadeDuration { get; set; }

		public static ColorBlock defaultColorBlock
		{
			get
			{
				ColorBlock c = new ColorBlock();
				c.normalColor = new Color32(255, 255, 255, 255);
				c.highlightedColor = new Color32(245, 245, 245, 255);
				c.pressedColor = new Color32(200, 200, 200, 255);
				c.disabledColor = new Color32(200, 200, 200, 128);
				c.colorMultiplier = 1f;
				c.fadeDuration = 0.1f;
				return c;
			}
		}
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public bool interactable { get; set; } = true;
		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
		public Graphic targetGraphic { get; set; }
		public bool isPointerDown { get; private set; }

		/// <summary>
		/// Unity also looks at enclosing CanvasGroups here; this stub checks only the interactable
		/// flag.
		/// </summary>
		public virtual bool IsInteractable()
		{
			return interactable;
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			isPointerDown = true;
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			isPointerDown = false;
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		/// <summary>
		/// Unity acts only on a left-button click; this stub ignores eventData and reacts to any
		/// button.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
				return;
			onClick.Invoke();
		}
	}

	public class InputField : Selectable
	{
		private string text_ = "";

		// Text longer than characterLimit (when above 0) is cut to it.
		public string text
		{
			get { return text_; }
			set
			{
				text_ = value ?? "";
				if (characterLimit > 0 && text_.Length > characterLimit)
					text_ = text_.Substring(0, characterLimit);
			}
		}

		public int characterLimit { get; set; }
		public bool isFocused { get; private set; }

		public void ActivateInputField()
		{
			isFocused = true;
		}

		public void DeactivateInputField()
		{
			isFocused = false;
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public enum MovementType
		{
			Unrestricted = 0,
			Elastic = 1,
			Clamped = 2
		}

		RectTransform contentValue;

		// The missing prefab's scroll view held its content; a placeholder's is its child "Content".
		public RectTransform content
		{
			get
			{
				if (contentValue == null && gameObject.placeholder)
				{
					contentValue = transform.FindChild("Content") as RectTransform;
				}
				return contentValue;
			}
			set { contentValue = value; }
		}
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public MovementType movementType { get; set; } = MovementType.Elastic;
		public bool inertia { get; set; } = true;
		public Vector2 velocity { get; set; }
		public Vector2 normalizedPosition { get; set; }

		public virtual void StopMovement()
		{
			velocity = Vector2.zero;
		}
	}

	public class LayoutElement : UIBehaviour
	{
		public virtual float minWidth { get; set; } = -1f;
		public virtual float minHeight { get; set; } = -1f;
		public virtual float preferredWidth { get; set; } = -1f;
		public virtual float preferredHeight { get; set; } = -1f;
	}

	public class Mask : UIBehaviour
	{
		public bool showMaskGraphic { get; set; } = true;
	}
}

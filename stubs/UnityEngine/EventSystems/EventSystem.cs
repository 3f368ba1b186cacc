// Part of the stand-in for the Unity engine: the UI event system's base behaviour, handler
// interfaces, event data and ExecuteEvents. No input device feeds it; whoever stands in for the
// touch screen builds a PointerEventData and sends it with ExecuteEvents.Execute.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected UIBehaviour()
		{
		}

		// Engine messages, called by name by the player loop (the most derived declaration).
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }

		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}

		public bool IsDestroyed()
		{
			return this == null;
		}
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
			currentEventSystem = eventSystem;
		}

		public EventSystem currentEventSystem { get; private set; }
		public bool used { get; private set; }

		public void Use()
		{
			used = true;
		}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public bool dragging { get; set; }
		public int clickCount { get; set; }
		public int pointerId { get; set; }

		// The camera of the canvas pressed; null for an overlay canvas, the only kind here.
		public Camera pressEventCamera { get; set; }
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, e) => h.OnPointerDown(e as PointerEventData);
		public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, e) => h.OnPointerUp(e as PointerEventData);
		public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick(e as PointerEventData);
		public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, e) => h.OnBeginDrag(e as PointerEventData);
		public static readonly EventFunction<IDragHandler> dragHandler = (h, e) => h.OnDrag(e as PointerEventData);
		public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, e) => h.OnEndDrag(e as PointerEventData);

		// Calls the function on every component of the target that implements T and is live (a
		// Behaviour must be enabled and its object active). True when one was found.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy)
				return false;
			List<T> handlers = new List<T>();
			foreach (Component c in target.GetComponents<Component>())
			{
				if (!(c is T))
					continue;
				Behaviour b = c as Behaviour;
				if (b != null && !b.isActiveAndEnabled)
					continue;
				handlers.Add((T)(object)c);
			}
			foreach (T h in handlers)
				functor(h, eventData);
			return handlers.Count > 0;
		}
	}
}

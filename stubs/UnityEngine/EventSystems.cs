// Stand-in for the Unity engine: UnityEngine.EventSystems (the current event system, pointer handlers, event data,
// EventTrigger, raycasters).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	// The scene's event system makes itself the current one when it wakes.
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; set; }
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
		void Awake() => current = this;
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public enum EventTriggerType { PointerDown = 2 }

	// A pointer press on its object runs the entries for PointerDown.
	public class EventTrigger : MonoBehaviour, IPointerDownHandler
	{
		public void OnPointerDown(PointerEventData eventData)
		{
			foreach (var entry in triggers.FindAll(e => e.eventID == EventTriggerType.PointerDown)) entry.callback.Invoke(eventData);
		}

		public class TriggerEvent : UnityEvent<BaseEventData> { }

		public class Entry
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}

		List<Entry> entries;
		object owner;
		// A copy made by Instantiate starts with no entries of its own.
		public List<Entry> triggers
		{
			get { if (!ReferenceEquals(owner, this)) { entries = new List<Entry>(); owner = this; } return entries; }
			set { entries = value; owner = this; }
		}
	}

	public class PhysicsRaycaster : MonoBehaviour { }
	public class Physics2DRaycaster : PhysicsRaycaster { }
}

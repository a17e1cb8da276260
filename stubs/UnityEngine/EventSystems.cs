// Stand-in for the Unity engine: UnityEngine.EventSystems (the current event system, event data, EventTrigger).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; set; }
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public enum EventTriggerType { PointerDown = 2 }

	public class EventTrigger : MonoBehaviour
	{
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
}

// Stands in for Unity's UnityEngine.Events (UnityEvent, UnityAction) and the EventSystems pointer types.
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();

	// Listeners added at run time; Instantiate does not carry them to a clone, as in Unity.
	public class UnityEvent {
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveListener(UnityAction call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke() {
			foreach (UnityAction call in listeners.ToArray()) call();
		}
	}
}

namespace UnityEngine.EventSystems {
	public interface IEventSystemHandler { }

	public interface IPointerDownHandler : IEventSystemHandler {
		void OnPointerDown(PointerEventData eventData);
	}

	public class EventSystem : UIBehaviour {
		public static EventSystem current { get; set; }
		void OnEnable() { current = this; }
	}

	public class BaseEventData {
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData {
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}
}

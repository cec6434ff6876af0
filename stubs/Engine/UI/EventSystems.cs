// Stand-in for the Unity engine: UnityEngine.EventSystems (UIBehaviour, EventSystem, event data, the handler
// interfaces, EventTrigger). Nothing is raycast: the host calls the handlers, e.g.
// trigger.OnPointerDown(new PointerEventData(EventSystem.current)), and EventTrigger runs its matching entries.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}
	}

	public class EventSystem : UIBehaviour
	{
		static EventSystem s_Current;
		GameObject m_CurrentSelected;

		// The last EventSystem enabled; null once it is disabled or destroyed.
		public static EventSystem current
		{
			get { return s_Current != null ? s_Current : null; }
			set { s_Current = value; }
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_CurrentSelected; }
		}

		/// <summary>
		/// Only stores the object, unlike Unity, which also sends deselect and select events to the
		/// old and new objects.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected)
		{
			m_CurrentSelected = selected;
		}

		protected void OnEnable()
		{
			// Takes over even while another EventSystem is already current, unlike Unity, where
			// the one already current stays current.
			s_Current = this;
		}

		protected void OnDisable()
		{
			if (s_Current == this)
				s_Current = null;
		}
	}

	public class BaseEventData
	{
		/// <summary>
		/// The event system is dropped here, unlike Unity, whose event data keeps it.
		/// </summary>
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		// Screen positions in pixels.
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}
	}

	public interface IEventSystemHandler
	{
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}

	// Unity's numbering.
	public enum EventTriggerType
	{
		PointerDown = 2,
		PointerUp = 3,
		PointerClick = 4,
		Drag = 5,
		BeginDrag = 13,
		EndDrag = 14,
	}

	public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
		IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public class TriggerEvent : UnityEvent<BaseEventData>
		{
		}

		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		[SerializeField] List<Entry> m_Delegates;
		// Instance id of the trigger that m_Delegates was made for, so that a copy (Instantiate) sharing the
		// list of its original gets its own entries.
		[SerializeField] int m_DelegatesOwner;

		public List<Entry> triggers
		{
			get
			{
				int id = GetInstanceID();
				if (m_Delegates == null)
				{
					m_Delegates = new List<Entry>();
				}
				else if (m_DelegatesOwner != id)
				{
					var own = new List<Entry>();
					foreach (var e in m_Delegates)
					{
						own.Add(new Entry { eventID = e.eventID, callback = e.callback == null ? null : (TriggerEvent)e.callback.Copy() });
					}
					m_Delegates = own;
				}
				m_DelegatesOwner = id;
				return m_Delegates;
			}
			set
			{
				m_Delegates = value;
				m_DelegatesOwner = GetInstanceID();
			}
		}

		void Execute(EventTriggerType id, BaseEventData eventData)
		{
			var list = triggers;
			for (int i = 0; i < list.Count; i++)
			{
				var ent = list[i];
				if (ent.eventID == id && ent.callback != null)
					ent.callback.Invoke(eventData);
			}
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			Execute(EventTriggerType.PointerDown, eventData);
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			Execute(EventTriggerType.PointerUp, eventData);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			Execute(EventTriggerType.PointerClick, eventData);
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			Execute(EventTriggerType.BeginDrag, eventData);
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			Execute(EventTriggerType.Drag, eventData);
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			Execute(EventTriggerType.EndDrag, eventData);
		}
	}
}

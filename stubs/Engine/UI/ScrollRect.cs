// Stand-in for the Unity engine: UnityEngine.UI.ScrollRect. A drag moves the content by the pointer's
// travel since the drag began, along the allowed axes; the drag handlers are virtual for subclasses.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[SerializeField] RectTransform m_Content;
		[SerializeField] bool m_Horizontal = true;
		[SerializeField] bool m_Vertical = true;
		[SerializeField] bool m_Inertia = true;

		Vector2 m_PointerStart;
		Vector2 m_ContentStart;
		bool m_Dragging;

		protected ScrollRect()
		{
		}

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		public bool horizontal
		{
			get { return m_Horizontal; }
			set { m_Horizontal = value; }
		}

		public bool vertical
		{
			get { return m_Vertical; }
			set { m_Vertical = value; }
		}

		public bool inertia
		{
			get { return m_Inertia; }
			set { m_Inertia = value; }
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (m_Content == null)
				return;
			m_PointerStart = eventData.position;
			m_ContentStart = m_Content.anchoredPosition;
			m_Dragging = true;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || m_Content == null)
				return;
			// Screen pixels go straight into anchoredPosition with no bounds or clamping, and
			// inertia does nothing, unlike Unity, which moves in the viewport's local space by its
			// movement type.
			var pos = m_Content.anchoredPosition;
			if (m_Horizontal)
				pos.x = m_ContentStart.x + eventData.position.x - m_PointerStart.x;
			if (m_Vertical)
				pos.y = m_ContentStart.y + eventData.position.y - m_PointerStart.y;
			m_Content.anchoredPosition = pos;
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			m_Dragging = false;
		}
	}
}

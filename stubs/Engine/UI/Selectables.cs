// Stand-in for the Unity engine: UnityEngine.UI selectables (Selectable, Button, Toggle, ToggleGroup,
// InputField). Plain values; the events really fire. interactable gates nothing here: the host checks it
// before it presses a Button with onClick.Invoke().
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return UnityEventBase.Own(ref m_OnClick, this); }
			set { m_OnClick = value; }
		}
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField] ToggleGroup m_Group;
		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();

		public ToggleEvent onValueChanged
		{
			get { return UnityEventBase.Own(ref m_OnValueChanged, this); }
			set { m_OnValueChanged = value; }
		}

		// Joining a group while on turns the group's other toggles off.
		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				m_Group = value;
				if (m_Group != null && m_IsOn)
					m_Group.NotifyToggleOn(this);
			}
		}

		// As in Unity, onValueChanged fires only on a change; turning on first turns the group's others off.
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value)
					return;
				m_IsOn = value;
				if (m_IsOn && m_Group != null)
					m_Group.NotifyToggleOn(this);
				onValueChanged.Invoke(m_IsOn);
			}
		}
	}

	// Its toggles are the active scene toggles whose group is this one.
	public class ToggleGroup : UIBehaviour
	{
		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (var other in FindObjectsOfType<Toggle>())
			{
				if (other != toggle && other.group == this)
					other.isOn = false;
			}
		}
	}

	public class InputField : Selectable
	{
		[SerializeField] string m_Text = string.Empty;
		[SerializeField] Graphic m_Placeholder;

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		public Graphic placeholder
		{
			get { return m_Placeholder; }
			set { m_Placeholder = value; }
		}
	}
}

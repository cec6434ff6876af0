// Stand-in for the Unity engine: UnityEngine.Events (UnityAction, UnityEvent, UnityEvent<T0>).
// Listeners are held in one list and really called by Invoke, in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		List<Delegate> m_Calls = new List<Delegate>();
		// Instance id of the component whose property handed this event out (0: none yet).
		int m_OwnerId;

		protected void AddCall(Delegate call)
		{
			m_Calls.Add(call);
		}

		public void RemoveAllListeners()
		{
			m_Calls.Clear();
		}

		// The calls as they are when Invoke starts: listeners added or removed meanwhile wait for the next Invoke.
		protected Delegate[] Calls()
		{
			return m_Calls.ToArray();
		}

		// Gives each component its own event: a copied component (Instantiate) that still shares the event of
		// its original gets a copy with the listeners it had then, as serialized listeners are copied in Unity.
		internal static T Own<T>(ref T ev, Object owner) where T : UnityEventBase, new()
		{
			int id = owner.GetInstanceID();
			if (ev == null)
			{
				ev = new T();
			}
			else if (ev.m_OwnerId != 0 && ev.m_OwnerId != id)
			{
				ev = (T)ev.Copy();
			}
			ev.m_OwnerId = id;
			return ev;
		}

		// An event of the same type with the same listeners and no owner.
		internal UnityEventBase Copy()
		{
			var copy = (UnityEventBase)MemberwiseClone();
			copy.m_Calls = new List<Delegate>(m_Calls);
			copy.m_OwnerId = 0;
			return copy;
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			AddCall(call);
		}

		public void Invoke()
		{
			foreach (var call in Calls())
				((UnityAction)call)();
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			AddCall(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (var call in Calls())
				((UnityAction<T0>)call)(arg0);
		}
	}
}

// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (Invoke, coroutines).
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, on, started;

		// The GameObject is known already while the constructor runs (AddComponent sets it).
		public Component() { go = Engine.constructing; }

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go is null ? null : go.tr; } }
		public bool CompareTag(string tag) { return go.CompareTag(tag); }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				Engine.Refresh(this);
			}
		}

	}

	public class MonoBehaviour : Behaviour
	{
		// Calls the method (any access, no parameters) after time scaled seconds; it goes on while disabled.
		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add(new Engine.Invocation { target = this, method = methodName, due = Time.t + time, repeat = repeatRate });
		}

		public void CancelInvoke() { CancelInvoke(null); }

		public void CancelInvoke(string methodName)
		{
			foreach (Engine.Invocation i in Engine.invokes)
				if (ReferenceEquals(i.target, this) && (methodName == null || i.method == methodName)) i.cancelled = true;
			Engine.invokes.RemoveAll(i => i.cancelled);
		}

		// Runs the routine to its first yield now; the loop resumes it. Stops when the object goes inactive.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine { owner = this, routine = routine };
			if (destroyed || go is null || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				co.done = true;
				return co;
			}
			Engine.routines.Add(co);
			Engine.Advance(co);
			return co;
		}

	}
}

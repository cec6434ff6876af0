// Stand-in for the Unity engine: GameObject (components, active state, tags and layers, Find).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Keeps each object's components in a list whose first entry is its Transform, and answers
	/// every lookup by walking that list and the Transform tree in creation order.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool active = true;
		internal readonly bool prefab;
		internal string tagName = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			objName = name;
			prefab = Engine.prefabDepth > 0;
			if (!prefab) Engine.scene.Add(this);
			tr = (Transform)Create(typeof(Transform));
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return tr; } }
		/// <summary>
		/// Unity logs an error for a layer outside 0 to 31; this setter stores any int.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is stored and compared here, and FindWithTag gives null for an unknown tag,
		/// whereas Unity throws for a tag that is not defined in the project.
		/// </summary>
		public string tag { get { return tagName; } set { tagName = value; } }
		public bool CompareTag(string tag) { return tagName == tag; }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (tr.parentT is null || tr.parentT.go.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Engine.RefreshTree(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		// Adds the [RequireComponent] types first; Awake/OnEnable run at once on an active scene object.
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return tr;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) is null && !r.m_Type0.IsAbstract) AddComponent(r.m_Type0);
			if (type == typeof(RectTransform) && tr is RectTransform) return tr;
			Component c = Create(type);
			Engine.Refresh(c);
			return c;
		}

		// Makes the component with no messages; a RectTransform takes the place of the plain Transform.
		internal Component Create(Type type)
		{
			GameObject outer = Engine.constructing;
			Engine.constructing = this;
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { throw e.InnerException ?? e; }
			finally { Engine.constructing = outer; }
			c.go = this;
			if (c is Transform t && !(tr is null))
			{
				Transform old = tr;
				t.parentT = old.parentT;
				if (!(t.parentT is null)) t.parentT.children[t.parentT.children.IndexOf(old)] = t;
				t.SetLocalPosition(old.GetLocalPosition());
				t.lr = old.lr;
				t.ls = old.ls;
				t.children.AddRange(old.children);
				foreach (Transform child in t.children) child.parentT = t;
				components[0] = t;
				tr = t;
				old.destroyed = true;
				Engine.live.Remove(old);
				Engine.comps.Remove(old);
			}
			else components.Add(c);
			if (!prefab) Engine.comps.Add(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T found) return found;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		// Self first, then children depth first; inactive objects only with includeInactive.
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var tree = new List<GameObject>();
			Engine.Collect(this, tree);
			var found = new List<T>();
			foreach (GameObject g in tree)
				if (includeInactive || g.activeInHierarchy)
					foreach (Component c in g.components) if (c is T t) found.Add(t);
			return found.ToArray();
		}

		// Active scene objects by name, or by path ("a/b/c"; a leading '/' means from a root).
		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			int first = name.StartsWith("/") ? 1 : 0;
			foreach (GameObject go in Engine.scene)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				Transform t = go.tr;
				int i = parts.Length - 1;
				for (; i >= first && !(t is null) && t.go.objName == parts[i]; i--) t = t.parentT;
				if (i < first && (first == 0 || t is null)) return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return Engine.scene.Find(g => !g.destroyed && g.tagName == tag && g.activeInHierarchy);
		}
	}
}

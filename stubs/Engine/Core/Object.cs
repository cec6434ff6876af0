// Stand-in for the Unity engine: UnityEngine.Object with Unity's null rules, Destroy, FindObjectsOfType and
// Instantiate (copies a GameObject tree with its components and fields, remapping references inside it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// A destroyed object counts as null through the overloaded == and bool conversion, and
	/// Instantiate builds its copy under a cloning count that holds back messages until RefreshTree
	/// sends Awake and OnEnable to the finished tree.
	/// </summary>
	public class Object
	{
		static int nextId;
		int id;
		internal string objName = "";
		internal bool destroyed, dying;

		public Object()
		{
			id = ++nextId;
			Engine.live.Add(this);
		}

		// A component's name is its GameObject's name.
		public string name
		{
			get { Component c = this as Component; return c is null || c.go is null ? objName : c.go.objName; }
			set { Component c = this as Component; if (c is null || c.go is null) objName = value; else c.go.objName = value; }
		}

		public int GetInstanceID() { return id; }
		public override int GetHashCode() { return id; }
		public override bool Equals(object other) { return (other == null || other is Object) && this == (other as Object); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool Dead(Object o) { return o is null || o.destroyed; }
		public static implicit operator bool(Object exists) { return !Dead(exists); }
		public static bool operator ==(Object x, Object y) { return x is null || y is null ? Dead(x) && Dead(y) : ReferenceEquals(x, y); }
		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static void Destroy(Object obj, float t = 0f) { Engine.QueueDestroy(obj, t); }
		public static void DestroyObject(Object obj, float t = 0f) { Engine.QueueDestroy(obj, t); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { Engine.DestroyNow(obj); }
		// No scene is ever unloaded here, so there is nothing to keep.
		public static void DontDestroyOnLoad(Object target) { }

		public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }

		// Objects and components on active scene objects, in creation order.
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.scene)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, false, Vector3.zero, Quaternion.identity); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, false, true, position, rotation); }

		static Object Clone(Object original, Transform parent, bool worldStays, bool posed, Vector3 pos, Quaternion rot)
		{
			if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.go;
			if (src is null)
			{
				// Unity copies such an object through its serializer, so serialized reference
				// fields get their own copies and other fields keep their initial values;
				// MemberwiseClone here shares every reference field with the original and copies
				// every field.
				Object copy = (Object)original.MemberwiseClone();
				copy.id = ++nextId;
				copy.objName = original.objName + "(Clone)";
				Engine.live.Add(copy);
				return copy;
			}

			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var tree = new List<GameObject>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			Engine.Collect(src, tree);
			GameObject root = null;
			Engine.cloning++;
			try
			{
				foreach (GameObject g in tree)
				{
					var n = new GameObject(g.objName);
					n.active = g.active;
					n.tagName = g.tagName;
					n.layer = g.layer;
					if (g.tr is RectTransform) n.AddComponent<RectTransform>();
					map[g] = n;
					map[g.tr] = n.tr;
					pairs.Add(new KeyValuePair<Component, Component>(g.tr, n.tr));
					if (root is null) root = n;
					else
					{
						n.tr.parentT = (Transform)map[g.tr.parentT];
						n.tr.parentT.children.Add(n.tr);
					}
					foreach (Component c in g.components)
					{
						if (c is Transform) continue;
						Component nc = n.Create(c.GetType());
						map[c] = nc;
						pairs.Add(new KeyValuePair<Component, Component>(c, nc));
					}
				}
				foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
				Transform rt = root.tr;
				if (!posed && (parent is null || worldStays)) { rt.position = src.tr.position; rt.rotation = src.tr.rotation; }
				if (!(parent is null)) rt.SetParent(parent, worldStays);
				if (posed) { rt.position = pos; rt.rotation = rot; }
				root.objName = src.objName + "(Clone)";
			}
			finally { Engine.cloning--; }
			Engine.RefreshTree(root);
			return original is GameObject ? root : (Object)map[original];
		}

		// Stand-in types (this assembly) copy every field; the game's types copy what Unity serializes.
		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
			{
				if (t == typeof(Transform))
				{
					Transform a = (Transform)src, b = (Transform)dst;
					b.lp = a.lp; b.lr = a.lr; b.ls = a.ls;
					continue;
				}
				bool all = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (all || Serialized(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map));
			}
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsNotSerialized) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
			return SerializableType(f.FieldType);
		}

		static readonly Dictionary<Type, bool> serializable = new Dictionary<Type, bool>();
		static bool SerializableType(Type t)
		{
			bool ok;
			if (serializable.TryGetValue(t, out ok)) return ok;
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) ok = true;
			else if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) ok = false;
			else if (t.IsArray) ok = t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) ok = SerializableType(t.GetGenericArguments()[0]);
			else ok = t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
			serializable[t] = ok;
			return ok;
		}

		static readonly Dictionary<Type, bool> plain = new Dictionary<Type, bool>();
		// A struct made only of numbers and enums (Vector3, Color, ...) is copied as it is.
		static bool Plain(Type t)
		{
			bool ok;
			if (plain.TryGetValue(t, out ok)) return ok;
			ok = true;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (!(f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType.IsValueType && f.FieldType != t && Plain(f.FieldType))) ok = false;
			plain[t] = ok;
			return ok;
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
			object done;
			if (v is Object) return map.TryGetValue(v, out done) ? done : v;
			if (t.IsValueType && Plain(t)) return v;
			// Unlike Unity, which writes a plain serializable class inline for each field that
			// holds it, an instance met twice maps to one copy here, so shared references and
			// cycles survive the copy.
			if (!t.IsValueType && map.TryGetValue(v, out done)) return done;
			if (v is Delegate d) return Remap(d, map);
			if (v is Array a)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = n;
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
				return n;
			}
			if (t.IsGenericType && v is IList list)
			{
				IList n = (IList)Activator.CreateInstance(t);
				map[v] = n;
				foreach (object e in list) n.Add(CopyValue(e, map));
				return n;
			}
			if (t.IsGenericType && v is IDictionary dict)
			{
				IDictionary n = (IDictionary)Activator.CreateInstance(t);
				map[v] = n;
				foreach (DictionaryEntry e in dict) n[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
				return n;
			}
			if ((t.Namespace ?? "").StartsWith("System")) return v;

			bool stub = t.Assembly == typeof(Object).Assembly;
			object copy = t.IsValueType || stub || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
				? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
			if (!t.IsValueType) map[v] = copy;
			for (Type k = t; k != null && k != typeof(object) && k != typeof(ValueType); k = k.BaseType)
			{
				bool all = t.IsValueType || k.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (all || Serialized(f)) f.SetValue(copy, CopyValue(f.GetValue(v), map));
			}
			return copy;
		}

		// Listeners bound to an object of the copied tree are bound to its copy.
		static Delegate Remap(Delegate d, Dictionary<object, object> map)
		{
			Delegate result = null;
			foreach (Delegate part in d.GetInvocationList())
			{
				object target;
				Delegate p = part.Target is Object && map.TryGetValue(part.Target, out target) ? Delegate.CreateDelegate(part.GetType(), target, part.Method) : part;
				result = Delegate.Combine(result, p);
			}
			return result;
		}
	}
}

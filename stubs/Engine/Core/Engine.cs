// Stand-in for the Unity engine: the player loop a host steps by hand (messages by name, Start, Invoke,
// coroutines, end-of-frame destroys), the object registry, and the host-facing Engine API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Keeps the registries that GameObject, Component and Object read and change, and drives every
	/// message, Invoke, coroutine and destroy from Step, so nothing happens between Step calls.
	/// </summary>
	public static class Engine
	{
		// Set true by Application.Quit(); the host ends on it.
		public static bool Quit;

		static string saveFolder;
		// Save folder behind Application.persistentDataPath: env DORVINEX_SAVE, else "save" under the current directory.
		public static string SaveFolder
		{
			get
			{
				if (saveFolder == null)
				{
					string env = Environment.GetEnvironmentVariable("DORVINEX_SAVE");
					saveFolder = Path.GetFullPath(string.IsNullOrEmpty(env) ? "save" : env);
				}
				return saveFolder;
			}
			set { saveFolder = value; }
		}

		internal static readonly HashSet<Object> live = new HashSet<Object>(ReferenceEqualityComparer.Instance);
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<Component> comps = new List<Component>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Component> pendingStart = new List<Component>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<KeyValuePair<Object, double>> delayed = new List<KeyValuePair<Object, double>>();
		internal static bool deferring;
		internal static int prefabDepth, cloning;
		internal static GameObject constructing;

		// Builds the scene: build() runs with messages held back, then each active component gets Awake and
		// OnEnable, object by object in creation order; Start follows before its first Update.
		public static void LoadScene(Action build)
		{
			deferring = true;
			try { build(); }
			finally { deferring = false; }
			foreach (GameObject go in scene.ToArray())
				foreach (Component c in go.components.ToArray()) Refresh(c);
		}

		// Objects made inside build() are prefabs: outside the scene, no messages, no Find*. Returns the root.
		public static GameObject BuildPrefab(Func<GameObject> build)
		{
			prefabDepth++;
			try { return build(); }
			finally { prefabDepth--; }
		}

		// Live scene objects in creation order, inactive ones too (prefabs not included).
		public static IEnumerable<GameObject> SceneObjects()
		{
			return scene.FindAll(g => !g.destroyed);
		}

		// One frame of deltaTime unscaled seconds.
		public static void Step(float deltaTime)
		{
			Time.frameCount++;
			Time.udt = deltaTime;
			Time.dt = deltaTime * Time.timeScale;
			Time.t += Time.dt;
			Time.ut += deltaTime;

			RunStarts();
			// Unlike Unity, which stops catching up once Time.maximumDeltaTime is used up, this
			// loop runs as many fixed steps as the elapsed time needs: a 1-second Step at the
			// default 0.02 gives 50 FixedUpdate calls in one frame.
			while (Time.ft + Time.fixedDeltaTime <= Time.t + 1e-6)
			{
				Time.ft += Time.fixedDeltaTime;
				Time.inFixed = true;
				Broadcast("FixedUpdate");
				Guard(() => Physics.Step());
				Time.inFixed = false;
			}
			Broadcast("Update");
			RunInvokes();
			RunRoutines(false);
			Guard(() => DG.Tweening.TweenRunner.Update(Time.dt, Time.udt));
			Guard(() => Animator.StepAll(Time.dt));
			Broadcast("LateUpdate");
			RunRoutines(true);
			RunDestroys();
			Guard(() => Input.EndFrame());
		}

		// Sends OnApplicationFocus(focused) to every enabled component on an active scene object.
		public static void SetFocus(bool focused)
		{
			foreach (Component c in comps.ToArray())
			{
				if (!c.on || c.destroyed) continue;
				MethodInfo m = FindMethod(c.GetType(), "OnApplicationFocus", typeof(bool));
				if (m != null) Call(c, m, new object[] { focused });
			}
		}

		// Forgets every object silently (no OnDisable/OnDestroy), clears the loop and time, resets the services.
		public static void Reset()
		{
			foreach (Object o in live) { o.destroyed = true; if (o is Component c) c.on = false; }
			live.Clear(); scene.Clear(); comps.Clear(); routines.Clear(); invokes.Clear();
			pendingStart.Clear(); toDestroy.Clear(); delayed.Clear();
			deferring = false; prefabDepth = 0; cloning = 0; constructing = null; Quit = false;
			Time.dt = Time.udt = 0f; Time.t = Time.ut = Time.ft = 0; Time.inFixed = false;
			Time.frameCount = 0; Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f;
			Random.Reseed();
			PlayerPrefs.Forget();
			Resources.Forget();
			Input.EndFrame();
			DG.Tweening.TweenRunner.Reset();
			ServiceLog.Reset();
		}

		// ---- messages ----

		static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();

		// An instance method of any access, inherited too. arg: null = no parameter, else one parameter
		// that takes an arg.
		internal static MethodInfo FindMethod(Type type, string name, Type arg)
		{
			var key = (type, name, arg);
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (arg == null ? ps.Length == 0 : ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(arg))
					{
						found = m;
						break;
					}
				}
			methods[key] = found;
			return found;
		}

		// Calls like Unity does: an exception is logged and the loop goes on.
		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal static void Send(Component c, string name)
		{
			MethodInfo m = FindMethod(c.GetType(), name, null);
			if (m == null) return;
			IEnumerator routine = Call(c, m, null) as IEnumerator;
			if (routine != null && c is MonoBehaviour mb) mb.StartCoroutine(routine);
		}

		// Brings one component in line with its object's state: Awake once active, OnEnable/OnDisable as
		// active-and-enabled changes, coroutines stopped when the object goes inactive.
		internal static void Refresh(Component c)
		{
			if (c.destroyed || deferring || cloning > 0) return;
			GameObject go = c.go;
			if (go is null || go.prefab || go.destroyed || go.dying || c.dying) return;
			bool active = go.activeInHierarchy;
			if (active && !c.awoken)
			{
				c.awoken = true;
				Send(c, "Awake");
				if (c.destroyed) return;
				active = go.activeInHierarchy;
			}
			bool want = active && (!(c is Behaviour b) || b.enabledFlag);
			if (want && !c.on)
			{
				c.on = true;
				if (!c.started) pendingStart.Add(c);
				Send(c, "OnEnable");
			}
			else if (!want && c.on)
			{
				c.on = false;
				Send(c, "OnDisable");
			}
			if (!active && c is MonoBehaviour mono) StopRoutines(mono);
		}

		internal static void RefreshTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) Refresh(c);
			foreach (Transform child in go.tr.children.ToArray()) RefreshTree(child.go);
		}

		static void RunStarts()
		{
			while (pendingStart.Count > 0)
			{
				Component[] batch = pendingStart.ToArray();
				pendingStart.Clear();
				foreach (Component c in batch)
				{
					if (c.started || !c.on || c.destroyed) continue;
					c.started = true;
					Send(c, "Start");
				}
			}
		}

		static readonly string[] loopNames = { "FixedUpdate", "Update", "LateUpdate" };
		static readonly Dictionary<Type, MethodInfo[]> loopMethods = new Dictionary<Type, MethodInfo[]>();

		static void Broadcast(string name)
		{
			int which = Array.IndexOf(loopNames, name);
			foreach (Component c in comps.ToArray())
			{
				if (!c.on || !c.started || c.destroyed) continue;
				MethodInfo[] ms;
				if (!loopMethods.TryGetValue(c.GetType(), out ms))
					loopMethods[c.GetType()] = ms = Array.ConvertAll(loopNames, n => FindMethod(c.GetType(), n, null));
				if (ms[which] != null) Call(c, ms[which], null);
			}
		}

		// ---- Invoke ----

		internal sealed class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public double due;
			public float repeat;
			public bool cancelled;
		}

		static void RunInvokes()
		{
			List<Invocation> due = invokes.FindAll(i => i.due <= Time.t + 1e-6);
			due.Sort((a, b) => a.due.CompareTo(b.due));
			foreach (Invocation iv in due)
			{
				if (iv.cancelled) continue;
				if (iv.target.destroyed) { iv.cancelled = true; invokes.Remove(iv); continue; }
				if (iv.repeat > 0f) iv.due += iv.repeat;
				else { iv.cancelled = true; invokes.Remove(iv); }
				MethodInfo m = FindMethod(iv.target.GetType(), iv.method, null);
				if (m == null) Debug.LogError("Trying to Invoke method: " + iv.target.GetType().Name + "." + iv.method + " couldn't be called.");
				else Call(iv.target, m, null);
			}
			invokes.RemoveAll(i => i.target.destroyed);
		}

		// ---- coroutines ----

		// Runs the routine to its next yield and records what it waits for.
		internal static void Advance(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more || co.done)
			{
				co.done = true;
				foreach (Coroutine waiting in routines.ToArray())
					if (!waiting.done && ReferenceEquals(waiting.wait, co)) Advance(waiting);
				return;
			}
			object y = co.routine.Current;
			co.wait = y;
			co.frame = Time.frameCount;
			if (y is WaitForSeconds w) co.until = Time.t + w.seconds;
			else if (y is IEnumerator nested && !(y is CustomYieldInstruction)) co.wait = co.owner.StartCoroutine(nested);
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object y = co.wait;
			if (y is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || co.frame >= Time.frameCount) return false;
			if (y == null) return true;
			if (y is WaitForSeconds) return Time.t >= co.until - 1e-6;
			if (y is Coroutine inner) return inner.done;
			if (y is CustomYieldInstruction custom) return !custom.keepWaiting;
			if (y is AsyncOperation op) return op.isDone;
			// Unity treats a yielded object it does not recognise as a one-frame wait, like null;
			// this stub instead waits until a public bool isDone property on it turns true, and
			// waits one frame only when the type has no such property.
			PropertyInfo isDone = y.GetType().GetProperty("isDone");
			return isDone == null || isDone.PropertyType != typeof(bool) || (bool)isDone.GetValue(y);
		}

		static void RunRoutines(bool endOfFrame)
		{
			foreach (Coroutine co in routines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed) { co.done = true; continue; }
				bool ready;
				try { ready = Ready(co, endOfFrame); }
				catch (Exception e) { Debug.LogException(e); co.done = true; continue; }
				if (ready) Advance(co);
			}
			routines.RemoveAll(c => c.done);
		}

		// Stops all the owner's coroutines.
		internal static void StopRoutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in routines)
				if (ReferenceEquals(co.owner, owner)) co.done = true;
		}

		// ---- destroy ----

		internal static void QueueDestroy(Object obj, float t)
		{
			if (obj is null || obj.destroyed) return;
			if (t > 0f) delayed.Add(new KeyValuePair<Object, double>(obj, Time.t + t));
			else if (!toDestroy.Contains(obj)) toDestroy.Add(obj);
		}

		static void RunDestroys()
		{
			for (int i = 0; i < delayed.Count; i++)
				if (delayed[i].Value <= Time.t + 1e-6) { toDestroy.Add(delayed[i].Key); delayed.RemoveAt(i--); }
			while (toDestroy.Count > 0)
			{
				Object o = toDestroy[0];
				toDestroy.RemoveAt(0);
				DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (o is null || o.destroyed || o.dying) return;
			if (o is GameObject go) DestroyTree(go);
			else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
			else if (o is Component c)
			{
				if (c.go is null || c.go.dying) return;
				c.dying = true;
				if (c.on) { c.on = false; Send(c, "OnDisable"); }
				if (c.awoken) Send(c, "OnDestroy");
				c.go.components.Remove(c);
				Kill(c);
			}
			else { o.destroyed = true; live.Remove(o); }
			comps.RemoveAll(x => x.destroyed);
			scene.RemoveAll(x => x.destroyed);
		}

		static void DestroyTree(GameObject root)
		{
			var tree = new List<GameObject>();
			Collect(root, tree);
			foreach (GameObject g in tree) g.dying = true;
			foreach (GameObject g in tree)
				foreach (Component c in g.components.ToArray())
					if (c.on) { c.on = false; Send(c, "OnDisable"); }
			foreach (GameObject g in tree)
				foreach (Component c in g.components.ToArray())
					if (c.awoken && !c.destroyed) Send(c, "OnDestroy");
			Transform parent = root.tr.parentT;
			if (!(parent is null)) parent.children.Remove(root.tr);
			root.tr.parentT = null;
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.components) Kill(c);
				g.destroyed = true;
				live.Remove(g);
			}
		}

		static void Kill(Component c)
		{
			c.on = false;
			c.destroyed = true;
			live.Remove(c);
			if (c is MonoBehaviour mb) StopRoutines(mb);
		}

		// Pre-order list of the object and everything under it.
		internal static void Collect(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform child in go.tr.children) Collect(child.go, into);
		}
	}
}

// Stand-in for the Unity engine: Animator, RuntimeAnimatorController, AnimationClip and
// AnimationEvent. A controller is a small table of states (one clip each) with a default state and
// transitions on parameters; nothing is animated, but clip time runs and the clips' events are
// called by name on the object's MonoBehaviours.
//
// Building a table (host-facing, not Unity's API):
//   var c = new RuntimeAnimatorController();
//   c.AddState(new AnimationClip { name = "HomeIn", length = 0.5f }, true)
//    .AddState(new AnimationClip { name = "HomeIdle", length = 1f })
//    .AddState(new AnimationClip { name = "HomeOut", length = 0.5f })
//    .AddTransition("HomeIn", "HomeIdle")                    // when HomeIn ends
//    .AddTransition("HomeIdle", "HomeOut", "NextPanel", true); // as soon as NextPanel is true
// A clip may also set objects under the Animator's object active or inactive as its state starts,
// as a clip animating GameObject.activeSelf does: clip.SetActive("okBtn", false).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum AnimatorUpdateMode
	{
		Normal = 0,
		AnimatePhysics = 1,
		UnscaledTime = 2,
	}

	public class AnimationEvent
	{
		public string functionName = string.Empty;
		public float time;
		public float floatParameter;
		public int intParameter;
		public string stringParameter = string.Empty;
		public Object objectReferenceParameter;
	}

	public class AnimationClip : Object
	{
		// Settable here so that the host can make clips (Unity's is read-only).
		public float length;
		public float frameRate = 60f;

		readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
		internal readonly Dictionary<string, bool> actives = new Dictionary<string, bool>();

		public AnimationEvent[] events
		{
			get { return m_Events.ToArray(); }
		}

		public void AddEvent(AnimationEvent evt)
		{
			m_Events.Add(evt);
		}

		// Host-facing: the object at path under the Animator's object is set active or inactive
		// as the clip's state starts.
		public void SetActive(string path, bool value)
		{
			actives[path] = value;
		}
	}

	public class RuntimeAnimatorController : Object
	{
		internal class Transition
		{
			public string from, to, parameter;
			public object value;
			public bool hasExitTime;
		}

		internal readonly List<AnimationClip> states = new List<AnimationClip>();
		internal readonly List<Transition> transitions = new List<Transition>();
		internal AnimationClip defaultState;

		public AnimationClip[] animationClips
		{
			get { return states.ToArray(); }
		}

		// Adds a state named after its clip. The default state (else the first one added) plays
		// when the Animator is enabled.
		public RuntimeAnimatorController AddState(AnimationClip clip, bool isDefault = false)
		{
			states.Add(clip);
			if (isDefault || defaultState == null) defaultState = clip;
			return this;
		}

		// A transition from state `from` ("*" for any state) to state `to`:
		// - without a parameter it is taken when the clip of `from` has ended;
		// - with a parameter and a value (bool, int or float) it is taken when the parameter
		//   equals the value; with no value, when the parameter is true (a bool set true or a
		//   trigger set, which the transition then uses up);
		// - hasExitTime makes a transition with a parameter also wait for the end of the clip.
		// Transitions are tried in the order added, those from "*" first.
		public RuntimeAnimatorController AddTransition(string from, string to, string parameter = null, object value = null, bool hasExitTime = false)
		{
			transitions.Add(new Transition { from = from, to = to, parameter = parameter, value = value, hasExitTime = hasExitTime });
			return this;
		}

		internal AnimationClip State(string name)
		{
			return states.FirstOrDefault(s => s.name == name);
		}
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public AnimatorUpdateMode updateMode = AnimatorUpdateMode.Normal;
		public float speed = 1f;

		// What each Animator is doing now, kept outside its fields so that a copy made by
		// Instantiate starts afresh.
		class Run
		{
			public bool live;
			public AnimationClip state;
			public float time;
			public bool fresh;
			public readonly Dictionary<string, object> values = new Dictionary<string, object>();
			public readonly HashSet<string> triggers = new HashSet<string>();
		}

		static readonly ConditionalWeakTable<Animator, Run> s_Runs = new ConditionalWeakTable<Animator, Run>();

		bool Playable
		{
			get { return this != null && enabled && gameObject.activeInHierarchy && runtimeAnimatorController != null; }
		}

		// Sent by the player loop when the Animator becomes active and enabled, or stops being so.
		void OnEnable()
		{
			Sync();
		}

		void OnDisable()
		{
			s_Runs.GetOrCreateValue(this).live = false;
		}

		// On becoming playable (enabled, or given a controller while enabled) the Animator plays the
		// default state from its start with its parameters at their defaults, as Unity does.
		Run Sync()
		{
			Run run = s_Runs.GetOrCreateValue(this);
			bool live = Playable;
			if (live && !run.live)
			{
				run.values.Clear();
				run.triggers.Clear();
				Enter(run, runtimeAnimatorController.defaultState);
			}
			run.live = live;
			return run;
		}

		void Enter(Run run, AnimationClip state)
		{
			run.state = state;
			run.time = 0f;
			run.fresh = true;
			if (state == null) return;
			foreach (KeyValuePair<string, bool> a in state.actives)
			{
				Transform t = transform.Find(a.Key);
				if (t != null) t.gameObject.SetActive(a.Value);
			}
		}

		public bool isInitialized
		{
			get { return Sync().live; }
		}

		public void SetBool(string name, bool value)
		{
			Run run = Sync();
			run.values[name] = value;
			run.triggers.Remove(name);
		}

		public bool GetBool(string name)
		{
			object v;
			return Sync().values.TryGetValue(name, out v) && v is bool && (bool)v;
		}

		public void SetTrigger(string name)
		{
			Run run = Sync();
			run.values[name] = true;
			run.triggers.Add(name);
		}

		public void SetInteger(string name, int value)
		{
			Sync().values[name] = value;
		}

		public int GetInteger(string name)
		{
			object v;
			return Sync().values.TryGetValue(name, out v) && v is int ? (int)v : 0;
		}

		// Advances every playing Animator: called by the player loop once a frame.
		internal static void StepAll(float deltaTime)
		{
			foreach (Animator a in Object.FindObjectsOfType<Animator>())
				if (a != null) a.Step(deltaTime);
		}

		void Step(float deltaTime)
		{
			Run run = Sync();
			if (!run.live || run.state == null) return;
			float dt = (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : deltaTime) * speed;

			RuntimeAnimatorController.Transition now = Pick(run, false);
			if (now != null) Take(run, now);

			AnimationClip state = run.state;
			float from = run.fresh ? float.NegativeInfinity : run.time;
			run.fresh = false;
			run.time += dt;
			foreach (AnimationEvent e in state.events.OrderBy(e => e.time))
			{
				if (e.time <= from || e.time > run.time) continue;
				Fire(e);
				// The event may have disabled the object or moved the Animator elsewhere.
				if (!Sync().live || run.state != state) return;
			}

			if (run.time >= state.length)
			{
				RuntimeAnimatorController.Transition atEnd = Pick(run, true);
				if (atEnd != null) Take(run, atEnd);
			}
		}

		RuntimeAnimatorController.Transition Pick(Run run, bool ended)
		{
			RuntimeAnimatorController.Transition found = null;
			foreach (RuntimeAnimatorController.Transition t in runtimeAnimatorController.transitions)
			{
				bool any = t.from == "*";
				if (any ? t.to == run.state.name : t.from != run.state.name) continue;
				bool ready = t.parameter == null ? ended : Holds(run, t) && (!t.hasExitTime || ended);
				if (!ready) continue;
				if (any) return t;
				if (found == null) found = t;
			}
			return found;
		}

		static bool Holds(Run run, RuntimeAnimatorController.Transition t)
		{
			object v;
			if (!run.values.TryGetValue(t.parameter, out v)) v = t.value is int ? 0 : t.value is float ? 0f : (object)false;
			if (t.value == null) return v is bool && (bool)v;
			if (t.value is float || v is float) return Convert.ToSingle(v) == Convert.ToSingle(t.value);
			return v.Equals(t.value);
		}

		void Take(Run run, RuntimeAnimatorController.Transition t)
		{
			if (t.parameter != null && run.triggers.Remove(t.parameter)) run.values[t.parameter] = false;
			AnimationClip next = runtimeAnimatorController.State(t.to);
			if (next != null) Enter(run, next);
		}

		// Calls the event's function on the object's MonoBehaviours with the argument its
		// parameter type asks for.
		void Fire(AnimationEvent e)
		{
			ServiceMessages.Send(gameObject, e.functionName, type =>
			{
				if (type == typeof(float)) return e.floatParameter;
				if (type == typeof(int)) return e.intParameter;
				if (type.IsEnum) return Enum.ToObject(type, e.intParameter);
				if (type == typeof(string)) return e.stringParameter;
				if (type == typeof(AnimationEvent)) return e;
				if (typeof(Object).IsAssignableFrom(type)) return type.IsInstanceOfType(e.objectReferenceParameter) ? e.objectReferenceParameter : null;
				return ServiceMessages.NoArg;
			});
		}
	}
}

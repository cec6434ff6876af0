// Stand-in for the Unity engine: plain 3D physics. Colliders are boxes (bounds from the box and the
// transform); each physics step sends OnTriggerEnter/OnTriggerExit and OnCollisionEnter when bounds
// start or stop overlapping; Physics.Raycast hits collider bounds. Nothing moves by itself.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public virtual Bounds bounds
		{
			get { return ServiceMath.BoxBounds(transform, Vector3.zero, new Vector3(1f, 1f, 1f)); }
		}

		// The Rigidbody on this object or the nearest one above it.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null) return body;
				}
				return null;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = new Vector3(1f, 1f, 1f);

		public override Bounds bounds
		{
			get { return ServiceMath.BoxBounds(transform, center, size); }
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
	}

	public class Collision
	{
		internal Collision(Collider other)
		{
			collider = other;
		}

		public Collider collider { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			float m = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y + direction.z * direction.z);
			this.direction = m > 0f ? new Vector3(direction.x / m, direction.y / m, direction.z / m) : direction;
		}

		public Vector3 GetPoint(float distance)
		{
			return origin + direction * distance;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics
	{
		// The pairs of colliders that overlapped after the last step, each with whether it is a
		// trigger pair (true) or a collision pair (false).
		static Dictionary<(Collider, Collider), bool> s_Touching = new Dictionary<(Collider, Collider), bool>();

		static List<Collider> Live()
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
				if (c != null && c.enabled && c.gameObject.activeInHierarchy)
					list.Add(c);
			return list;
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x < bmax.x && bmin.x < amax.x
				&& amin.y < bmax.y && bmin.y < amax.y
				&& amin.z < bmax.z && bmin.z < amax.z;
		}

		// One physics step: called by the player loop after each FixedUpdate step.
		internal static void Step()
		{
			List<Collider> live = Live();
			Bounds[] bounds = new Bounds[live.Count];
			Rigidbody[] bodies = new Rigidbody[live.Count];
			for (int i = 0; i < live.Count; i++)
			{
				bounds[i] = live[i].bounds;
				bodies[i] = live[i].attachedRigidbody;
			}

			Dictionary<(Collider, Collider), bool> now = new Dictionary<(Collider, Collider), bool>();
			List<(Collider, Collider, bool)> entered = new List<(Collider, Collider, bool)>();
			for (int i = 0; i < live.Count; i++)
			{
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					if (bodies[i] != null && bodies[i] == bodies[j]) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					// As Unity: a trigger pair needs a Rigidbody on one side, a collision pair a
					// non-kinematic one.
					bool counts = trigger
						? bodies[i] != null || bodies[j] != null
						: (bodies[i] != null && !bodies[i].isKinematic) || (bodies[j] != null && !bodies[j].isKinematic);
					if (!counts || !Overlap(bounds[i], bounds[j])) continue;
					(Collider, Collider) key = Key(a, b);
					now[key] = trigger;
					if (!s_Touching.ContainsKey(key)) entered.Add((a, b, trigger));
				}
			}

			List<(Collider, Collider)> exited = new List<(Collider, Collider)>();
			foreach (KeyValuePair<(Collider, Collider), bool> pair in s_Touching)
			{
				// A pair that ended because a collider went away (destroyed, disabled, inactive)
				// gets no exit message, as in Unity.
				if (pair.Value && !now.ContainsKey(pair.Key) && live.Contains(pair.Key.Item1) && live.Contains(pair.Key.Item2))
					exited.Add(pair.Key);
			}
			s_Touching = now;

			foreach ((Collider a, Collider b, bool trigger) in entered)
			{
				if (trigger)
				{
					Send(a, "OnTriggerEnter", b, b);
					Send(b, "OnTriggerEnter", a, a);
				}
				else
				{
					Send(a, "OnCollisionEnter", b, new Collision(b));
					Send(b, "OnCollisionEnter", a, new Collision(a));
				}
			}
			foreach ((Collider a, Collider b) in exited)
			{
				Send(a, "OnTriggerExit", b, b);
				Send(b, "OnTriggerExit", a, a);
			}
		}

		static (Collider, Collider) Key(Collider a, Collider b)
		{
			return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
		}

		// Sends the message to the collider's object and, if the Rigidbody sits on another object
		// above it, to that one too.
		static void Send(Collider to, string message, Collider other, object arg)
		{
			if (to == null || other == null) return;
			Func<Type, object> argFor = t => t.IsInstanceOfType(arg) ? arg : ServiceMessages.NoArg;
			ServiceMessages.Send(to.gameObject, message, argFor);
			Rigidbody body = to.attachedRigidbody;
			if (body != null && body.gameObject != to.gameObject)
				ServiceMessages.Send(body.gameObject, message, argFor);
		}

		// The nearest collider whose bounds the ray enters within maxDistance. A ray that starts
		// inside a collider does not hit it, as in Unity.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			bool any = false;
			float best = maxDistance;
			foreach (Collider c in Live())
			{
				float t;
				if (Enter(ray, c.bounds, out t) && t <= best)
				{
					best = t;
					any = true;
					hitInfo.collider = c;
					hitInfo.distance = t;
					hitInfo.point = ray.GetPoint(t);
				}
			}
			return any;
		}

		// Slab test: the distance at which the ray enters the box, if it does from outside.
		static bool Enter(Ray ray, Bounds b, out float enter)
		{
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			Vector3 min = b.min, max = b.max;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
			float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { min.x, min.y, min.z };
			float[] hi = { max.x, max.y, max.z };
			for (int i = 0; i < 3; i++)
			{
				if (d[i] == 0f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) { enter = 0f; return false; }
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			enter = near;
			return near <= far && near >= 0f;
		}
	}
}

// Stand-in for the Unity engine: what the services share, i.e. calling a message by name on the
// MonoBehaviours of a GameObject (trigger, collision and animation-event messages, private methods
// too) and the world bounds of a box on a transform.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class ServiceMessages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();

		// Calls the method `name` (with no parameter or one) on each MonoBehaviour of go that has it.
		// argFor gives the argument for the method's parameter type, or NoArg when it cannot serve it.
		internal static void Send(GameObject go, string name, Func<Type, object> argFor)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				foreach (MethodInfo m in Methods(mb.GetType(), name))
				{
					ParameterInfo[] ps = m.GetParameters();
					object[] args = null;
					if (ps.Length == 1)
					{
						object arg = argFor(ps[0].ParameterType);
						if (arg == NoArg) continue;
						args = new object[] { arg };
					}
					Engine.Call(mb, m, args);
					break;
				}
			}
		}

		internal static readonly object NoArg = new object();

		// The methods of that name with at most one parameter, the most derived class first.
		static MethodInfo[] Methods(Type type, string name)
		{
			MethodInfo[] found;
			if (s_Methods.TryGetValue((type, name), out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters)
						list.Add(m);
			found = list.ToArray();
			s_Methods[(type, name)] = found;
			return found;
		}
	}

	internal static class ServiceMath
	{
		// World bounds of a box (local center and size) on a transform: the axis-aligned box around
		// it after the transform's scale, rotation and position.
		internal static Bounds BoxBounds(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 scale = t.lossyScale;
			Quaternion rotation = t.rotation;
			Vector3 c = t.position + rotation * Vector3.Scale(center, scale);
			Vector3 ax = rotation * new Vector3(size.x * scale.x, 0f, 0f);
			Vector3 ay = rotation * new Vector3(0f, size.y * scale.y, 0f);
			Vector3 az = rotation * new Vector3(0f, 0f, size.z * scale.z);
			return new Bounds(c, new Vector3(
				Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
				Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
				Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z)));
		}
	}
}

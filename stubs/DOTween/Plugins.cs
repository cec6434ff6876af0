// Stand-in for DOTween (DG.Tweening.Plugins, .Plugins.Options, .Plugins.Core.PathCore): the value
// arithmetic of float and Vector3 tweens, their options, and the path a shake follows.
using System;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Plugins
{
	/// <summary>
	/// Gives tweens their value arithmetic: each plugin adds two values, finds the change from
	/// start to end, interpolates by a factor and measures a change's size, while the Rotation
	/// instance wraps each angle change to the short way.
	/// </summary>
	public abstract class ABSTweenPlugin<T>
	{
		internal abstract T Add(T a, T b);
		internal abstract T Change(T start, T end);
		internal abstract T Evaluate(T start, T change, float factor);
		internal abstract float Distance(T change);
	}

	public sealed class FloatPlugin : ABSTweenPlugin<float>
	{
		internal static readonly FloatPlugin Instance = new FloatPlugin();

		internal override float Add(float a, float b) { return a + b; }
		internal override float Change(float start, float end) { return end - start; }
		internal override float Evaluate(float start, float change, float factor) { return start + change * factor; }
		internal override float Distance(float change) { return Math.Abs(change); }
	}

	public sealed class Vector3Plugin : ABSTweenPlugin<Vector3>
	{
		internal static readonly Vector3Plugin Instance = new Vector3Plugin();
		internal static readonly Vector3Plugin Rotation = new Vector3Plugin { options = new VectorOptions { shortRotation = true } };

		public VectorOptions options;

		internal override Vector3 Add(Vector3 a, Vector3 b) { return a + b; }

		internal override Vector3 Change(Vector3 start, Vector3 end)
		{
			Vector3 change = end - start;
			if (options.shortRotation)
			{
				change = new Vector3(Wrap(change.x), Wrap(change.y), Wrap(change.z));
			}
			return change;
		}

		static float Wrap(float angle)
		{
			angle %= 360f;
			return angle > 180f ? angle - 360f : angle < -180f ? angle + 360f : angle;
		}

		internal override Vector3 Evaluate(Vector3 start, Vector3 change, float factor) { return start + change * factor; }
		internal override float Distance(Vector3 change) { return change.magnitude; }
	}
}

namespace DG.Tweening.Plugins.Options
{
	public struct VectorOptions
	{
		// RotateMode.Fast: each euler angle takes the short way (at most 180 degrees).
		public bool shortRotation;
	}
}

namespace DG.Tweening.Plugins.Core.PathCore
{
	// A polyline walked at even steps from its first point to its last.
	public class Path
	{
		readonly Vector3[] _points;

		public Path(Vector3[] points)
		{
			_points = points;
		}

		internal Vector3 Evaluate(float perc)
		{
			float f = Math.Clamp(perc, 0f, 1f) * (_points.Length - 1);
			int i = Math.Min((int)f, _points.Length - 2);
			return _points[i] + (_points[i + 1] - _points[i]) * (f - i);
		}
	}
}

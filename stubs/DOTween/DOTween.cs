// Stand-in for DOTween (DG.Tweening): the static entry points, the player-loop runner, the enums,
// the delegates and the eases the game uses.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	public enum Ease { Linear, InSine, InOutSine, OutQuad, InExpo, OutExpo, OutElastic }

	public enum LoopType { Restart, Yoyo, Incremental }

	public enum RotateMode { Fast }

	public static class DOTween
	{
		public static Sequence Sequence()
		{
			Sequence s = new Sequence();
			TweenRunner.Add(s);
			return s;
		}

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return TweenRunner.Add(new ValueTweener<float>(null, getter, setter, endValue, duration, Plugins.FloatPlugin.Instance));
		}
	}

	// Driven by the engine stand-in once a frame (after coroutines, before animators and LateUpdate).
	internal static class TweenRunner
	{
		static readonly List<Tween> _tweens = new List<Tween>();

		internal static T Add<T>(T t) where T : Tween
		{
			_tweens.Add(t);
			return t;
		}

		internal static void Update(float deltaTime, float unscaledDeltaTime)
		{
			// Tweens made during this pass wait for the next frame.
			int count = _tweens.Count;
			for (int i = 0; i < count && i < _tweens.Count; i++)
			{
				Tween t = _tweens[i];
				if (t.killed || t.nested || !t.playing)
				{
					continue;
				}
				t.Tick((t.unscaled ? unscaledDeltaTime : deltaTime) * t.timeScale);
			}
			_tweens.RemoveAll(t => t.killed || t.nested);
		}

		// Kills every tween without callbacks.
		internal static void Reset()
		{
			foreach (Tween t in _tweens)
			{
				t.killed = true;
			}
			_tweens.Clear();
		}
	}

	internal static class Eases
	{
		internal static float Evaluate(Ease ease, float p)
		{
			if (p <= 0f) return 0f;
			if (p >= 1f) return 1f;
			switch (ease)
			{
				case Ease.Linear: return p;
				case Ease.InSine: return 1f - MathF.Cos(p * MathF.PI / 2f);
				case Ease.InOutSine: return -(MathF.Cos(MathF.PI * p) - 1f) / 2f;
				case Ease.InExpo: return MathF.Pow(2f, 10f * (p - 1f));
				case Ease.OutExpo: return 1f - MathF.Pow(2f, -10f * p);
				case Ease.OutElastic: return MathF.Pow(2f, -10f * p) * MathF.Sin((p * 10f - 0.75f) * (2f * MathF.PI / 3f)) + 1f;
				default: return p * (2f - p); // OutQuad
			}
		}
	}
}

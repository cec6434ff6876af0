// Stand-in for DOTween (DG.Tweening): the settings, sequence, control and shortcut extension
// methods the game calls (shortcuts on Transform, Image and Material).
using DG.Tweening.Plugins;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (t != null) t.ease = ease;
			return t;
		}

		// true: runs on unscaled time.
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			if (t != null) t.unscaled = isIndependentUpdate;
			return t;
		}

		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
		{
			if (t != null) t.isRelative = isRelative;
			return t;
		}

		// true: the duration given is a speed (units per second).
		public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween
		{
			if (t != null && !t.nested) t.isSpeedBased = isSpeedBased;
			return t;
		}

		// -1 loops forever.
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			if (t != null && !t.nested)
			{
				t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
				t.loopType = loopType;
			}
			return t;
		}

		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
		{
			if (t != null) t.autoKill = autoKillOnCompletion;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (t != null && !t.nested) t.delay = delay;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null) t.onComplete = action;
			return t;
		}

		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null) t.onUpdate = action;
			return t;
		}

		// Jumps to the given value (added to the current one if relative) and tweens back.
		public static Tweener From(this Tweener t, bool isRelative)
		{
			if (t != null && !t.started && !t.killed) t.SetFrom(isRelative);
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t)
		{
			s.Insert(s.duration, t, null);
			return s;
		}

		// At the time of the last tween, callback or interval added.
		public static Sequence Join(this Sequence s, Tween t)
		{
			s.Insert(s.lastInsert, t, null);
			return s;
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			s.lastInsert = s.duration;
			s.duration += interval;
			return s;
		}

		public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
		{
			if (callback != null) s.Insert(s.duration, null, callback);
			return s;
		}
	}

	// Null-tolerant; killed tweens ignore them.
	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || t.killed || t.nested) return;
			if (complete && t.loops > 0) t.Move(float.MaxValue, true);
			t.killed = true;
		}

		public static T Play<T>(this T t) where T : Tween
		{
			if (t != null && !t.killed && !t.complete) t.playing = true;
			return t;
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			if (t != null) t.playing = false;
			return t;
		}

		public static bool IsPlaying(this Tween t)
		{
			return t != null && !t.killed && t.playing;
		}
	}

	public static class ShortcutExtensions
	{
		static Tweener Make<T>(Object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, ABSTweenPlugin<T> plugin)
		{
			return TweenRunner.Add(new ValueTweener<T>(target, getter, setter, endValue, duration, plugin));
		}

		static Tweener Make(Object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Make(target, getter, setter, endValue, duration, FloatPlugin.Instance);
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return Make(target, () => target.position, v => target.position = v, endValue, duration, Vector3Plugin.Instance);
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration)
		{
			return Make(target, () => target.position.x, v => { Vector3 p = target.position; p.x = v; target.position = p; }, endValue, duration);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration)
		{
			return Make(target, () => target.position.y, v => { Vector3 p = target.position; p.y = v; target.position = p; }, endValue, duration);
		}

		public static Tweener DOMoveZ(this Transform target, float endValue, float duration)
		{
			return Make(target, () => target.position.z, v => { Vector3 p = target.position; p.z = v; target.position = p; }, endValue, duration);
		}

		// Euler angles; RotateMode.Fast takes the short way unless relative.
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Make(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, Vector3Plugin.Rotation);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Vector3Plugin.Instance);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		/// <summary>
		/// The randomness argument is ignored in this stub, unlike DOTween, which uses it to vary
		/// the direction of each shake step.
		/// </summary>
		public static Tweener DOShakeScale(this Transform target, float duration, float strength, int vibrato, float randomness)
		{
			return TweenRunner.Add(new ShakeTweener(target, duration, strength, vibrato));
		}

		public static Tweener DOFillAmount(this Image target, float endValue, float duration)
		{
			return Make(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration);
		}

		public static Tweener DOFade(this Image target, float endValue, float duration)
		{
			return Make(target, () => target.color.a, v => { Color c = target.color; c.a = v; target.color = c; }, endValue, duration);
		}

		public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
		{
			return Make(target, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration);
		}

		public static Tweener DOFade(this Material target, float endValue, string property, float duration)
		{
			return Make(target, () => target.GetColor(property).a, v => { Color c = target.GetColor(property); c.a = v; target.SetColor(property, c); }, endValue, duration);
		}
	}
}

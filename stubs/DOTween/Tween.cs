// Stand-in for DOTween (DG.Tweening): tweens, value tweeners and sequences. Positions exclude the
// delay; a loop ("cycle") lasts `duration`, yoyo cycles run backwards.
using System;
using System.Collections.Generic;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core.PathCore;
using UnityEngine;

namespace DG.Tweening
{
	public abstract class Tween
	{
		public float timeScale = 1f;

		internal UnityEngine.Object target;
		internal float duration, delay, elapsedDelay, position;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal bool isRelative, isSpeedBased, unscaled, autoKill = true;
		internal bool playing = true, started, complete, killed, nested;
		internal TweenCallback onComplete, onUpdate;

		// Position counting loops, as DOTween's fullPosition; setting it jumps there without
		// firing the callbacks placed inside a sequence.
		public float fullPosition
		{
			get { return position; }
			set
			{
				if (!killed)
				{
					elapsedDelay = delay;
					Move(value, false);
				}
			}
		}

		internal float FullDuration
		{
			get { return duration <= 0f ? 0f : loops < 0 ? float.PositiveInfinity : duration * loops; }
		}

		internal bool TargetGone
		{
			get { return (object)target != null && target == null; }
		}

		// One frame of a root tween.
		internal void Tick(float dt)
		{
			if (elapsedDelay < delay)
			{
				elapsedDelay += dt;
				if (elapsedDelay < delay)
				{
					return;
				}
				dt = elapsedDelay - delay;
			}
			Move(position + dt, true);
		}

		internal void Move(float to, bool update)
		{
			if (!Goto(to, update))
			{
				killed = true; // target destroyed: stop without callbacks
			}
			else if (complete && !killed && !nested)
			{
				playing = false;
				killed = autoKill;
			}
		}

		// Puts the tween at `to`; false when its target is gone.
		internal bool Goto(float to, bool update)
		{
			if (!started)
			{
				if (TargetGone)
				{
					return false;
				}
				started = true;
				Startup();
			}
			float full = FullDuration;
			to = Math.Clamp(to, 0f, full);
			float from = position;
			position = to;
			if (!Render(from, to, update))
			{
				return false;
			}
			if (killed)
			{
				return true;
			}
			bool wasComplete = complete;
			complete = to >= full;
			if (onUpdate != null)
			{
				onUpdate();
			}
			if (complete && !wasComplete && onComplete != null)
			{
				onComplete();
			}
			return true;
		}

		// Cycle and time inside it; the very end stays at the end of the last cycle.
		internal void Locate(float pos, out int cycle, out float local)
		{
			if (duration <= 0f)
			{
				cycle = 0;
				local = 0f;
			}
			else if (pos >= FullDuration)
			{
				cycle = loops - 1;
				local = duration;
			}
			else
			{
				cycle = (int)(pos / duration);
				local = Math.Min(pos - cycle * duration, duration);
			}
		}

		internal virtual void Startup()
		{
		}

		internal abstract bool Render(float from, float to, bool update);
	}

	public abstract class Tweener : Tween
	{
		internal override bool Render(float from, float to, bool update)
		{
			if (TargetGone)
			{
				return false;
			}
			Locate(to, out int cycle, out float local);
			float p = duration <= 0f ? 1f : local / duration;
			if (loopType == LoopType.Yoyo && cycle % 2 == 1)
			{
				p = 1f - p;
			}
			Apply(Eases.Evaluate(ease, p), loopType == LoopType.Incremental ? cycle : 0);
			return true;
		}

		internal abstract void Apply(float eased, int increments);

		internal virtual void SetFrom(bool relative)
		{
		}
	}

	// A tween of one value of type T read and written through a getter and a setter.
	internal sealed class ValueTweener<T> : Tweener
	{
		readonly DOGetter<T> _getter;
		readonly DOSetter<T> _setter;
		readonly ABSTweenPlugin<T> _plugin;
		T _start, _end, _change;
		bool _fromSet;

		internal ValueTweener(UnityEngine.Object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, ABSTweenPlugin<T> plugin)
		{
			this.target = target;
			_getter = getter;
			_setter = setter;
			_end = endValue;
			this.duration = duration;
			_plugin = plugin;
		}

		// Start values are read when the tween starts (after its delay).
		internal override void Startup()
		{
			if (!_fromSet)
			{
				_start = _getter();
				if (isRelative)
				{
					_change = _end;
					_end = _plugin.Add(_start, _end);
				}
				else
				{
					_change = _plugin.Change(_start, _end);
				}
			}
			if (isSpeedBased)
			{
				duration = duration > 0f ? _plugin.Distance(_change) / duration : 0f;
			}
		}

		// From(): jumps to the given value at once and tweens back to the current one.
		internal override void SetFrom(bool relative)
		{
			T current = _getter();
			_start = relative ? _plugin.Add(current, _end) : _end;
			_end = current;
			_change = _plugin.Change(_start, _end);
			_fromSet = true;
			_setter(_start);
		}

		internal override void Apply(float eased, int increments)
		{
			_setter(_plugin.Evaluate(_start, _change, eased + increments));
		}
	}

	// Shakes a transform's local scale along a fading random path and ends where it began.
	internal sealed class ShakeTweener : Tweener
	{
		static readonly System.Random _random = new System.Random();
		readonly Transform _transform;
		readonly float _strength;
		readonly int _vibrato;
		Vector3 _start;
		Path _path;

		internal ShakeTweener(Transform transform, float duration, float strength, int vibrato)
		{
			target = _transform = transform;
			this.duration = duration;
			_strength = strength;
			_vibrato = vibrato;
		}

		internal override void Startup()
		{
			_start = _transform.localScale;
			int count = Math.Max(2, (int)(_vibrato * duration));
			Vector3[] points = new Vector3[count + 1];
			for (int i = 1; i < count; i++)
			{
				float size = _strength * (1f - (float)i / count);
				points[i] = new Vector3(Next() * size, Next() * size, Next() * size);
			}
			_path = new Path(points);
		}

		static float Next()
		{
			return (float)(_random.NextDouble() * 2.0 - 1.0);
		}

		internal override void Apply(float eased, int increments)
		{
			_transform.localScale = _start + _path.Evaluate(eased);
		}
	}

	// Children and callbacks placed on a timeline; the sequence's ease maps its own time onto it.
	public sealed class Sequence : Tween
	{
		struct Item
		{
			public float at;
			public Tween tween;
			public TweenCallback callback;
		}

		readonly List<Item> _items = new List<Item>();
		internal float lastInsert;
		bool _rendered;

		internal Sequence()
		{
			ease = Ease.Linear;
		}

		internal void Insert(float at, Tween t, TweenCallback callback)
		{
			if (t != null)
			{
				if (t.killed || t.nested)
				{
					return;
				}
				at += t.delay;
				t.nested = true;
				t.delay = t.elapsedDelay = 0f;
				t.isSpeedBased = false;
				if (t.loops < 0)
				{
					t.loops = 1;
				}
				duration = Math.Max(duration, at + t.FullDuration);
			}
			lastInsert = at;
			int i = _items.Count;
			while (i > 0 && _items[i - 1].at > at)
			{
				i--;
			}
			_items.Insert(i, new Item { at = at, tween = t, callback = callback });
		}

		internal override bool Render(float from, float to, bool update)
		{
			bool first = !_rendered;
			_rendered = true;
			if (duration <= 0f)
			{
				return !first || Segment(0f, 0f, true, update);
			}
			Locate(to, out int endCycle, out float endLocal);
			if (!update || to < from)
			{
				// A jump: back to the start, then straight to the new point.
				Rewind();
				return Segment(0f, Timeline(endCycle, endLocal), true, false);
			}
			Locate(from, out int cycle, out float local);
			bool inclusive = first;
			while (cycle < endCycle)
			{
				if (!Segment(Timeline(cycle, local), Timeline(cycle, duration), inclusive, true))
				{
					return false;
				}
				if (killed)
				{
					return true;
				}
				cycle++;
				local = 0f;
				inclusive = loopType != LoopType.Yoyo;
				if (inclusive)
				{
					Rewind();
				}
			}
			return Segment(Timeline(cycle, local), Timeline(cycle, endLocal), inclusive, true);
		}

		float Timeline(int cycle, float local)
		{
			float t = loopType == LoopType.Yoyo && cycle % 2 == 1 ? duration - local : local;
			return duration * Eases.Evaluate(ease, t / duration);
		}

		void Rewind()
		{
			for (int i = _items.Count - 1; i >= 0; i--)
			{
				Tween t = _items[i].tween;
				if (t != null && t.started)
				{
					t.Goto(0f, false);
				}
			}
		}

		// Moves the timeline from `a` to `b`, driving the children it crosses and firing the
		// callbacks it passes when `update` (in either direction, as yoyo loops do).
		bool Segment(float a, float b, bool inclusive, bool update)
		{
			bool forward = b >= a;
			for (int n = 0; n < _items.Count; n++)
			{
				Item item = _items[forward ? n : _items.Count - 1 - n];
				if (item.callback != null)
				{
					bool passed = forward
						? (item.at > a || (inclusive && item.at == a)) && item.at <= b
						: item.at < a && item.at >= b;
					if (update && passed)
					{
						item.callback();
						if (killed)
						{
							return true;
						}
					}
					continue;
				}
				Tween t = item.tween;
				float end = item.at + t.FullDuration;
				if (forward ? (item.at > b || end < a) : (item.at > a || end < b))
				{
					continue;
				}
				if (!t.Goto(b - item.at, update))
				{
					return false;
				}
			}
			return true;
		}
	}
}

// Stand-in for the Unity engine: ParticleSystem, with no particles drawn. It emits for `duration`
// seconds of scaled time (for ever if `loop`) and its particles live `startLifetime` seconds after
// the emission ends; that is all IsAlive, isStopped and the rest follow. A playOnAwake system
// starts when its object becomes active. Defaults here: a one-second burst,
// not looping.
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float duration = 1f;
		public float startLifetime = 1f;
		public bool loop;
		public bool playOnAwake = true;

		public struct EmissionModule
		{
			internal ParticleSystem system;

			// Turning emission off ends it now; the particles already out live on.
			public bool enabled
			{
				get { return system.m_Emission; }
				set
				{
					system.m_Emission = value;
					if (!value) system.m_Stop = Math.Min(system.m_Stop, Time.time);
				}
			}
		}

		bool m_Emission = true;
		bool m_Started;
		float m_Start;
		float m_Stop = float.PositiveInfinity;
		float m_Cleared = float.NegativeInfinity;

		public EmissionModule emission
		{
			get { return new EmissionModule { system = this }; }
		}

		void Begin(float at)
		{
			m_Started = true;
			m_Start = at;
			m_Stop = m_Emission ? float.PositiveInfinity : at;
		}

		// Sent by the player loop when the object becomes active.
		void OnEnable()
		{
			if (playOnAwake) Begin(Time.time);
		}

		float EmissionEnd
		{
			get { return Math.Min(m_Stop, loop ? float.PositiveInfinity : m_Start + duration); }
		}

		bool Emitting
		{
			get { return m_Started && Time.time < EmissionEnd; }
		}

		public bool isStopped
		{
			get { return !IsAlive(false); }
		}

		public bool IsAlive(bool withChildren)
		{
			if (withChildren)
			{
				foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>())
					if (p.IsAlive(false)) return true;
				return false;
			}
			if (Emitting) return true;
			return m_Started && EmissionEnd > m_Cleared && Time.time < EmissionEnd + startLifetime;
		}

		public void Play()
		{
			if (!Emitting) Begin(Time.time);
		}

		public void Stop()
		{
			m_Stop = Math.Min(m_Stop, Time.time);
		}

		// Starts over as if it had been playing for t seconds.
		public void Simulate(float t)
		{
			Begin(Time.time - t);
		}

		public void Clear()
		{
			m_Cleared = Time.time;
		}
	}
}

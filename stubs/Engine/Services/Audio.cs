// Stand-in for the Unity engine: AudioSource, AudioClip and AudioListener. No sound is made; each
// Play or PlayOneShot is recorded as ServiceLog "sound" with the clip's name, and isPlaying follows
// the clip's length on unscaled time (a looping clip, or one without a length, plays until Stop).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		float m_Length;

		public float length
		{
			get { return m_Length; }
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
			return clip;
		}
	}

	public class AudioListener : Behaviour
	{
		public static bool pause;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		public bool ignoreListenerPause;

		bool m_Playing;
		bool m_Paused;
		bool m_Endless;
		float m_End;

		public bool isPlaying
		{
			get { return m_Playing && !m_Paused && (m_Endless || Time.unscaledTime < m_End); }
		}

		void Begin(AudioClip played, bool endless)
		{
			ServiceLog.Add("sound", played != null ? played.name : "(none)");
			float length = played != null ? played.length : 0f;
			m_Playing = true;
			m_Paused = false;
			m_Endless = endless || length <= 0f;
			m_End = Time.unscaledTime + length;
		}

		public void Play()
		{
			Begin(clip, loop);
		}

		public void PlayOneShot(AudioClip clip)
		{
			Begin(clip, false);
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
		}

		public void Pause()
		{
			if (!isPlaying) return;
			m_Paused = true;
			m_End -= Time.unscaledTime;
		}

		public void UnPause()
		{
			if (!m_Paused) return;
			m_Paused = false;
			m_End += Time.unscaledTime;
		}
	}
}

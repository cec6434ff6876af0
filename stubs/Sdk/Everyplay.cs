// Stand-in for the Everyplay screen-recording SDK: always supported, calls recorded. Recording gets
// ready a second after a ReadyForRecording subscriber asks, and the subscriber is then told true.
public static class Everyplay
{
	public delegate void ReadyForRecordingDelegate(bool enabled);

	public static event ReadyForRecordingDelegate ReadyForRecording
	{
		add { new UnityEngine.GameObject("EveryplayReady").AddComponent<EveryplayReady>().handler = value; }
		remove { }
	}

	public static bool IsSupported()
	{
		return true;
	}

	public static bool IsRecordingSupported()
	{
		return true;
	}

	public static void StartRecording()
	{
		ServiceLog.Add("everyplay", "start");
	}

	public static void StopRecording()
	{
		ServiceLog.Add("everyplay", "stop");
	}

	public static void PlayLastRecording()
	{
		ServiceLog.Add("everyplay", "replay");
	}

	// Tells one subscriber that recording is ready, once, then goes.
	internal class EveryplayReady : UnityEngine.MonoBehaviour
	{
		internal ReadyForRecordingDelegate handler;

		void Start()
		{
			Invoke("Ready", 1f);
		}

		void Ready()
		{
			Destroy(gameObject);
			handler(true);
		}
	}
}

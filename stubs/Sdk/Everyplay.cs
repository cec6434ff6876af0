// Stand-in for the Everyplay screen-recording SDK: always supported, calls recorded, and recording
// is ready at once, so each ReadyForRecording subscriber is told true as it subscribes.
public static class Everyplay
{
	public delegate void ReadyForRecordingDelegate(bool enabled);

	public static event ReadyForRecordingDelegate ReadyForRecording
	{
		add { value(true); }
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
}

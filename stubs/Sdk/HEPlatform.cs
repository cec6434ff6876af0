// Stand-in for the publisher's HE game library: HEPlatform, the device bridge (language, dialog,
// share, screen recording). Shares and recordings are recorded; a dialog stays open until the host answers.
using System;
using UnityEngine;

public static class HEPlatform
{
	// Host-facing: an open device dialog as the player sees it.
	public sealed class Dialog
	{
		public string Message;
		public string[] Buttons;
	}

	// Host-facing: device language override; null means env DORVINEX_LANGUAGE (a SystemLanguage name), else English.
	public static SystemLanguage? DeviceLanguage;

	// Host-facing: the dialog waiting for an answer, or null.
	public static Dialog OpenDialog { get; private set; }

	static Action<int> _dialogCallback;

	static HEPlatform()
	{
		ServiceLog.Resetting += () => { OpenDialog = null; _dialogCallback = null; };
	}

	public static SystemLanguage CurrentDeviceLanguage()
	{
		if (DeviceLanguage.HasValue) return DeviceLanguage.Value;
		SystemLanguage language;
		if (Enum.TryParse(Environment.GetEnvironmentVariable("DORVINEX_LANGUAGE"), true, out language)) return language;
		return SystemLanguage.English;
	}

	public static void ShowDialog(Action<int> callback, string title, string message, string button0, string button1, string button2)
	{
		OpenDialog = new Dialog { Message = message, Buttons = new[] { button0, button1, button2 } };
		_dialogCallback = callback;
		ServiceLog.Add("dialog", "open " + message);
	}

	// Host-facing: answers the open dialog with button n (does nothing when none is open).
	public static void AnswerDialog(int n)
	{
		if (OpenDialog == null) return;
		Action<int> callback = _dialogCallback;
		OpenDialog = null;
		_dialogCallback = null;
		ServiceLog.Add("dialog", "answer " + n);
		if (callback != null) callback(n);
	}

	public static void Share(string text, string imagePath, string url)
	{
		ServiceLog.Add("share", text + " | " + imagePath + " | " + url);
	}

	public static void ShareWithScreenshot(string text, string url)
	{
		ServiceLog.Add("share", text + " | screenshot | " + url);
	}

	public static bool IsRecordingAvailable()
	{
		return true;
	}

	public static void StartRecording()
	{
		ServiceLog.Add("recording", "start");
	}

	public static void StopRecording()
	{
		ServiceLog.Add("recording", "stop");
	}

	public static void DisplayRecordingContent()
	{
		ServiceLog.Add("recording", "replay");
	}
}

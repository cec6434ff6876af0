// Stand-in recorder: what the stand-ins of stubs/ were asked (sounds, analytics, shares, purchases,
// achievements, dialogs), kept so that the start's `show` command and the tests can read it.
using System;
using System.Collections.Generic;

public static class ServiceLog
{
	public static readonly List<string> Entries = new List<string>();

	// A stand-in that keeps state clears it here.
	public static event Action Resetting;

	public static void Add(string service, string what)
	{
		Entries.Add(service + ": " + what);
	}

	public static void Reset()
	{
		Entries.Clear();
		if (Resetting != null) Resetting();
	}
}

// Stand-in for the Unity engine: Time, Application, SystemLanguage, Debug (to standard error) and Random
// (seeded, so runs repeat).
using System;
using System.IO;

namespace UnityEngine
{
	// Moved on by Engine.Step; inside FixedUpdate deltaTime and time are the fixed ones.
	public static class Time
	{
		internal static float dt, udt;
		internal static double t, ut, ft;
		internal static bool inFixed;

		public static float deltaTime { get { return inFixed ? fixedDeltaTime : dt; } }
		public static float unscaledDeltaTime { get { return udt; } }
		public static float time { get { return (float)(inFixed ? ft : t); } }
		public static float unscaledTime { get { return (float)ut; } }
		public static float fixedTime { get { return (float)ft; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
	}

	public static class Application
	{
		public static int targetFrameRate { get; set; } = -1;

		// Engine.SaveFolder, made if missing.
		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(Engine.SaveFolder); return Engine.SaveFolder; }
		}

		// From env DORVINEX_LANGUAGE (a SystemLanguage name), else English.
		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage lang;
				string env = Environment.GetEnvironmentVariable("DORVINEX_LANGUAGE");
				return !string.IsNullOrEmpty(env) && Enum.TryParse(env, true, out lang) ? lang : SystemLanguage.English;
			}
		}

		public static void Quit() { Engine.Quit = true; }

		// Nothing is opened; the ask is recorded for the host's show.
		public static void OpenURL(string url) { ServiceLog.Add("url", url); }
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
	}

	public static class Random
	{
		static System.Random rng = new System.Random(1);

		internal static void Reseed() { rng = new System.Random(1); }

		// Both ends included.
		public static float Range(float min, float max) { return min + (max - min) * (float)rng.NextDouble(); }
	}
}

// The start: reads the settings, starts the promotion server stand-in and points the promotion host
// at it, builds the scene, then runs typed commands until quit, the end of input or Application.Quit.
using System;
using UnityEngine;

public static class Program
{
	// The host name PromotionManager asks.
	const string PromotionHost = "shpromotion.pelrarex.com";

	public static int Main(string[] args)
	{
		// --save DIR, --language NAME, --hosts name=addr:port,... stand for the environment settings.
		for (int i = 0; i < args.Length; i += 2)
		{
			string setting = args[i] == "--save" ? "DORVINEX_SAVE" : args[i] == "--language" ? "DORVINEX_LANGUAGE" : args[i] == "--hosts" ? "DORVINEX_HOSTS" : null;
			if (setting == null || i + 1 >= args.Length)
			{
				Console.Error.WriteLine("usage: Host [--save DIR] [--language SystemLanguage] [--hosts name=addr:port,...]");
				return 2;
			}
			Environment.SetEnvironmentVariable(setting, args[i + 1]);
		}
		string address = PromotionServer.Start();
		if (!WWW.HostMap.ContainsKey(PromotionHost)) WWW.HostMap[PromotionHost] = address;
		SceneBuilder.Build();
		Console.WriteLine("save folder " + Engine.SaveFolder + ", device language " + HEPlatform.CurrentDeviceLanguage()
			+ ". Commands: click <path>, tap <path>, back, wait <seconds>, focus off|on, dialog <n>, show, quit.");
		string line;
		while (!Engine.Quit && (line = Console.ReadLine()) != null)
		{
			Console.Write(Commands.Run(line));
			if (Engine.Quit && line.Trim() != "quit") Console.WriteLine("the game quit");
		}
		PromotionServer.Stop();
		return 0;
	}
}

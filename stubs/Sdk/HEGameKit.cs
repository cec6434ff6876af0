// Stand-in for the publisher's HE game library: HEGameKit, its achievements kit. Every call is recorded.
public static class HEGameKit
{
	public static void InitGameKitModel(object callback)
	{
		ServiceLog.Add("achievement", "init");
	}

	public static void ReportAchievement(string id, double progress, bool completed)
	{
		ServiceLog.Add("achievement", id + " " + progress + (completed ? " done" : ""));
	}

	public static void ShowAchievements()
	{
		ServiceLog.Add("achievement", "show");
	}
}

// Stand-in for the Google Mobile Ads and Google Play Games SDK types that the SDK pieces in
// src/GoogleMobileAds and src/GooglePlayGames declare against (nothing in the game calls them).
namespace GoogleMobileAds.Api
{
	public class AdSize { }

	public class AdRequest { }
}

namespace GooglePlayGames.BasicApi
{
	public enum ResponseStatus
	{
		Success,
		Failed
	}
}

namespace GooglePlayGames.BasicApi.Events
{
	public interface IEvent { }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation { }
}

namespace GooglePlayGames.Native.PInvoke
{
	public class PlatformConfiguration { }
}

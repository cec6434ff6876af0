// PlayerData: energy, the coat that stars unlock, chapters and stories.
using System.Globalization;
using DorviNex;
using UnityEngine;
using Xunit;

public class PlayerDataTests : TestBase
{
	// Moves the time of the last energy change by the given seconds (negative: into the past).
	static void ShiftEnergyTime(long seconds)
	{
		// The time is kept as a string of whole seconds under the energy prefs key; a missing
		// value parses as 0, and moving it into the past makes more recovery time appear elapsed.
		long saved = long.Parse(PlayerPrefs.GetString(Const.PrefsKey_EnergyModifiedTime, "0"), CultureInfo.InvariantCulture);
		PlayerPrefs.SetString(Const.PrefsKey_EnergyModifiedTime, (saved + seconds).ToString(CultureInfo.InvariantCulture));
	}

	[Fact]
	public void EnergyComesBackOneUnitPerSpanAndSpendingKeepsTheCountdown()
	{
		PlayerData data = new PlayerData();
		Assert.Equal(Const.EnergyLimit, data.energy);
		Assert.Equal(0f, data.energyRecLeftSec);
		Assert.Equal(0f, data.energyTotalRecSec);

		// Dropping below the limit starts a countdown of about 300 s for one unit; the range
		// allows for time passing during the test.
		data.energy = 3;
		Assert.Equal(3, data.energy);
		Assert.InRange(data.energyRecLeftSec, 295f, 300f);
		// 650 s is two full spans plus 50 s, so 3 becomes 5 and 300 - 50 = 250 s remain; the total
		// is those 250 s plus four more spans, 1450 s.
		ShiftEnergyTime(-650);
		Assert.Equal(5, data.energy);
		Assert.InRange(data.energyRecLeftSec, 245f, 250f);
		Assert.InRange(data.energyTotalRecSec, 1445f, 1450f);

		// Spending while recovering leaves the running countdown where it was.
		data.energy = data.energy - 1;
		Assert.Equal(4, data.energy);
		Assert.InRange(data.energyRecLeftSec, 245f, 250f);

		// A clock set back gives nothing back, and spending stops at zero.
		ShiftEnergyTime(5000);
		Assert.Equal(4, data.energy);
		data.energy = -3;
		Assert.Equal(0, data.energy);
	}

	[Fact]
	public void ReachingANewCoatsStarsAnnouncesItButNotABoughtOne()
	{
		PlayerData data = Game(Levels(3), Coat(30001, 3), Coat(30002, 5)).playerData;
		data.LevelClear(0, 2);
		Assert.False(data.HasNewCharacterUnlock() || data.GetNewClothFlag());
		// One more star makes 3 in all, which reaches the first coat's requirement; the 5-star
		// coat is bought before 6 stars are reached, so it is never announced.
		data.LevelClear(1, 1);
		Assert.True(data.HasNewCharacterUnlock() && data.GetNewClothFlag());
		Assert.Equal(30001, data.newCharacterId);

		data.ClearNewCharacter();
		data.ClearNewClothFlag();
		data.BuyAvatar(30002);
		data.LevelClear(2, 3);
		Assert.False(data.HasNewCharacterUnlock() || data.GetNewClothFlag());
	}

	[Fact]
	public void ChaptersOpenByUnlockOrPurchaseAndMarksKeepTheHighest()
	{
		PlayerData data = new PlayerData();
		Assert.True(data.HasChapterUnlocked(1));
		Assert.False(data.HasChapterUnlocked(2));
		data.UnlockChapter(2);
		data.BuyChapter(3);
		Assert.True(data.HasChapterUnlocked(2));
		Assert.True(data.HasChapterUnlocked(3));
		Assert.False(data.HasChapterUnlocked(4));

		Assert.False(data.HasChapterCongratulated(1));
		// The marks keep only a highest value: after marking 3 then 2, every chapter up to 3
		// counts as congratulated, and the walk marks work the same way.
		data.CongratulateChapter(3);
		data.CongratulateChapter(2);
		Assert.True(data.HasChapterCongratulated(1));
		Assert.True(data.HasChapterCongratulated(3));
		Assert.False(data.HasChapterCongratulated(4));

		Assert.False(data.HasLevelWalkAnimationPlayed(0));
		data.LevelWalkAnimationPlayed(5);
		data.LevelWalkAnimationPlayed(2);
		Assert.True(data.HasLevelWalkAnimationPlayed(5));
		Assert.False(data.HasLevelWalkAnimationPlayed(6));
	}

	[Fact]
	public void StoriesPlayBeforeEachChapterAndAfterTheLastLevelUntilSeen()
	{
		PlayerData data = Game(Levels(2, 2, 2, 2, 2)).playerData;
		// Five chapters of two levels give indices 0 to 9; a story comes before the first level of
		// chapters 1 to 4, while mid-chapter levels and chapter 5 get 0.
		Assert.Equal(new[] { 1, 0, 2, 3, 4, 0 },
			new[] { data.MovieIdBeforeGame(0), data.MovieIdBeforeGame(1), data.MovieIdBeforeGame(2), data.MovieIdBeforeGame(4), data.MovieIdBeforeGame(6), data.MovieIdBeforeGame(8) });
		Assert.Equal(0, data.MovieIdBeforeGame(-1));
		Assert.Equal(0, data.MovieIdAfterGame(8));
		Assert.Equal(Const.MovieIdAfterChapter4, data.MovieIdAfterGame(9));

		// A story marked played is no longer offered, whatever order the marks come in.
		data.MoviePlayEnd(2);
		data.MoviePlayEnd(1);
		Assert.True(data.IsMoviePlayedBefore(2));
		Assert.Equal(0, data.MovieIdBeforeGame(0));
		Assert.Equal(0, data.MovieIdBeforeGame(2));
		Assert.Equal(3, data.MovieIdBeforeGame(4));
		data.MoviePlayEnd(Const.MovieIdAfterChapter4);
		Assert.Equal(0, data.MovieIdAfterGame(9));
	}
}

// LevelData: what a run starts with, lives, score, checkpoints and the recorded paths.
using DorviNex;
using UnityEngine;
using Xunit;

/// <summary>
/// Builds LevelData straight from a hand-made LevelConfig and a GameManager's PlayerData, then
/// drives its methods without playing a scene. Config gives 3 lives, a 60-second star time and one
/// advised pickup. Fresh wraps LV_1_1 at index 0 in a chapter of two levels. The tests cover how
/// Create reads config, progress and coats, how lives, score and checkpoints change, and how the
/// living and dead paths are recorded and trimmed.
/// </summary>
public class LevelDataTests : TestBase
{
	static LevelConfig Config(bool popRate = false)
	{
		LevelConfig config = new GameObject("Level").AddComponent<LevelConfig>();
		config.life = 3;
		config.starTime = 60f;
		config.starCollection = 1;
		config.popRate = popRate;
		return config;
	}

	LevelData Fresh()
	{
		GameManager game = Game(Levels(2));
		return LevelData.Create("LV_1_1", 0, Config(), game.playerData);
	}

	[Fact]
	public void CreateTakesConfigCoatAndPlaceInChapter()
	{
		GameManager game = Game(Levels(2, 3), Coat(30001, 5));
		LevelConfig config = Config(true);
		config.autoRevive = true;
		config.disableUserAct = true;
		// LV_2_3 is index 4, after two chapter-1 levels and two earlier chapter-2 levels, and it
		// is the last of its chapter's three.
		LevelData data = LevelData.Create("LV_2_3", 4, config, game.playerData);
		Assert.Equal((4, 4), (data.totalLife, data.curLife));
		Assert.Equal(("LV_2_3", 2, 3), (data.name, data.chapter, data.levelInChapter));
		Assert.False(data.isFirstInChapter);
		Assert.True(data.isLastInChapter);
		Assert.False(data.hasPassedBefore);
		Assert.True(data.popRate);
		Assert.Equal((60f, 1), (data.advisedClearTime, data.advisedCollectionNum));
		Assert.True(data.autoRevive && data.disableUserAct);
		Assert.Equal(0, data.starOnStart);
		// With no stars yet, the next coat to earn is 30001, which needs 5 stars.
		Assert.Equal(5, data.nextCoatStarOnStart);
		Assert.Equal(30001, data.nextCoatData.cid);
		Assert.False(data.checkPointExist);
		Assert.Equal(0f, data.clearTime);
	}

	[Fact]
	public void CreateForAPassedLevelDropsTheRatingPrompt()
	{
		GameManager game = Game(Levels(2));
		game.playerData.LevelClear(0, 2);
		LevelData data = LevelData.Create("LV_1_1", 0, Config(true), game.playerData);
		Assert.True(data.hasPassedBefore);
		// Once the level has been passed the rating prompt is turned off, even though the config
		// asks for it.
		Assert.False(data.popRate);
		Assert.True(data.isFirstInChapter);
		Assert.False(data.isLastInChapter);
		Assert.Equal(2, data.starOnStart);
		// With no coat given to Game, 999 and a null coat mean there is no next coat.
		Assert.Equal(999, data.nextCoatStarOnStart);
		Assert.Null(data.nextCoatData);
	}

	[Fact]
	public void LivesGoDownAndRecoverToTotal()
	{
		LevelData data = Fresh();
		data.ReduceLife();
		// 4 hearts minus 1 minus 2 leaves 1, and recovery goes back to the total of 4, not to the
		// config's 3.
		data.ReduceLife(2);
		Assert.Equal(1, data.curLife);
		data.RecoverAllLife();
		Assert.Equal(4, data.curLife);
	}

	[Fact]
	public void UnlimitedLivesNeverGoDown()
	{
		GameManager game = Game(Levels(2));
		game.playerData.BuyAdsRemoveAndLiveUnlimit();
		LevelData data = LevelData.Create("LV_1_1", 0, Config(), game.playerData);
		Assert.Equal(Const.UnlimitHeart, data.totalLife);
		// With unlimited lives, losing any number of hearts leaves curLife at Const.UnlimitHeart.
		data.ReduceLife(5);
		Assert.Equal(Const.UnlimitHeart, data.curLife);
	}

	[Fact]
	public void ScoreAddsAStarForSavedPickupsAndOneForTime()
	{
		LevelData data = Fresh();
		// 61 s is over the 60 s star time and the rose is still unsaved, so only the star for
		// clearing counts.
		data.clearTime = 61f;
		data.CollectionItem("rose");
		Assert.Equal(1, (int)data.CalculateScore());
		data.SetCheckPoint("cp1");
		// The checkpoint saves the rose, which earns the pickup star.
		Assert.True(data.Condition2Success());
		Assert.Equal(2, (int)data.CalculateScore());
		// 60 s meets the star time exactly, so the limit is inclusive.
		data.clearTime = 60f;
		Assert.Equal(3, (int)data.CalculateScore());
	}

	[Fact]
	public void CheckPointSavesPickupsAndTimeAndClearingDropsUnsaved()
	{
		LevelData data = Fresh();
		data.clearTime = 12f;
		data.CollectionItem("a");
		// A repeated id counts only once.
		data.CollectionItem("a");
		data.RecordPassedPos(Vector3.zero, Quaternion.identity);
		// SetCheckPoint returns the current clearTime and empties the passed path.
		Assert.Equal(12f, data.SetCheckPoint("cp1"));
		Assert.True(data.checkPointExist);
		Assert.Equal(("cp1", 12f), (data.checkPoint, data.checkPointTime));
		Assert.Equal((1, 0), (data.collectionNum, data.unSavedCollectionNum));
		Assert.True(data.itemIds.ContainsKey("a"));
		Assert.Empty(data.passedPath);

		data.CollectionItem("b");
		data.clearTime = 20f;
		// A null checkpoint clears the checkpoint and drops the unsaved b, so the counts stay at
		// what was saved.
		Assert.Equal(20f, data.SetCheckPoint(null));
		Assert.False(data.checkPointExist);
		Assert.Equal((1, 0), (data.collectionNum, data.unSavedCollectionNum));
		Assert.False(data.itemIds.ContainsKey("b"));
	}

	[Fact]
	public void PathsKeepLivingAndDeadPointsApartAndSkipNearOnes()
	{
		LevelData data = Fresh();
		data.RecordPassedPos(new Vector3(0f, 0f, 0f), Quaternion.identity);
		// A point 0.4 from the last kept point is too close and is skipped. The point at 1.0 is
		// kept, flagged as a transmission by the third argument.
		data.RecordPassedPos(new Vector3(0f, 0f, 0.4f), Quaternion.identity);
		data.RecordPassedPos(new Vector3(0f, 0f, 1f), Quaternion.identity, true);
		// false as the fourth argument sends points to deadPath. There a point 0.5 from the last
		// one is skipped too, while one 2 away is kept.
		data.RecordPassedPos(new Vector3(5f, 0f, 0f), Quaternion.identity, false, false);
		data.RecordPassedPos(new Vector3(5f, 0f, 0.5f), Quaternion.identity, false, false);
		data.RecordPassedPos(new Vector3(5f, 0f, 2f), Quaternion.identity, false, false);
		Assert.Equal(2, data.passedPath.Count);
		Assert.True(data.passedPath[1].isTransmission);
		Assert.Equal(2, data.deadPath.Count);
		Assert.InRange(data.deadPath[0].time, 0.0, 1.0);
		// The first dead point has nothing before it, so its deltaTime is 0.
		Assert.Equal(0f, data.deadPath[0].deltaTime);
		Assert.False(data.deadPath[0].isAlive);

		// PopDeadPath removes the newest dead point and returns it.
		WayPointData last = data.PopDeadPath();
		Assert.Equal(new Vector3(5f, 0f, 2f), last.position);
		Assert.Single(data.deadPath);
		// Clearing empties the dead path as well as the passed one.
		data.ClearPassedPath();
		Assert.Empty(data.passedPath);
		Assert.Empty(data.deadPath);
	}
}

// GameManager's chapter and level arithmetic and its state changes, LevelLoader's load order and
// the CommonFunc rules they use.
using System.Collections.Generic;
using DorviNex;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks GameManager's level arithmetic on level-name lists, CommonFunc's name parsing and time
/// formatting, LevelLoader's frame-by-frame load, and GameManager's status changes in a played
/// scene. The arithmetic tests only build a GameManager from names. The others load a level and let
/// Frames pass before asserting, because loading, unloading and reacting to a status change finish
/// on later frames. Chapter ids and level numbers within a chapter count from 1, and global level
/// indices count from 0. Out-of-range ids give 0, -1 or null rather than throwing.
/// </summary>
public class GameRulesTests : TestBase
{
	/// <summary>
	/// Read afresh on each use, so it follows the main camera of whichever scene is current.
	/// </summary>
	static CameraController Cam
	{
		get { return Camera.main.GetComponent<CameraController>(); }
	}

	[Fact]
	public void ChapterArithmeticCountsLevelsPerChapter()
	{
		// Levels(5, 8, 6) gives chapters 1 to 3 with 5, 8 and 6 levels, so the global indices run
		// 0-4, 5-12 and 13-18, with 19 levels in all.
		GameManager game = Game(Levels(5, 8, 6));
		// Entry chapter-1 holds the stars that chapter needs: chapter 2 reads index 1 and gets 4.
		game.chapterStarList.AddRange(new[] { 0, 4, 9 });
		Assert.Equal(4, game.StarNeedByChapterId(2));
		Assert.Equal(3, game.ChapterAmount());
		Assert.Equal(19, game.AllLevelAmount());
		Assert.Equal(8, game.LevelAmountInChapter(2));
		// The chapters before 3 are 1 and 2, so 5 + 8 = 13, the same sum as up to and including
		// chapter 2.
		Assert.Equal(13, game.LevelAmountBeforeChapter(3));
		Assert.Equal(13, game.LevelAmountBeforeAndIncludeChapter(2));
		Assert.Equal(5, game.FirstLevelIndexInChapter(2));
		// The last index of chapter 2 is 5 + 8 - 1 = 12.
		Assert.Equal(12, game.LastLevelIndexInChapter(2));
		Assert.Equal("LV_2_3", game.GetLevelName(2, 3));
		Assert.True(game.IsFirstLevelInChapter(2, 5));
		Assert.False(game.IsFirstLevelInChapter(2, 6));
		Assert.True(game.IsLastLevel(18));
		Assert.False(game.IsLastLevel(12));
		// Three stars per level: 19 × 3 = 57.
		Assert.Equal(57, game.StarAmountInAll());
		int chapter, level;
		// Index 12 minus chapter 2's first index 5 leaves 7, which is level 8 counted from 1;
		// LevelIndex below turns it back into 12.
		Assert.True(game.TryChapterIdByLevelIndex(12, out chapter, out level));
		Assert.Equal((2, 8), (chapter, level));
		Assert.Equal(12, game.LevelIndex(2, 8));
		Assert.Equal("LV_2_8", game.LevelNameByLevelIndex(12));

		// Ids out of range
		Assert.Equal(0, game.StarNeedByChapterId(4));
		Assert.Equal(0, game.LevelAmountInChapter(0));
		Assert.Equal(0, game.LevelAmountBeforeChapter(4));
		// Chapter 4 has no levels, so its last index works out to -1 instead of failing.
		Assert.Equal(-1, game.LastLevelIndexInChapter(4));
		Assert.Null(game.GetLevelName(0, 1));
		Assert.Null(game.GetLevelName(2, 9));
		Assert.Equal(-1, game.LevelIndex(4, 1));
		// Chapter 1 has only 5 levels, so a level 6 has no index.
		Assert.Equal(-1, game.LevelIndex(1, 6));
		Assert.False(game.TryChapterIdByLevelIndex(-1, out chapter, out level));
		// 19 is one past the last index, 18.
		Assert.False(game.TryChapterIdByLevelIndex(19, out chapter, out level));
	}

	[Fact]
	public void LevelNamesMissingFromTheListAreNotNamed()
	{
		// LV_1_2 is missing, so chapter 1 counts 2 levels: index 1 maps to LV_1_2, not in the list.
		GameManager game = Game(new[] { "LV_1_1", "LV_1_3", "Bonus" });
		// Bonus does not have the LV_chapter_level form, so it adds no level.
		Assert.Equal(2, game.AllLevelAmount());
		Assert.Equal("LV_1_1", game.LevelNameByLevelIndex(0));
		Assert.Null(game.LevelNameByLevelIndex(1));
	}

	[Fact]
	public void ParseLvAmountCountsPerChapterAndSkipsOtherNames()
	{
		// The preset values show that the list is rebuilt; none of its five old entries survive.
		List<int> amounts = new List<int> { 9, 9, 9, 9, 9 };
		CommonFunc.ParseLvAmount(new List<string> { "LV_1_1", "LV_3_1", "LV_3_2", "LV_x_1", "LV_0_1", "LV_1", "Menu", "lv_1_2" }, amounts);
		// Only LV_1_1, LV_3_1 and LV_3_2 count. Chapter 2 has none but still gets a 0, so the list
		// runs up to chapter 3. LV_x_1 (no number), LV_0_1 (chapter 0), LV_1 (no level part), Menu
		// and the lowercase lv_1_2 are all skipped.
		Assert.Equal(new[] { 1, 0, 2 }, amounts);
	}

	[Fact]
	public void TransSecondToStringFormatsAndRounds()
	{
		Assert.Equal("00:00", CommonFunc.TransSecondToString(0));
		// By default any fraction goes up to the next whole second: 64.2 becomes 65, which is 1
		// min 5 s.
		Assert.Equal("01:05", CommonFunc.TransSecondToString(64.2));
		// With false the fraction is dropped: 64.9 becomes 64.
		Assert.Equal("01:04", CommonFunc.TransSecondToString(64.9, false));
		Assert.Equal("59:59", CommonFunc.TransSecondToString(3599));
		// From one hour on, an unpadded hour field appears while minutes and seconds stay at two
		// digits: 7384 = 2 h 3 min 4 s.
		Assert.Equal("1:00:00", CommonFunc.TransSecondToString(3600));
		Assert.Equal("2:03:04", CommonFunc.TransSecondToString(7384));
		// Negative times show as zero.
		Assert.Equal("00:00", CommonFunc.TransSecondToString(-5));
	}

	[Fact]
	public void LevelLoaderCleansUpThenPlacesTheLevelWithoutClone()
	{
		// The prefab is an object named LV_1_1 carrying a LevelConfig, registered at the same
		// resource path that Load is given.
		Resources.Register(Const.LevelPrefabPathR + "/LV_1_1", Engine.BuildPrefab(() => new GameObject("LV_1_1", typeof(LevelConfig))));
		LevelLoader loader = null;
		Engine.LoadScene(() => loader = new GameObject("Loader").AddComponent<LevelLoader>());
		List<string> order = new List<string>();
		GameObject loaded = null;
		// The cleanup callback notes how many LevelConfig objects exist when it runs. That count
		// shows whether the new level is placed before or after cleanup.
		loader.Load(Const.LevelPrefabPathR + "/LV_1_1", level =>
		{
			order.Add("complete");
			loaded = level;
		}, () => order.Add("cleanup, levels in scene: " + Object.FindObjectsOfType<LevelConfig>().Length));
		// After one frame neither callback has run and the progress is still below 1.
		Frames(1);
		Assert.Empty(order);
		Assert.InRange(loader.percent, 0f, 0.99f);
		Frames(3);
		// Cleanup ran first, with no level yet in the scene, and completion ran after it.
		Assert.Equal(new[] { "cleanup, levels in scene: 0", "complete" }, order);
		Assert.Equal(1f, loader.percent);
		// The placed instance keeps the prefab's name with no (Clone) suffix, so GameObject.Find
		// by level name finds it.
		Assert.Equal("LV_1_1", loaded.name);
		Assert.Same(loaded, GameObject.Find("LV_1_1"));
		loader.UnLoadCurrentLevel();
		Frames(1);
		// Unity's overloaded == reports a destroyed object as null, which Assert.Null on the C#
		// reference would not see.
		Assert.True(loaded == null);
	}

	[Fact]
	public void LevelLoaderReportsAMissingLevelWithoutCleanup()
	{
		LevelLoader loader = null;
		Engine.LoadScene(() => loader = new GameObject("Loader").AddComponent<LevelLoader>());
		bool cleaned = false, completed = false;
		// The marker starts out non-null, so the Null check proves that completion handed back
		// null.
		GameObject loaded = new GameObject("marker");
		// No prefab is registered for LV_9_9.
		loader.Load(Const.LevelPrefabPathR + "/LV_9_9", level => { completed = true; loaded = level; }, () => cleaned = true);
		Frames(4);
		Assert.True(completed);
		Assert.Null(loaded);
		Assert.False(cleaned);
	}

	[Fact]
	public void LoadingALevelBuildsItsStateAndWaitsForTap()
	{
		// Two chapters of two levels each; a fresh scene waits for start.
		GameManager game = PlayScene(Levels(2, 2));
		Assert.Equal(GameStatusType.WAITING_FOR_START, game.gameStatus);
		game.LoadLevel("LV_1_1", null, false);
		Frames(4);
		// Entering LV_1_2 from the map replaces the LV_1_1 loaded just before, so only one
		// LevelConfig remains.
		game.EnterLevelFromMap("LV_1_2");
		Frames(4);
		Assert.Equal(GameStatusType.TAP_FOR_START, game.gameStatus);
		// LV_1_2 is global index 1, and that index is what gets saved under curLevel.
		Assert.Equal(1, game.curLvIndex);
		Assert.Equal("LV_1_2", game.curLevel);
		Assert.Equal(1, PlayerPrefs.GetInt("curLevel", -1));
		LevelData data = game.levelData;
		Assert.Equal(("LV_1_2", 1, 2), (data.name, data.chapter, data.levelInChapter));
		Assert.Equal(4, data.totalLife);
		Assert.Single(Object.FindObjectsOfType<LevelConfig>());
		// The spawned player is the one GameManager controls, and the camera now follows it.
		GameObject player = GameObject.FindWithTag("Player");
		Assert.Same(game.curPlayerCtrl.gameObject, player);
		Assert.Equal(new Vector3(1f, 2f, 3f), player.transform.position);
		Assert.Same(player.transform, Cam.target);
		Assert.True(GameObject.Find("Clouds(Clone)").activeSelf);
		// The level_enter analytics entry carries the name of the level entered.
		Assert.Contains(Log("analytics: DC101 level/level_enter"), e => e.Contains("\"levelName\":\"LV_1_2\""));
	}

	[Fact]
	public void PauseAndResumeOnlyFromTheMatchingState()
	{
		GameManager game = PlayScene(Levels(1));
		game.LoadLevel("LV_1_1", null, false);
		Frames(4);
		// In TAP_FOR_START both pause and resume leave the status alone, and the timer has not
		// started.
		game.PauseGame();
		Assert.Equal(GameStatusType.TAP_FOR_START, game.gameStatus);
		game.ResumeGame();
		Assert.Equal(GameStatusType.TAP_FOR_START, game.gameStatus);
		Assert.Equal(0f, game.levelData.clearTime);
		// The status is set directly and the timer started by hand, which gives a running game
		// without any input.
		game.gameStatus = GameStatusType.STARTED;
		game.levelData.StartTimer();
		game.PauseGame();
		Assert.Equal(GameStatusType.PAUSE, game.gameStatus);
		float time = game.levelData.clearTime;
		// Six frames in PAUSE leave clearTime unchanged.
		Frames(6);
		Assert.Equal(time, game.levelData.clearTime);
		game.ResumeGame();
		Assert.Equal(GameStatusType.STARTED, game.gameStatus);
		// TimerUp adds the given seconds; the float comparison allows three decimal places.
		game.levelData.TimerUp(1f);
		Assert.Equal(time + 1f, game.levelData.clearTime, 3);
	}

	[Fact]
	public void GameOverStopsTheRunAndCountsTowardsTheAd()
	{
		GameManager game = PlayScene(Levels(1));
		game.LoadLevel("LV_1_1", null, false);
		Frames(4);
		game.gameStatus = GameStatusType.STARTED;
		game.levelData.StartTimer();
		// AdDeathCondition - 1 deaths leave the ad counter above zero, and the next one brings it
		// to zero.
		for (int i = 0; i < Const.AdDeathCondition - 1; i++) game.GameOver();
		Assert.False(game.playerData.IsDeathBeforeAdZero());
		game.GameOver();
		Assert.True(game.playerData.IsDeathBeforeAdZero());
		Assert.Equal(GameStatusType.GAME_OVER, game.gameStatus);
		Assert.True(Cam.isBlur);
		float time = game.levelData.clearTime;
		// The timer stays stopped after game over.
		Frames(6);
		Assert.Equal(time, game.levelData.clearTime);
	}

	[Fact]
	public void LevelClearSavesTheBestStarsAndWins()
	{
		GameManager game = PlayScene(Levels(2));
		// With two levels in chapter 1, LV_1_2 is index 1.
		game.LoadLevel("LV_1_2", null, false);
		Frames(4);
		game.gameStatus = GameStatusType.STARTED;
		// One rose picked up and a timer that never started (clearTime 0) make this clear worth
		// three stars.
		game.CollectionItem("rose");
		game.LevelClear();
		Assert.Equal(GameStatusType.GAME_WIN, game.gameStatus);
		Assert.True(Cam.isBlur);
		Assert.Equal(CheckPoint.LEVEL_END, game.levelData.checkPoint);
		// Stars are read by global index, and an index never cleared, including -1, reads 0.
		Assert.Equal(3, game.playerData.StarByLevel(1));
		Assert.Equal(0, game.playerData.StarByLevel(0));
		Assert.Equal(0, game.playerData.StarByLevel(-1));
		Assert.False(game.playerData.HasLevelPassed(0));
		Assert.Equal(1, game.playerData.PassedLevelQty());
		// A later, lower clear leaves the best result of 3 stars in place.
		game.playerData.LevelClear(1, 1);
		Assert.Equal(3, game.playerData.StarByLevel(1));
	}

	[Fact]
	public void BackToWaitingUnloadsTheLevelAndThePlayer()
	{
		GameManager game = PlayScene(Levels(1));
		game.LoadLevel("LV_1_1", null, false);
		Frames(4);
		GameObject clouds = GameObject.Find("Clouds(Clone)");
		// Setting gameStatus alone triggers the teardown, which shows one frame later.
		game.gameStatus = GameStatusType.WAITING_FOR_START;
		Frames(1);
		Assert.Empty(Object.FindObjectsOfType<LevelConfig>());
		Assert.Null(GameObject.FindWithTag("Player"));
		Assert.False(clouds.activeSelf);
		Assert.False(Cam.isBlur);
	}
}

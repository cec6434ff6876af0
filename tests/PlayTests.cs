// What a player does, one short test each, through the start as a player drives it: the start's
// scene (SceneBuilder.Build), the start's typed commands (Commands.Run) and what `show`, the saved
// profile or the stand-ins' record say afterwards.
using System.IO;
using System.Linq;
using DorviNex;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays the game end to end through typed commands. Each test seeds saved progress in PlayerPrefs,
/// builds the scene and walks the screens with click, tap, back, focus and wait lines. It then
/// reads the printed show text, PlayerData through the live GameManager, or ServiceLog.Entries.
/// Waits advance the game's clock rather than real time and are tuned to level timing, so changing
/// a layout or a transition can change where a later line lands. Level resets and seeds every
/// chapter open, Start builds the scene and waits for home, and Enter walks to a level's tap panel.
/// </summary>
public class PlayTests : TestBase
{
	// Runs typed lines one after another and hands back all they printed.
	static string Do(params string[] lines)
	{
		// Each line goes through Commands.Run in order, and the outputs are joined with nothing
		// between them, so callers search one combined text.
		return string.Concat(lines.Select(Commands.Run));
	}

	// Lets time pass a quarter second at a time until `show` prints the text (and, if asked, touch
	// is no longer blocked), at most 8 s, and hands back that last `show`. `show` prints each log
	// line once only, so tests read the log from ServiceLog.Entries.
	static string Until(string text, bool touchable = false)
	{
		string show = Do("show");
		// Stops once the text shows and, when touchable is asked, the output no longer reports
		// touch as blocked; 32 rounds of 0.25 s cap the wait at 8 s.
		for (int i = 0; i < 32 && !(show.Contains(text) && !(touchable && show.Contains("touch: blocked"))); i++)
			show = Do("wait 0.25", "show");
		// The last show comes back whether or not the text appeared, so callers assert on it
		// themselves.
		return show;
	}

	static GameManager Gm
	{
		// Looked up on each use, so it follows the GameManager of the scene built most recently.
		get { return Object.FindObjectOfType<GameManager>(); }
	}

	static PlayerData Player
	{
		get { return Gm.playerData; }
	}

	// Saved progress from earlier runs (stars per level as "3,2", stories seen up to an id), then
	// the start's scene and its home screen.
	static void Start(string stars = null, int storiesSeen = 5)
	{
		// Stars are saved as one comma-separated count per global level index, so "3,2" gives
		// LV_1_1 three stars and LV_1_2 two.
		if (stars != null) PlayerPrefs.SetString(Const.PrefsKey_LevelStarData, stars);
		// A throwaway PlayerData writes the seen-story mark into saved progress before the scene
		// reads it. With the default 5, no story interrupts entering a level, while 0 brings up
		// the first one.
		new PlayerData().MoviePlayEnd(storiesSeen);
		SceneBuilder.Build();
		// Three seconds let the home screen finish opening.
		Do("wait 3");
	}

	// A new run of the start on progress that opens every chapter (one star in each level before
	// the last, every coat had), wearing the coat, up to the level's tap-to-start panel.
	static void Level(string level, int coat = 30000)
	{
		// The reset comes first, so Level can run several times in one test; the progress below is
		// written again each time.
		Engine.Reset();
		var saved = new PlayerData();
		saved.UnlockChapter(2);
		saved.UnlockChapter(3);
		saved.UnlockChapter(4);
		saved.CongratulateChapter(3);
		saved.SnsGainAvatar(30002);
		saved.SnsGainAvatar(30003);
		// LevelObjects passes 30002 here, which gets through LV_4_1's water where the default coat
		// drowns.
		saved.characterId = coat;
		Start("1,1,1,1");
		Enter(level);
	}

	// From the home screen into a level of the map, up to its tap-to-start panel.
	static void Enter(string level)
	{
		// The waits cover the map opening and the level loading up to its tap-to-start panel.
		Do("click HomeUI/levelBtn", "wait 2", "click " + level + "/btn", "wait 3");
	}

	// The runner stands at the checkpoint it passed (within a unit).
	static void AtCheckpoint()
	{
		Vector3 at = Gm.curPlayerCtrl.transform.position, check = GameObject.Find("CheckPoint").transform.position;
		// Only x and z are compared, so a height difference between the runner and the checkpoint
		// does not count.
		Assert.InRange(new Vector2(at.x - check.x, at.z - check.z).magnitude, 0f, 1f);
	}

	// LV_1_1 from its tap-to-start panel to the end: the rose, the checkpoint, the tutorial turn.
	static void WinFirstLevel()
	{
		Do("tap waitPanel", "wait 3", "tap touchArea", "wait 1");
	}

	// LV_1_2 from its tap-to-start panel into its wall.
	static void DieInSecondLevel()
	{
		Do("tap waitPanel", "wait 4");
	}

	[Fact]
	public void StartOpensHome()
	{
		Start();
		string show = Do("show");
		Assert.Contains("[HomeUI]", show);
		Assert.DoesNotContain("touch: blocked", show);
		// The home screen plays the UI music and uses the en-US font.
		Assert.Contains("music: UI", show);
		Assert.Contains("font Font en-US", show);
		Assert.Contains("analytics: init", show);
	}

	[Fact]
	public void HomePlayOpensTheMap()
	{
		// With 2 stars saved for LV_1_1, its picture shows 2 stars and LV_1_2 is open, while
		// chapter 2 stays locked.
		Start("2");
		string show = Do("click HomeUI/levelBtn", "wait 2", "show");
		Assert.Contains("[GameMapUI]", show);
		Assert.Contains("picture LV_1_1/bgImg: open", show);
		Assert.Contains("picture LV_1_1/starImg: 2 stars", show);
		Assert.Contains("picture LV_1_2/bgImg: open", show);
		Assert.Contains("picture LV_2_1/bgImg: locked", show);
		Assert.Contains("\"7\"  (starTxt0)", show);
		Assert.Contains("[EnergyTopBarUI]", show);
		// Energy starts full at 10.
		Assert.Contains("\"10/10\"  (numText)", show);
	}

	[Fact]
	public void PickALevelSpendsEnergyAndWaitsForATap()
	{
		Start();
		Do("click HomeUI/levelBtn", "wait 2", "click LV_1_1/btn");
		// The loading screen is caught while it shows, and 2.5 more seconds reach the tap panel.
		Assert.Contains("[Loading]", Until("[Loading]"));
		string show = Do("wait 2.5", "show");
		Assert.Contains("tap waitPanel", show);
		Assert.Contains("game: TAP_FOR_START  level LV_1_1", show);
		// Entering a level spends one energy, so 10 becomes 9.
		Assert.Equal(9, Player.intEnergy);
	}

	[Fact]
	public void StoryTypesAdvancesSkipsAndIsSeen()
	{
		// No stories have been seen, so entering LV_1_1 opens the first story.
		Start(storiesSeen: 0);
		string story = Do("click HomeUI/levelBtn", "wait 2", "click LV_1_1/btn", "wait 3", "show");
		Assert.Contains("[StoryUI]", story);
		// A tap types out the text, but typing alone does not mark the story seen.
		string typed = Do("tap StoryUI", "show");
		Assert.Contains("\"A quiet morning in the city.\"", typed);
		Assert.False(Player.IsMoviePlayedBefore(1));
		// Back skips the rest of the story, marks story 1 seen and goes on to the level.
		string skipped = Do("back", "wait 2", "show");
		Assert.DoesNotContain("[StoryUI]", skipped);
		Assert.Contains("tap waitPanel", skipped);
		Assert.True(Player.IsMoviePlayedBefore(1));
	}

	[Fact]
	public void PlayRunsPicksARoseAndPassesACheckpoint()
	{
		Start();
		Enter("LV_1_1");
		// 1.2 s of running reach both the rose and the checkpoint.
		string show = Do("tap waitPanel", "wait 1.2", "show");
		Assert.Contains("game: STARTED", show);
		Assert.Contains("\"1/1\"  (collectionTxt)", show);
		Assert.Contains("checkpoint LV_1_1-checkpoint", show);
		Assert.Contains("sound: PickUpRose", show);
		Assert.True(GameObject.Find("Barrier").activeInHierarchy);
		// A tap on the touch receiver makes the runner turn around.
		string turned = Do("tap touchReceiver", "wait 0.5", "show");
		Assert.Contains("sound: TrunAround", turned);
	}

	[Fact]
	public void WinSavesStarsGivesEnergyAndOpensTheNextLevel()
	{
		Start();
		Enter("LV_1_1");
		WinFirstLevel();
		// The clear time at the win is compared later to show that the timer stays stopped while
		// the windows open.
		float cleared = Gm.levelData.clearTime;
		string win = Until("[Gift]");
		Assert.Contains("[GameWinUI]", win);
		Assert.Contains("[Gift]", win);
		Assert.Equal(3, Player.StarByLevel(0));
		// The win gives back the energy spent on entry, so 9 becomes 10.
		Assert.Equal(10, Player.intEnergy);
		string coat = Until("[NewCloth]");
		// All three stars earn the next coat, which the NewCloth window offers.
		Assert.Contains("\"3/3\"  (StarNumText)", coat);
		Assert.Contains("[NewCloth]", coat);
		Assert.Equal(cleared, Gm.levelData.clearTime);
		// okBtn puts on the offered coat 30001, and NextBtn returns to the map with LV_1_2 open.
		string map = Do("wait 1", "click NewCloth/okBtn", "wait 1", "click NextBtn", "wait 3", "show");
		Assert.Equal(30001, Player.characterId);
		Assert.Contains("[GameMapUI]", map);
		Assert.Contains("picture LV_1_2/bgImg: open", map);
		// A first clear of LV_1_2 asks for a rating; "no problem" opens the store page and closes it.
		Do("click LV_1_2/btn", "wait 3", "tap waitPanel", "wait 1.8", "tap touchReceiver");
		// The wait lasts until the window is up and touch is free, so the click below lands.
		Assert.Contains("[Rate]", Until("[Rate]", true));
		// buttonList0 is the no-problem answer.
		string rated = Do("click Rate/buttonList0", "wait 1", "show");
		Assert.Contains("analytics: DC101 hit/hit_noproblem_rate {\"version\":\"1\"}", ServiceLog.Entries);
		Assert.Contains("url: " + ShareManager.StorePageUrl, ServiceLog.Entries);
		Assert.DoesNotContain("[Rate]", rated);
		Assert.Contains("game: WAITING_FOR_START", Do("click NextBtn", "wait 3", "show"));
	}

	[Fact]
	public void DieShowsGameOverWithHearts()
	{
		Start("1");
		// LV_1_2 is open because LV_1_1 has one star saved.
		Enter("LV_1_2");
		DieInSecondLevel();
		string show = Do("show");
		Assert.Contains("[GameOverUI]", show);
		// Dying leaves the hearts at 3 of 3; only a revive spends one.
		Assert.Contains("\"3/3\"  (heartTxt)", show);
		Assert.Contains("game: GAME_OVER", show);
	}

	[Fact]
	public void ReviveWithAHeartGoesOnFromTheCheckpoint()
	{
		Start("1");
		Enter("LV_1_2");
		DieInSecondLevel();
		string over = Do("show");
		// With hearts left, the revive button shows and the ad button does not.
		Assert.Contains("click reviveBtn", over);
		Assert.DoesNotContain("movieBtn", over);
		string show = Do("click reviveBtn", "wait 2.5", "show");
		Assert.Contains("game: TAP_FOR_START", show);
		// Reviving costs one heart and keeps the rose that was saved at the checkpoint.
		Assert.Contains("roses 1/1, hearts 2/3", show);
		AtCheckpoint();
	}

	[Fact]
	public void RestartFromGameOverSpendsEnergy()
	{
		Start("1");
		Enter("LV_1_2");
		DieInSecondLevel();
		// Restart plays the level from the beginning, so the rose and the hearts are reset.
		string show = Do("click restartBtn", "wait 3", "show");
		Assert.Contains("game: TAP_FOR_START", show);
		Assert.Contains("roses 0/1, hearts 3/3", show);
		// 10 - 1 on entry - 1 on restart = 8.
		Assert.Equal(8, Player.intEnergy);
	}

	[Fact]
	public void ReviveByWatchingAnAd()
	{
		Start("1");
		Enter("LV_1_2");
		// Three rounds of dying and reviving use all three hearts.
		for (int life = 3; life > 0; life--)
			Do("tap waitPanel", "wait 4", "click reviveBtn", "wait 2.5");
		DieInSecondLevel();
		string over = Do("show");
		Assert.Contains("\"0/3\"  (heartTxt)", over);
		Assert.Contains("movieBtn", over);
		Assert.DoesNotContain("reviveBtn", over);
		// With no hearts left, the ad revives instead, again at the checkpoint.
		string show = Do("click GameOverUI/movieBtn", "wait 2.5", "show");
		Assert.Contains("ads: show rewardedVideo", show);
		Assert.Contains("game: TAP_FOR_START", show);
		AtCheckpoint();
	}

	[Fact]
	public void PurchasesAnsweredUnpaidGrantNothing()
	{
		Start();
		// The purchase request is answered with Error, and the Payment window stays up.
		string show = Do("click HomeUI/settingBtn", "wait 2", "click removeAdsBtn", "wait 1", "click Payment/okBtn", "wait 1", "show");
		Assert.Contains("payment: request " + PurchaseHelper.RemoveAdsPurchaseKey() + " -> Error", show);
		Assert.Contains("[Payment]", show);
		// The remove-ads button is still offered afterwards.
		Assert.Contains("click removeAdsBtn\n", show);
		Assert.Contains("payment: restore -> nothing", Do("back", "wait 1", "click iapBtn", "wait 1", "show"));
		Assert.False(Player.isPurchased);
		// Both saved purchase lists stay empty.
		Assert.Equal("", PlayerPrefs.GetString(Const.PrefsKey_BoughtAvatar, "") + PlayerPrefs.GetString(Const.PrefsKey_BoughtChapter, ""));
	}

	[Fact]
	public void PauseResumeQuitToMapAndFocusLoss()
	{
		Start();
		Enter("LV_1_1");
		// The pause button is pressed 0.8 s into the run.
		Do("tap waitPanel", "wait 0.8", "click pauseBtn", "wait 1");
		string paused = Do("show");
		Assert.Contains("game: PAUSE", paused);
		Assert.Contains("click levelResume", paused);
		Vector3 at = Gm.curPlayerCtrl.transform.position;
		Do("wait 1");
		// The runner does not move during a second of pause.
		Assert.Equal(at, Gm.curPlayerCtrl.transform.position);
		// While paused, the pause button's CanvasGroup does not block raycasts, so a second click
		// on it is refused.
		Assert.Contains("pauseBtn cannot be touched now (its CanvasGroup topBar does not block raycasts)", Do("click pauseBtn"));
		Assert.Contains("game: STARTED", Do("click levelResume", "wait 1", "show"));
		// Losing and regaining focus pauses a running game.
		Assert.Contains("game: PAUSE", Do("focus off", "focus on", "wait 1", "show"));
		// Quitting from the pause panel returns to the map and puts the game back to waiting.
		string map = Do("click pausePanel/levelBtn", "wait 3", "show");
		Assert.Contains("[GameMapUI]", map);
		Assert.Contains("game: WAITING_FOR_START", map);
	}

	[Fact]
	public void BulletTimeSlowsTimeAndRestoresIt()
	{
		// Coat 30001 is saved as worn; with it, LV_1_2 starts with 4 hearts and a clock button.
		PlayerPrefs.SetInt(Const.PrefsKey_CharacterId, 30001);
		Start("3");
		Enter("LV_1_2");
		Assert.Contains("click clockBtn", Do("show"));
		string slow = Do("tap waitPanel", "wait 0.5", "click clockBtn", "wait 0.9", "show");
		// The clock slows time to a tenth.
		Assert.Contains("(time runs at 0.10)", slow);
		Assert.Contains("hearts 4/4", slow);
		Assert.Contains("game: GAME_WIN", Do("tap touchReceiver", "wait 1", "show"));
		Do("wait 1");
		// After the win the time scale is back at 1, and the exit sound is logged.
		Assert.Equal(1f, Time.timeScale);
		Assert.Contains("sound: ExitBulletTime", ServiceLog.Entries);
	}

	[Fact]
	public void EnergyChargeWindowAdAndRecovery()
	{
		Start();
		// A throwaway PlayerData sets the saved energy to 0 after the home screen is up.
		new PlayerData().energy = 0;
		string charge = Do("click HomeUI/levelBtn", "wait 2", "click LV_1_1/btn", "wait 1", "show");
		Assert.Contains("[EnergyCharge]", charge);
		Assert.Contains("\"0/10\"  (textList0)", charge);
		// buttonList1 buys energy, and the Error answer leaves it at 0.
		string bought = Do("click EnergyCharge/buttonList1", "wait 1", "show");
		Assert.Contains("payment: request " + PurchaseHelper.EnergyRecoverPurchaseKey() + " -> Error", bought);
		Assert.Equal(0, Player.intEnergy);
		// buttonList0 watches an ad for one energy.
		string watched = Do("click EnergyCharge/buttonList0", "wait 2", "show");
		Assert.Contains("ads: show rewardedVideo", watched);
		Assert.Contains("\"1/10\"  (numText)", watched);
		// Five minutes pass on the device clock.
		long saved = long.Parse(PlayerPrefs.GetString(Const.PrefsKey_EnergyModifiedTime));
		// Moving the saved modification time back 300 s brings back one more energy within 1.5 s
		// of play.
		PlayerPrefs.SetString(Const.PrefsKey_EnergyModifiedTime, (saved - 300).ToString());
		Assert.Contains("\"2/10\"  (numText)", Do("wait 1.5", "show"));
		// The bar closed by Back holds one listener when it opens again.
		string again = Do("back", "wait 2", "click HomeUI/levelBtn", "wait 2", "click TopRight/addButton", "wait 1", "show");
		Assert.DoesNotContain("error:", again);
		Assert.Contains("[EnergyCharge]", again);
	}

	[Fact]
	public void MapChaptersWindowsAndWalk()
	{
		var saved = new PlayerData();
		saved.UnlockChapter(2);
		saved.UnlockChapter(3);
		saved.CongratulateChapter(3);
		Start("1,1,1,1");
		// Chapters 2 and 3 are unlocked and four levels hold one star each, so chapter 4 shows 4
		// stars against the 10 it needs.
		string lack = Do("click HomeUI/levelBtn", "wait 3", "click chapter4/chapterTall/button", "wait 1", "show");
		Assert.Contains("[ChapterLackStar]", lack);
		Assert.Contains("\"4/10\"  (texts0)", lack);
		string key = PurchaseHelper.PurchaseKeyByChapterId(4);
		Assert.Contains("payment: request " + key + " -> Error", Do("click ChapterLackStar/okBtn", "wait 1", "show"));
		Assert.False(Player.HasChapterUnlocked(4));
		// The store answers this purchase as paid.
		HEGspKit.PaymentComplete(null, new HEGameLibEventArgs(key + ",Success"));
		string open = Do("wait 4", "show");
		Assert.True(Player.HasChapterUnlocked(4));
		Assert.Contains("picture LV_4_1/bgImg: open", open);
		Assert.True(Player.HasLevelWalkAnimationPlayed(4));
		// Winning LV_4_1 leads from NextBtn to the chapter-passed window and then to the
		// complete-game screen.
		Do("click LV_4_1/btn", "wait 3", "tap waitPanel", "wait 1.1", "tap touchReceiver", "wait 1");
		Until("[GameWinUI]", true);
		Do("click NextBtn", "wait 3");
		string passed = Until("[ChapterPassed]", true);
		Assert.Contains("\"4\"  (texts0)", passed);
		Assert.Contains("[CompleteGame]", Do("click ChapterPassed/cancelBtn", "wait 2", "show"));
	}

	[Fact]
	public void ClothesShopBuyShareFollowAndWear()
	{
		Start("1");
		// The second page of the shop is the Red Coat, 30001.
		string shop = Do("click HomeUI/levelBtn", "wait 2", "click clothBtn", "wait 2", "click pageRightBtn", "wait 1", "show");
		Assert.Contains("\"Red Coat\"  (nameTxt)", shop);
		Assert.Contains("payment: request " + PurchaseHelper.PurchaseKeyByCoatId(30001) + " -> Error", Do("click unownedBtn", "wait 1", "show"));
		Assert.False(Object.FindObjectOfType<CharacterManager>().CoatDataByCharacterId(30001).own);
		// 30002 is gained by sharing; the grant comes when focus returns (focus off, then on).
		Do("click pageRightBtn", "wait 1", "click unownedBtn", "wait 1", "focus off", "focus on", "wait 1");
		Assert.True(Player.HasAvatarSnsGained(30002));
		Assert.Contains("share: ", Do("click ClothesShopUI/shareBtn", "wait 1", "show"));
		// 30003 is gained the same way by following, after which it can be selected.
		string followed = Do("click pageRightBtn", "wait 1", "click unownedBtn", "wait 1", "focus off", "focus on", "wait 1", "show");
		Assert.True(Player.HasAvatarSnsGained(30003));
		Assert.Contains("click selectBtn", followed);
		string map = Do("click selectBtn", "wait 3", "show");
		Assert.Contains("[GameMapUI]", map);
		Assert.Contains("coat 30003", map);
		Do("click LV_1_1/btn", "wait 3");
		// Wearing 30003, LV_1_1 starts with 5 hearts.
		Assert.Contains("hearts 5/5", Do("show"));
	}

	[Fact]
	public void SettingsSoundMusicWindowsAndHome()
	{
		Start();
		Do("click HomeUI/settingBtn", "wait 2");
		// Music off silences the music and is saved; a second click brings the UI music back.
		Assert.Contains("music: none", Do("click musicBtn", "wait 0.5", "show"));
		Assert.False(Player.isMusicEnable);
		Assert.Contains("music: UI", Do("click musicBtn", "wait 0.5", "show"));
		string sound = Do("click soundBtn", "wait 0.5", "show");
		Assert.Contains("click soundBtn  [off]", sound);
		// Sound off is saved as 0 in PlayerPrefs.
		Assert.Equal(0, PlayerPrefs.GetInt(Const.PrefsKey_IsSoundEnable, 1));
		Assert.Contains("[Rate]", Do("click rateBtn", "wait 1", "show"));
		// buttonList2 closes the rating window with the not-now answer, which is logged below.
		Assert.DoesNotContain("[Rate]", Do("click Rate/buttonList2", "wait 1", "show"));
		Assert.Contains("[Staff]", Do("click staffBtn", "wait 1", "click Staff/buttonList1", "wait 1", "show"));
		Assert.Contains("analytics: DC101 hit/hit_not_now_rate {\"version\":\"1\"}", ServiceLog.Entries);
		Assert.Contains("analytics: DC101 hit/hit_facebook_staff {\"version\":\"1\"}", ServiceLog.Entries);
		Assert.Contains("url: " + ShareManager.StorePageUrl, ServiceLog.Entries);
		Assert.Contains("achievement: show", Do("back", "wait 1", "click achieveBtn", "show"));
		Assert.Contains("[MovieUI]", Do("click SettingUI/movieBtn", "wait 2", "show"));
		Assert.Contains("[HomeUI]", Do("click MovieUI/homeBtn", "wait 2", "show"));
	}

	[Fact]
	public void StoryGalleryReplaysSeenStories()
	{
		Start(storiesSeen: 0);
		Do("click HomeUI/settingBtn", "wait 2", "click SettingUI/movieBtn", "wait 2");
		// Story 1 has not been seen, so its gallery button opens nothing.
		Assert.DoesNotContain("[StoryUI]", Do("click story1/button", "wait 1", "show"));
		// The first story, seen in a level, is in colour on the next visit in the same run.
		Do("click MovieUI/homeBtn", "wait 2");
		Enter("LV_1_1");
		// Back skips the level's story, which marks it seen; the pause panel then leads to the map
		// and on to the gallery.
		Do("back", "wait 3", "click pauseBtn", "wait 1", "click pausePanel/levelBtn", "wait 3", "click GameMapUI/homeBtn", "wait 2",
			"click HomeUI/settingBtn", "wait 2", "click SettingUI/movieBtn", "wait 2");
		MovieButton[] buttons = Object.FindObjectsOfType<MovieButton>();
		// Story 1 is now unlocked with an empty star text, while story 2 stays locked.
		Assert.False(buttons.Single(b => b.movieId == 1).lockedObj.activeSelf);
		Assert.Equal("", buttons.Single(b => b.movieId == 1).starTxt.text);
		Assert.True(buttons.Single(b => b.movieId == 2).lockedObj.activeSelf);
		string story = Do("click story1/button", "wait 2", "show");
		Assert.Contains("[StoryUI]", story);
		Assert.Contains("picture picture: StoryTexture1", story);
		Assert.Contains("[MovieUI]", Do("back", "wait 2", "show"));
	}

	[Fact]
	public void ShareInChineseWritesTheScreenshotAndCompletesOnFocus()
	{
		// With Simplified Chinese as the device language, the share writes Screenshot.jpg into the
		// save folder and prints its path.
		HEPlatform.DeviceLanguage = SystemLanguage.ChineseSimplified;
		Start("1");
		Assert.Contains("[Share]", Do("click HomeUI/shareBtn", "wait 1", "show"));
		string shared = Do("click Share/okBtn", "wait 2", "show");
		string file = Path.Combine(Engine.SaveFolder, "Screenshot.jpg");
		Assert.True(File.Exists(file));
		Assert.Contains("| " + file + " |", shared);
		Do("click HomeUI/levelBtn", "wait 2", "click clothBtn", "wait 2", "click pageRightBtn", "wait 1", "click pageRightBtn", "wait 1");
		Assert.Contains("[Share]", Do("click unownedBtn", "wait 1", "show"));
		// Sharing for a coat completes only when focus comes back.
		Do("click Share/okBtn", "wait 2", "focus off", "focus on", "wait 1");
		Assert.True(Player.HasAvatarSnsGained(30002));
		Do("back", "wait 2");
		Enter("LV_1_1");
		WinFirstLevel();
		Until("[NewCloth]");
		// Sharing from the level end after turning down the new coat sends no coat picture.
		string level = Do("wait 1", "click NewCloth/cancelBtn", "wait 1", "click ShareBtn", "wait 1", "show");
		Assert.Contains("[Share]", level);
		Assert.DoesNotContain("picture coat", level);
	}

	[Fact]
	public void BackKeyOnEveryScreen()
	{
		Start("1");
		Do("click HomeUI/settingBtn", "wait 2", "click rateBtn", "wait 1");
		// Back closes the rating window, then the settings screen.
		Assert.DoesNotContain("[Rate]", Do("back", "wait 1", "show"));
		Assert.Contains("[HomeUI]", Do("back", "wait 2", "show"));
		Enter("LV_1_2");
		// Back pauses a running level, and pressing it again resumes the level.
		Assert.Contains("game: PAUSE", Do("tap waitPanel", "wait 0.8", "back", "wait 1", "show"));
		Assert.Contains("game: STARTED", Do("back", "wait 1", "show"));
		// Once resumed, the runner reaches LV_1_2's wall within 3 s.
		Assert.Contains("[GameOverUI]", Do("wait 3", "show"));
		Assert.Contains("[GameMapUI]", Do("back", "wait 2", "show"));
		// Back on the home screen asks the device for a quit dialog, and choosing its second
		// button quits.
		Assert.Contains("device dialog:", Do("click GameMapUI/homeBtn", "wait 2", "back", "show"));
		Do("dialog 2");
		Assert.True(Engine.Quit);
	}

	[Fact]
	public void AnalyticsEventsCarryTheirAttributes()
	{
		Start();
		// Share, settings and rate are touched before the level is entered, and each adds one
		// analytics event.
		Do("click HomeUI/shareBtn", "click HomeUI/settingBtn", "wait 2", "click rateBtn", "wait 1", "back", "wait 1", "click SettingUI/homeBtn", "wait 2");
		Enter("LV_1_1");
		var events = Log("analytics: DC101");
		Assert.Contains("analytics: DC101 share/hit_share_home {\"version\":\"1\"}", events);
		Assert.Contains("analytics: DC101 share/hit_share {\"version\":\"1\",\"shareType\":\"Character\"}", events);
		Assert.Contains("analytics: DC101 set/hit_set {\"version\":\"1\"}", events);
		Assert.Contains("analytics: DC101 level/level_enter {\"version\":\"1\",\"levelName\":\"LV_1_1\"}", events);
		Assert.Contains("analytics: DC101 hit/hit_rate_settingui {\"version\":\"1\"}", events);
	}

	[Fact]
	public void DeviceLanguagePicksLocaleAndFont()
	{
		HEPlatform.DeviceLanguage = SystemLanguage.ChineseSimplified;
		Start();
		Enter("LV_1_1");
		string chinese = Do("show");
		Assert.Contains("font Font zh-CN", chinese);
		// The Chinese level title replaces the English one.
		Assert.DoesNotContain("\"Level 1-1\"", chinese);
		Engine.Reset();
		// Finnish gets the en-US font and the English titles.
		HEPlatform.DeviceLanguage = SystemLanguage.Finnish;
		Start();
		Enter("LV_1_1");
		string english = Do("show");
		Assert.Contains("font Font en-US", english);
		Assert.Contains("\"Level 1-1\"  (nameTxt)", english);
	}

	[Fact]
	public void CrossPromotionFromThePromotionServer()
	{
		// Promotion requests go to a local server on a free port.
		WWW.HostMap["shpromotion.pelrarex.com"] = PromotionServer.Start();
		try
		{
			// The image's host at a closed port: the failed download shows no offer and caches nothing.
			WWW.HostMap["127.0.0.1"] = "127.0.0.1:9";
			Start();
			// The download runs in real time, so each 0.1 s of game time is paired with 50 ms of
			// real sleep.
			for (int i = 0; i < 20; i++)
			{
				Do("wait 0.1");
				System.Threading.Thread.Sleep(50);
			}
			Assert.DoesNotContain("click promotionBtn", Do("show"));
			// No PNG is written to the save folder after the failed download.
			Assert.Empty(Directory.GetFiles(Engine.SaveFolder, "*.png"));
			WWW.HostMap.Remove("127.0.0.1");
			// With the redirect gone and a new scene built, the image loads and the promotion
			// button appears.
			Engine.Reset();
			Start();
			string home = Until("click promotionBtn", true);
			Assert.Contains("click promotionBtn", home);
			Assert.Contains("[Promotion]", Do("click promotionBtn", "wait 1", "show"));
			string closed = Do("click Promotion/okBtn", "wait 1", "show");
			Assert.DoesNotContain("[Promotion]", closed);
			Assert.DoesNotContain("touch: blocked", closed);
			Enter("LV_1_1");
			Do("tap waitPanel", "wait 0.8", "click pauseBtn");
			Assert.Contains("click adBtn", Until("click adBtn", true));
			Do("click adBtn");
			// The promotion button, its window and the pause menu's ad button together log two
			// hits and open the link twice.
			Assert.Equal(2, Log("analytics: DC101 ads/hit_promotion_ads").Count);
			Assert.Equal(2, Log("url: https://store.example.com/apps/sample-runner").Count);
		}
		finally
		{
			// The server is stopped and the redirect dropped even when an assert fails, so later
			// tests meet no leftover host.
			PromotionServer.Stop();
			WWW.HostMap.Remove("127.0.0.1");
		}
	}

	[Fact]
	public void VideoRecordingOfALevel()
	{
		Start();
		Assert.Contains("click recStartBtn", Until("click recStartBtn", true));
		// With recording switched on at home, entering a level starts recording.
		Do("click recStartBtn");
		Enter("LV_1_1");
		Assert.Contains("recording: start", Log("recording").LastOrDefault());
		WinFirstLevel();
		Assert.Contains("click PlayBackBtn", Until("click PlayBackBtn", true));
		Until("[NewCloth]");
		Do("wait 1", "click NewCloth/cancelBtn", "wait 1", "click PlayBackBtn");
		// The last three recording entries are start on entry, stop at the win and replay from the
		// button.
		Assert.Equal(new[] { "recording: start", "recording: stop", "recording: replay" }, Log("recording").Skip(Log("recording").Count - 3));
		// recStopBtn switches recording off, so the next win offers no playback.
		Do("click NextBtn", "wait 3", "click GameMapUI/homeBtn", "wait 3", "click recStopBtn");
		Enter("LV_1_1");
		WinFirstLevel();
		Assert.DoesNotContain("PlayBackBtn", Until("click NextBtn", true));
	}

	[Fact]
	public void LevelObjects()
	{
		Start();
		Enter("LV_1_1");
		Do("tap waitPanel");
		// The tutorial pauses the run until the touch area is tapped.
		Assert.Contains("[Tutorial]", Until("[Tutorial]", true));
		Assert.Contains("game: PAUSE", Do("show"));
		Assert.Contains("game: STARTED", Do("tap touchArea", "wait 0.2", "show"));

		// After one tap, LV_2_1 runs to a win on its own, and the logged sounds show portals,
		// ladders, beer and a bounce along the way.
		Level("LV_2_1");
		Do("tap waitPanel");
		Assert.Contains("game: GAME_WIN", Until("game: GAME_WIN"));
		foreach (string sound in new[] { "ProtalIn", "ProtalOut", "LadderIn", "LadderOut", "DrinkBeer", "Bounce" })
			Assert.Contains("sound: " + sound, ServiceLog.Entries);

		Level("LV_3_1");
		Vector3 mover = GameObject.Find("Mover").transform.position;
		// The taps are timed to the level's layout. Afterwards the switch sound is logged, Mover
		// has moved, a car exists, the gate's open flag is set and Zombie is gone.
		Do("tap waitPanel", "wait 2.32", "tap touchReceiver", "wait 0.52", "tap touchReceiver", "wait 0.55", "tap touchReceiver", "wait 1");
		Assert.Contains("sound: SwitchOpen", ServiceLog.Entries);
		Assert.NotEqual(mover, GameObject.Find("Mover").transform.position);
		Assert.NotNull(GameObject.Find("Car(Clone)"));
		Assert.True(GameObject.Find("Gate").GetComponent<Animator>().GetBool("open"));
		Assert.Null(GameObject.Find("Zombie"));

		Level("LV_4_1");
		// In the default coat, this turn leads to drowning and game over.
		string drowned = Do("tap waitPanel", "wait 0.6", "tap touchReceiver", "wait 1.5", "show");
		Assert.Contains("sound: DrowningDeath", drowned);
		Assert.Contains("game: GAME_OVER", Until("game: GAME_OVER"));

		// Coat 30002 gets through LV_4_1, and its wall is removed.
		Level("LV_4_1", 30002);
		Assert.Contains("game: GAME_WIN", Do("tap waitPanel", "wait 3.5", "show"));
		Assert.Null(GameObject.Find("Wall"));
	}

	[Fact]
	public void ProgressSurvivesRestart()
	{
		Start("3,2");
		// The run turns sound and music off, closes the chapter-passed window, gains and wears
		// coat 30003, and enters LV_2_1.
		Do("click HomeUI/settingBtn", "wait 2", "click soundBtn", "click musicBtn", "click SettingUI/homeBtn", "wait 2", "click HomeUI/levelBtn", "wait 3",
			"click ChapterPassed/cancelBtn", "wait 4", "click clothBtn", "wait 2", "click pageRightBtn", "wait 1", "click pageRightBtn", "wait 1",
			"click pageRightBtn", "wait 1", "click unownedBtn", "wait 1", "focus off", "focus on", "wait 1", "click selectBtn", "wait 3",
			"click LV_2_1/btn", "wait 3");
		// The new scene is built without Start, so only saved progress remains.
		Engine.Reset();
		SceneBuilder.Build();
		string show = Do("wait 3", "show");
		// 9 means one energy spent entering LV_2_1, and 5 stars is 3 + 2.
		Assert.Contains("energy 9/10", show);
		Assert.Contains("stars 5, levels passed 2, coat 30003", show);
		Assert.Contains("music: none, sound off, music off", show);
		Assert.True(Player.HasChapterUnlocked(2));
		Assert.True(Player.HasAvatarSnsGained(30003));
	}
}

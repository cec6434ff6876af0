// Shared set-up: a fresh engine and save folder per test, and the small scenes and prefabs the code
// under test needs, built with the engine's host API.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorviNex;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public abstract class TestBase : IDisposable
{
	readonly string saveFolder = Path.Combine(Path.GetTempPath(), "dorvinex-tests", Guid.NewGuid().ToString("N"));

	protected TestBase()
	{
		Engine.Reset();
		Engine.SaveFolder = saveFolder;
		HEPlatform.DeviceLanguage = null;
		// The home screen asks for a promotion config; a closed local port keeps it off the network.
		WWW.HostMap["shpromotion.pelrarex.com"] = "127.0.0.1:9";
	}

	public void Dispose()
	{
		Engine.Reset();
		HEPlatform.DeviceLanguage = null;
		try { Directory.Delete(saveFolder, true); } catch (IOException) { }
	}

	// A coat unlocked by stars (or money).
	protected static CoatData Coat(int cid, int star, int additionLife = 0, GameObject prefab = null)
	{
		return SceneBuilder.Set(new CoatData(), "_cid", cid, "_star", star, "_lockType", CharacterLockType.StarOrMoney,
			"_additionLife", additionLife, "_prefab", prefab);
	}

	// Level names LV_<chapter>_<level> for the given level count per chapter.
	protected static string[] Levels(params int[] counts)
	{
		return counts.SelectMany((n, c) => Enumerable.Range(1, n).Select(l => "LV_" + (c + 1) + "_" + l)).ToArray();
	}

	// GameManager (awake, not started) and CharacterManager with the default coat (one extra life,
	// a minimal player prefab) and the coats given.
	protected static GameManager Game(string[] levels, params CoatData[] coats)
	{
		GameObject player = Engine.BuildPrefab(() =>
		{
			GameObject go = new GameObject("Player");
			go.tag = "Player";
			go.AddComponent<PlayerController>();
			go.AddComponent<Animator>();
			new GameObject("display").transform.SetParent(go.transform);
			new GameObject("shadow").transform.SetParent(go.transform);
			return go;
		});
		GameManager game = null;
		Engine.LoadScene(() =>
		{
			game = new GameObject("Game").AddComponent<GameManager>();
			game.levelList.AddRange(levels);
			CharacterManager characters = new GameObject("Characters").AddComponent<CharacterManager>();
			characters.coatList.Add(Coat(Const.ItemId_Coat, 0, 1, player));
			characters.coatList.AddRange(coats);
		});
		return game;
	}

	// A UI prefab with a RectTransform, an Animator holding the named clips (if any) and T.
	protected static GameObject UIPrefab<T>(string name, Action<T> setup = null, params string[] clips) where T : Component
	{
		return Engine.BuildPrefab(() =>
		{
			GameObject go = new GameObject(name);
			go.AddComponent<RectTransform>();
			if (clips.Length > 0)
			{
				RuntimeAnimatorController controller = new RuntimeAnimatorController();
				foreach (string clip in clips) controller.AddState(new AnimationClip { name = clip, length = 0.5f });
				go.AddComponent<Animator>().runtimeAnimatorController = controller;
			}
			T component = go.AddComponent<T>();
			if (setup != null) setup(component);
			return go;
		});
	}

	protected static GameObject WindowPrefab<T>(UIWindow type, Action<T> setup = null) where T : WindowBase
	{
		return UIPrefab<T>(type.ToString(), w => { w.windowType = type; if (setup != null) setup(w); });
	}

	protected static GameObject HomePrefab()
	{
		return UIPrefab<HomeUI>("Home", null, "HomeIn", "HomeOut");
	}

	// UIManager with the given window and panel prefabs (call inside Engine.LoadScene).
	protected static UIManager BuildUI(GameObject[] windows, params GameObject[] panels)
	{
		UIManager ui = new GameObject("UI").AddComponent<UIManager>();
		ui.fonts.AddRange(new Font[UIManager.FONT_LANG_ORDERS.Count]);
		ui.windowContainer = new GameObject("Windows").AddComponent<RectTransform>();
		ui.panelContainer = new GameObject("Panels").AddComponent<RectTransform>();
		ThemeData theme = new ThemeData();
		SceneBuilder.Set(theme, "_windowPrefabs", windows, "_panelPrefabs", panels);
		SceneBuilder.Set(ui, "_themeData", new[] { theme });
		return ui;
	}

	// The game after its first frame (home screen, WAITING_FOR_START). Each level is registered at
	// Resources "Prefabs/Lv/<name>" (3 lives, 60 s, 1 pickup, StartPoint at (1, 2, 3)) and the
	// stories are seen, so a loaded level goes straight to TAP_FOR_START.
	protected static GameManager PlayScene(string[] levels)
	{
		foreach (string name in levels)
			Resources.Register(Const.LevelPrefabPathR + "/" + name, Engine.BuildPrefab(() =>
			{
				GameObject level = new GameObject(name);
				LevelConfig config = level.AddComponent<LevelConfig>();
				config.life = 3;
				config.starTime = 60f;
				config.starCollection = 1;
				GameObject start = new GameObject("Start");
				start.tag = "StartPoint";
				start.transform.SetParent(level.transform);
				start.transform.position = new Vector3(1f, 2f, 3f);
				return level;
			}));
		GameObject clouds = Engine.BuildPrefab(() => new GameObject("Clouds"));
		GameManager game = Game(levels);
		Engine.LoadScene(() =>
		{
			GameObject camera = new GameObject("Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.AddComponent<CameraController>();
			game.cloudsPrefab = clouds;
			BuildUI(new GameObject[0], HomePrefab());
		});
		game.playerData.MoviePlayEnd(Const.MovieIdAfterChapter4);
		Frames(1);
		return game;
	}

	protected static void Frames(int count)
	{
		for (int i = 0; i < count; i++) Engine.Step(1f / Commands.FramesPerSecond);
	}

	protected static List<string> Log(string prefix)
	{
		return ServiceLog.Entries.Where(e => e.StartsWith(prefix)).ToList();
	}
}

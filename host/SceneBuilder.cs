// The start: builds what Unity's main scene and Resources folder would hold. Prefabs (UI screens,
// the player of each coat, the levels and the stories) are made once, out of the scene; then the
// scene gets the camera, the managers and the canvases with every inspector field set. Art is a
// blank placeholder: each field the code reads gets a blank child or a blank asset named after it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using DorviNex;
using FensaTra;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class SceneBuilder
{
	public static readonly string[] Levels = { "LV_1_1", "LV_1_2", "LV_2_1", "LV_3_1", "LV_4_1" };
	public static readonly int[] ChapterStars = { 0, 4, 7, 10 };
	public const string StoryPath = "Prefabs/Story/Story";

	// Coats: id, lock type, stars needed, extra hearts, extra speed, breaks barriers, bullet time.
	static readonly object[][] CoatTable =
	{
		new object[] { 30000, CharacterLockType.StarOrMoney, 0, 0, 0f, false, false },
		new object[] { 30001, CharacterLockType.StarOrMoney, 3, 1, 0f, false, true },
		new object[] { 30002, CharacterLockType.Share, 0, 0, 0f, true, false },
		new object[] { 30003, CharacterLockType.Follow, 0, 2, 1f, false, false },
	};

	// Animator tables by "Type.field" or type name: states (first plays on enable; "name=length",
	// 0.5 s by default, then "+child" or "-child" for each child the state sets active or inactive
	// as it starts) | transitions "from>to" at the clip end, "from>to:param" when the bool or
	// trigger is set, ":!param" when false, ":param=n" when the int is n, a final "^" waits for the
	// clip end too; "*" is any state. A leading "@" adds an AnimatorHelper naming the states.
	static readonly Dictionary<string, string> Anims = new Dictionary<string, string>
	{
		["HomeUI"] = "HomeIn,HomeOut|*>HomeOut:NextPanel",
		["SettingUI"] = "SettingIn,SettingOut|*>SettingOut:Out",
		["ClothesShopUI"] = "ClothesShopIn,ClothesShopOut|*>ClothesShopOut:Out",
		["MovieUI"] = "MovieIn,MovieOut|*>MovieOut:Out",
		["EnergyTopBarUI"] = "EnergyBarIn,EnergyBarOut=0.3|*>EnergyBarOut:!display",
		["LoadingWindow"] = "LoadingIn,LoadingOut|*>LoadingOut:close",
		["OkWindow"] = "WindowIn,WindowOut|*>WindowOut:Out",
		["MultiBtnWindow"] = "WindowIn,WindowOut|*>WindowOut:Out",
		["AnimationWindow"] = "GiftOpen=1.5",
		["NotificationBar"] = "NotificationBarIn=1.5,NotificationBarOut|NotificationBarIn>NotificationBarOut",
		// The replay button shows only once Replay is set (recording was on).
		["GameWinUI"] = "WinIn-PlayBackBtn,WinReplay=0+PlayBackBtn,WinSmallStar1=0.3,Win1Star=0.3,WinSmallStar2=0.3,Win2Star=0.3,Win2StarDone=0,WinSmallStar3=0.3,Win3Star=0.3,WinOut"
			+ "|*>WinOut:Out;WinIn>WinReplay:Replay;WinReplay>WinSmallStar1:SmallStar1;WinIn>WinSmallStar1:SmallStar1^;WinSmallStar1>Win1Star:Star1^;Win1Star>WinSmallStar2:SmallStar2^"
			+ ";Win1Star>WinSmallStar3:SmallStar3^;WinSmallStar2>Win2Star:Star2^;Win2Star>Win2StarDone:SmallStar2^"
			+ ";Win2StarDone>WinSmallStar3:SmallStar3;WinSmallStar3>Win3Star:Star3^;WinSmallStar3>Win2Star:Star2^",
		// OverType 1: no hearts, a video ready (the video revive); 2 and 3: hearts left (the heart revive); 4: neither.
		["GameOverUI"] = "OverIdle," + string.Join(",", Enumerable.Range(1, 4).Select(n => $"Revive{n}In{(n == 1 ? '+' : '-')}movieBtn{(n == 2 || n == 3 ? '+' : '-')}reviveBtn,Revive{n}Out")) + "|"
			+ string.Join(";", Enumerable.Range(1, 4).Select(n => $"OverIdle>Revive{n}In:OverType={n};Revive{n}In>Revive{n}Out:Out;Revive{n}In>Revive{n}Out:HeartReduce")),
		["GameWinUI.giftAnimator"] = "GiftIdle",
		["MovieButton"] = "MovieButton",
		["GameMapUI.uiAnimator"] = "@BigMapIn,BigMapOut|*>BigMapOut:Out",
		["InGameUI.waitPanel"] = "@LevelStartIn,LevelStartOut|*>LevelStartOut:Out",
		["InGameUI.pausePanel"] = "@PauseIn,PauseOut|*>PauseOut:Out",
		["InGameUI.roseAdd"] = "@RoseIdle,RosePlay|*>RosePlay:play;RosePlay>RoseIdle",
		["InGameUI.leftFlag"] = "@Left_idle,Left_in,Left_out|Left_idle>Left_in:left;Left_in>Left_out:!left",
		["ChapterTall.animatorHelper"] = "@ChapterTall,MapAnimBiaogan1|*>MapAnimBiaogan1:Out",
		["ChapterShort.animatorHelper"] = "@ChapterShort,ChapterShortOut|*>ChapterShortOut:Out",
		["ChapterBoard.chapterLock"] = "@ChapterLock,ChapterLockOut|*>ChapterLockOut:Out",
		["TutorialWindow.animatorHelper"] = "@TutorialIn,TutorialIdle,TutorialOut|TutorialIn>TutorialIdle;*>TutorialOut:Click",
		["Face"] = "@FaceIdle,FaceAppear,FaceDisappear|*>FaceDisappear:Out;FaceDisappear>FaceAppear;FaceAppear>FaceIdle",
		["Story"] = "StoryPage1,StoryPage2|StoryPage1>StoryPage2:Next",
		["Player"] = "Run,Climb|Run>Climb:climb;Climb>Run:!climb",
		["Gate"] = "GateClosed,GateOpen|GateClosed>GateOpen:open;GateOpen>GateClosed:!open",
	};

	// Where Fill puts a type's blank children: "field=parent/path", "field*n" (array length),
	// "field!Type+Type" (a prefab of its own), "-field" (left to the code below).
	static readonly Dictionary<string, string> Specs = new Dictionary<string, string>
	{
		["InGameUI"] = "collectionTxt=topBar timeTxt=topBar pauseBtn=topBar unlimitHeart=topBar limitHeart=topBar heartTxt=topBar/limitHeart"
			+ " levelBtn=pausePanel levelResume=pausePanel adPanel=pausePanel adBtn=pausePanel/adPanel closeAdBtn=pausePanel/adPanel"
			+ " nameTxt=waitPanel clockBtn=clock clockBtnMask=clock/clockBtn",
		["ClothesShopUI"] = "selectBtn=ownedObj unownedBtn=unownedObj buyImage=unownedObj priceTxt=lockObj/Star heartBuffTxt=heartBuffObj",
		["GameMapUI"] = "elementContainer=backContainer decorationContainer=backContainer peopleConatiner=backContainer/elementContainer -levelButtonList",
		["StoryUI"] = "storyUITextObj!Text storyUIArrowObj!",
		["PageScroller"] = "pageNodePrefab!Toggle",
		["EnergyBarTypeData"] = "flyObjPrefab!Image",
		["OkWindow"] = "texts*4 containers*5",
		["MultiBtnWindow"] = "buttonList*3 textList*3",
		["TutorialWindow"] = "text=container",
		["Background"] = "icons*3",
		["LevelButton"] = "-bgSprite -starSprite -levelTxtColor",
	};

	// What the inspector held beyond blank children, by type.
	static readonly Dictionary<string, Action<Component>> Post = new Dictionary<string, Action<Component>>
	{
		["PageScroller"] = c => ((ScrollRect)c).content = (RectTransform)Path(c.transform, "content"),
		["InGameUI"] = c => { Path(((InGameUI)c).clockBtn.transform, "disable"); Path(((InGameUI)c).clockBtn.transform, "enable"); },
		["ClothesShopUI"] = c =>
		{
			var s = (ClothesShopUI)c;
			UI("label", s.unownedBtn.transform, typeof(Text), typeof(Outline));
			Path(s.lockObj.transform, "NoStar");
		},
		["LevelButton"] = c => Set(c, "bgSprite", Sprites("locked", "open", "perfect"), "starSprite", Sprites("1 star", "2 stars", "3 stars"),
			"levelTxtColor", new[] { Color.gray, Color.white, Color.yellow }),
		["LoadingWindow"] = c => ((LoadingWindow)c).percentImage.material = Mat("LoadingFill"),
		["SnowUI"] = c => UI("snow", c.transform, typeof(ParticleSystem)),
		["OkWindow"] = c =>
		{
			var w = Set((OkWindow)c, "animationInName", "WindowIn", "animationOutName", "WindowOut");
			w.inputs[0].placeholder = UI("placeholder", w.inputs[0].transform, typeof(Text)).GetComponent<Text>();
			if (c.name != "Share") return;
			// The coat part (containers[3]) holds the coat line and pictures.
			w.texts[2].transform.SetParent(w.containers[3].transform, false);
			w.containers[4].transform.SetParent(w.containers[3].transform, false);
			foreach (var icon in _icons) UI("coat" + icon.Key, w.containers[4].transform, typeof(Image)).GetComponent<Image>().sprite = icon.Value;
		},
		["MultiBtnWindow"] = c => Set(c, "animationInName", "WindowIn", "animationOutName", "WindowOut"),
		["AnimationWindow"] = c => Set(c, "animationName", "GiftOpen", "beforeFrame", 10),
		["StoryUI"] = c => Set(c, "sprites", Enumerable.Range(1, 5).Select(i =>
			Set(new StorySprite(), "_prefabPath", StoryPath + i, "_bindingTexture", "StoryTexture" + i, "_movieId", i))),
		["HomeUI"] = c => Part(c.transform, "videoRecorder", typeof(VideoRecorder)),
		["GameMapUI"] = c =>
		{
			var map = (GameMapUI)c;
			Size(map.backContainer.gameObject, 1080, 4000);
			map.levelButtonList = Levels.Select((name, i) =>
			{
				var button = (LevelButton)Part(map.elementContainer, name, typeof(LevelButton));
				Set(button, "_levelIndex", i).levelTxt.text = name.Substring(3).Replace('_', '-');
				((RectTransform)button.transform).anchoredPosition = new Vector2(0, 300 * i - 1800);
				return button;
			}).ToList();
			map.chapterBoardList = Enumerable.Range(1, ChapterStars.Length).Select(id =>
			{
				var board = Set(new ChapterBoard(), "_chapterId", id);
				Fill(board, Path(map.elementContainer, "chapter" + id), "");
				return board;
			}).ToList();
			Part(c.transform, "videoPlayback", typeof(VideoPlayback));
		},
		["MovieUI"] = c =>
		{
			for (int i = 1; i <= 5; i++)
				Set(Part(((MovieUI)c).pageScroll.content, "story" + i, typeof(MovieButton)), "_movieId", i, "_chapterId", i <= 4 ? i : 0);
		},
		["EnergyTopBarUI"] = c => Set(c, "typeList", Enum.GetValues(typeof(EnergyBarType)).Cast<EnergyBarType>().Select(t =>
		{
			var data = Set(new EnergyBarTypeData(), "_type", t, "container", Path(c.transform, t.ToString()).gameObject);
			Fill(data, data.container.transform, Specs["EnergyBarTypeData"]);
			return data;
		})),
	};

	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	static readonly Assembly Game = typeof(GameManager).Assembly;
	static readonly Vector3 O = Vector3.zero;
	static Dictionary<int, Sprite> _icons;
	static Dictionary<string, GameObject> _effects;

	// Builds the prefabs and loads the main scene (Awake, OnEnable; Start runs with the first frame).
	public static void Build()
	{
		_icons = CoatTable.ToDictionary(r => (int)r[0], r => Sprite("icon" + r[0]));
		_effects = new Dictionary<string, GameObject>();
		// The project's fixed timestep: one physics step a frame, so that the trail (kept in
		// FixedUpdate) marks a turn's corner before the runner moves on from it.
		Time.fixedDeltaTime = 1f / Commands.FramesPerSecond;
		foreach (string level in Levels) Resources.Register(Const.LevelPrefabPathR + "/" + level, Level(level));
		for (int i = 1; i <= 5; i++)
		{
			int n = i;
			Resources.Register(StoryPath + n, Prefab(() =>
			{
				GameObject story = UI("Story" + n, null);
				Anim(story, "Story");
				UI("picture", story.transform, typeof(Image)).GetComponent<Image>().sprite = Sprite("StoryTexture" + n);
				return story;
			}));
		}
		// Panels in the order Back looks at them (the last open one counts as on top); InGameUI comes
		// before HomeUI, whose promotion answer must be the one PromotionManager keeps.
		GameObject[] panels = new[] { typeof(SnowUI), typeof(EnergyTopBarUI), typeof(InGameUI), typeof(HomeUI), typeof(GameMapUI), typeof(ClothesShopUI),
			typeof(SettingUI), typeof(MovieUI), typeof(GameWinUI), typeof(GameOverUI), typeof(StoryUI) }.Select(t => Screen(t.Name, t)).ToArray();
		var windows = new List<GameObject> { Screen("Loading", typeof(LoadingWindow), UIWindow.Loading, false), Screen("Tutorial", typeof(TutorialWindow), UIWindow.Tutorial, false) };
		foreach (UIWindow w in new[] { UIWindow.Payment, UIWindow.NewCloth, UIWindow.Promotion, UIWindow.ChapterPassed, UIWindow.CompleteGame,
			UIWindow.ChapterLackStar, UIWindow.NewClothLackStar, UIWindow.Share, UIWindow.ComingSoon })
			windows.Add(Screen(w.ToString(), typeof(OkWindow), w));
		foreach (UIWindow w in new[] { UIWindow.Rate, UIWindow.Staff, UIWindow.EnergyCharge }) windows.Add(Screen(w.ToString(), typeof(MultiBtnWindow), w));
		windows.Add(Screen("Gift", typeof(AnimationWindow), UIWindow.Gift));
		windows.Add(Screen("NotificationBar", typeof(NotificationBar), UIWindow.NotificationBar));
		GameObject back = Screen("Background", typeof(Background));
		Engine.LoadScene(() => Scene(panels, windows.ToArray(), back));
	}

	static void Scene(GameObject[] panels, GameObject[] windows, GameObject back)
	{
		Obj("Main Camera", null, new Vector3(0, 10, -10), typeof(Camera), typeof(CameraController), typeof(AudioListener)).tag = "MainCamera";
		Obj("Directional Light", null, O, typeof(Light));
		Obj("EventSystem", null, O, typeof(EventSystem));
		Set(Obj("GameManager", null, O, typeof(GameManager)).GetComponent<GameManager>(), "levelList", Levels, "_chapterStarList", ChapterStars,
			"cloudsPrefab", Prefab(() => Obj("Clouds", null, O, typeof(MeshRenderer))));
		foreach (Type t in new[] { typeof(PaymentManager), typeof(DCManager), typeof(RecordManager), typeof(PromotionManager), typeof(LevelLoader) })
			Obj(t.Name, null, O, t);

		GameObject sound = Obj("SoundManager", null, O, typeof(SoundManager));
		Func<string, AudioSource> source = n => Set(Obj(n, sound.transform, O, typeof(AudioSource)).GetComponent<AudioSource>(), "playOnAwake", false);
		Set(sound.GetComponent<SoundManager>(), "musicAudioSource", source("Music"), "soundAudioSource", source("Sound"), "loopAudioSource", source("Loop"),
			"musicList", Enum.GetValues(typeof(MusicType)).Cast<int>().OrderBy(i => i).Select(i => Clip(Enum.GetName(typeof(MusicType), i), 0)),
			"soundList", Enumerable.Range(0, Enum.GetValues(typeof(SoundType)).Cast<int>().Where(i => i < 1000).Max() + 1)
				.Select(i => Clip(Enum.GetName(typeof(SoundType), i) ?? "Unused" + i, 0.5f)));

		GameObject stage = Obj("CharacterStage", null, new Vector3(100, 0, 0));
		Transform[] cameras = { Obj("ShopCamera", stage.transform, new Vector3(0, 1, -4), typeof(Camera)).transform, Obj("OverviewCamera", stage.transform, new Vector3(3, 2, -6), typeof(Camera)).transform };
		List<CoatData> coats = CoatTable.Select((r, i) =>
		{
			int cid = (int)r[0];
			GameObject shown = Obj("Coat" + cid, stage.transform, new Vector3(2 * i, 0, 0), typeof(SkinnedMeshRenderer));
			return Set(new CoatData(), "_cid", cid, "_nameKey", $"coat_{cid}_name", "_shareDescKey", $"coat_{cid}_share", "_priceKey", $"coat_{cid}_price",
				"_lockType", r[1], "_star", r[2], "_additionLife", r[3], "_additionSpeed", r[4], "_brokenBarrier", r[5], "_bulletTime", r[6],
				"_prefab", PlayerPrefab(cid), "_facePrefab", Face(cid), "_display", shown, "_render", shown, "_availableMaterial", Mat("Coat" + cid),
				"_unavailableMaterial", Mat("Grey"), "_icon", _icons[cid], "_shopAnimator", Ctl("Shop" + cid));
		}).ToList();
		Set(Obj("CharacterManager", null, O, typeof(CharacterManager)).GetComponent<CharacterManager>(), "coatList", coats, "stage", stage, "stageCameras", cameras);
		stage.SetActive(false);
		Set(Obj("ShareManager", null, O, typeof(ShareManager)).GetComponent<ShareManager>(), "shareTexture", new RenderTexture(1080, 1920, 24) { name = "ShareTexture" });

		Func<string, Transform> canvas = n => Size(UI(n, null, typeof(Canvas)), 1080, 1920).transform;
		Transform backCanvas = canvas("BackCanvas"), midCanvas = canvas("MidCanvas"), frontCanvas = canvas("FrontCanvas"), shareCanvas = canvas("ShareCanvas");
		Set(Obj("UIManager", null, O, typeof(UIManager)).GetComponent<UIManager>(), "shareCanvas", shareCanvas, "frontCanvas", frontCanvas,
			"midCanvas", midCanvas, "backCanvas", backCanvas, "panelContainer", Stretch(UI("Panels", midCanvas)), "windowContainer", Stretch(UI("Windows", midCanvas)),
			"frontPanelContainer", Stretch(UI("Front", frontCanvas)), "touchMask", Stretch(UI("TouchMask", frontCanvas, typeof(Image))),
			"uiCamera", Obj("UICamera", null, O, typeof(Camera)), "fonts", UIManager.FONT_LANG_ORDERS.Select(l => new Font { name = "Font " + l }),
			"_themeData", new[] { Set(new ThemeData(), "_name", Theme.Normal, "_frontPrefabs", new GameObject[0], "_windowPrefabs", windows,
				"_panelPrefabs", panels, "_backPrefab", back) });
	}

	// ---- UI ----

	static GameObject Screen(string name, Type type, UIWindow window = UIWindow.Empty, bool closeOnBack = true)
	{
		return Prefab(() =>
		{
			GameObject root = Stretch(UI(name, null));
			if (Part(root.transform, "", type) is WindowBase w) Set(w, "windowType", window, "closeWhenBackTapped", closeOnBack);
			return root;
		});
	}

	// The object at path under parent (made if missing) with the component: its animator table,
	// then a blank placeholder for each field of a game component, then what Post adds.
	static Component Part(Transform parent, string path, Type type, string key = null)
	{
		GameObject g = Path(parent, path).gameObject;
		if (key != null) Anim(g, key);
		Component c = Add(g, type == typeof(GameObject) ? typeof(Transform) : type);
		if (type.Assembly != Game) return c;
		Anim(g, type.Name);
		string spec;
		Fill(c, g.transform, Specs.TryGetValue(type.Name, out spec) ? spec : "");
		Action<Component> post;
		for (Type t = type; t.Assembly == Game; t = t.BaseType)
			if (Post.TryGetValue(t.Name, out post)) post(c);
		return c;
	}

	// Gives each empty serialized reference field of o (a component or a serializable class of the
	// game) a blank placeholder: a child under `at` named after the field (array entries name0,
	// name1, ...) with the field's component, or a blank sprite, material or font.
	static void Fill(object o, Transform at, string spec)
	{
		string[] tokens = spec.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		for (Type t = o.GetType(); t.Assembly == Game; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(Fields))
			{
				if (!Serialized(f)) continue;
				string tok = tokens.FirstOrDefault(k => k.TrimStart('-').Split('=', '*', '!')[0] == f.Name) ?? "";
				if (tok.StartsWith("-")) continue;
				string path = tok.Contains('=') ? tok.Split('=')[1] + "/" : "";
				int count = tok.Contains('*') ? int.Parse(tok.Split('*')[1]) : 1;
				string[] own = tok.Contains('!') ? tok.Split('!')[1].Split('+', StringSplitOptions.RemoveEmptyEntries) : f.Name.EndsWith("Prefab") ? new string[0] : null;
				Type ft = f.FieldType, el = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
				object v = f.GetValue(o);
				string key = t.Name + "." + f.Name;
				if (el == null && (v == null || v is Object u && !u))
					f.SetValue(o, Blank(ft, f.Name, at, path, key, own) ?? v);
				else if (el != null && v is ICollection list && list.Count == 0 && typeof(Object).IsAssignableFrom(el))
				{
					object[] items = Enumerable.Range(0, count).Select(i => Blank(el, f.Name + i, at, path, key, own)).ToArray();
					if (items.All(x => x != null)) f.SetValue(o, Conv(items, ft));
				}
			}
	}

	static object Blank(Type type, string name, Transform at, string path, string key, string[] own)
	{
		if (type == typeof(Sprite)) return Sprite(name);
		if (type == typeof(Material)) return Mat(name);
		if (type == typeof(Font)) return new Font { name = name };
		if (type != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)) return null;
		if (own != null)
		{
			Type[] types = own.Select(n => typeof(Image).Assembly.GetTypes().First(x => x.Name == n && typeof(Component).IsAssignableFrom(x))).ToArray();
			GameObject p = Prefab(() => UI(name, null, type == typeof(GameObject) ? types : types.Concat(new[] { type }).ToArray()));
			return type == typeof(GameObject) ? (object)p : p.GetComponent(type);
		}
		Component c = Part(at, path + name, type, key);
		return type == typeof(GameObject) ? (object)c.gameObject : c;
	}

	static void Anim(GameObject g, string key)
	{
		string spec;
		if (!Anims.TryGetValue(key, out spec)) return;
		Set(Add(g, typeof(Animator)), "runtimeAnimatorController", Ctl(spec));
		if (spec[0] == '@') Set(Add(g, typeof(AnimatorHelper)), "animationNames", spec.Substring(1).Split('|')[0].Split(',').Select(s => s.Split('=')[0]).ToArray());
	}

	static RuntimeAnimatorController Ctl(string spec)
	{
		string[] parts = spec.TrimStart('@').Split('|');
		var c = new RuntimeAnimatorController { name = parts[0].Split(',', '=', '+', '-')[0] };
		foreach (string s in parts[0].Split(','))
		{
			string[] a = s.Split('+', '-')[0].Split('=');
			var clip = new AnimationClip { name = a[0], length = a.Length > 1 ? float.Parse(a[1], CultureInfo.InvariantCulture) : 0.5f };
			foreach (Match m in Regex.Matches(s, "[+-][^+-]+")) clip.SetActive(m.Value.Substring(1), m.Value[0] == '+');
			c.AddState(clip);
		}
		if (parts.Length > 1)
			foreach (string t in parts[1].Split(';'))
			{
				string[] a = t.TrimEnd('^').Split('>', ':');
				string param = a.Length > 2 ? a[2].TrimStart('!') : null;
				object value = a.Length < 3 ? null : a[2][0] == '!' ? false : param.Contains('=') ? (object)int.Parse(param.Split('=')[1]) : null;
				c.AddTransition(a[0], a[1], param == null ? null : param.Split('=')[0], value, t.EndsWith("^"));
			}
		return c;
	}

	// ---- the player, the coats' faces and the levels ----

	static GameObject PlayerPrefab(int cid)
	{
		return Prefab(() =>
		{
			GameObject p = Obj("Player" + cid, null, O, typeof(PlayerController), typeof(TrailController), typeof(FootPrintController));
			p.tag = "Player";
			p.transform.rotation = HalfTurn; // facing -z, the heading PlayerController starts with (Forward)
			Set(p.GetComponent<BoxCollider>(), "center", new Vector3(0, 0.5f, 0), "size", new Vector3(0.6f, 1, 0.6f));
			Anim(Obj("display", p.transform, O, typeof(SkinnedMeshRenderer)), "Player");
			GameObject shadow = Obj("shadow", p.transform, O), ground = Obj("groundcheck", p.transform, O), shade = Obj("shadowcheck", p.transform, O);
			Obj("front", ground.transform, new Vector3(0, 0.1f, 0.25f));
			Obj("back", ground.transform, new Vector3(0, 0.1f, -0.25f));
			Obj("center", shade.transform, new Vector3(0, 0.1f, 0));
			Set(p.GetComponent<PlayerController>(), "moveSpeed", 5f, "moveMode", PlayerMoveMode.Grid, "balloonPrefab", Effect("Balloon", typeof(BalloonController)),
				"explosionPrefab", Effect("Explosion"), "revivePrefab", Effect("ReviveEffect"), "drowningPrefab", Effect("Drowning"),
				"bulletTimePrefab", Effect("BulletTimeEffect"), "hiddenShadow", Obj("hiddenShadow", p.transform, O), "worldBasedRotateChildren", new[] { shadow });
			Set(p.GetComponent<FootPrintController>(), "footPrintPrefab", Effect("FootPrint", typeof(MeshRenderer)));
			return p;
		});
	}

	static GameObject Face(int cid)
	{
		return Prefab(() =>
		{
			GameObject face = UI("Face" + cid, null, typeof(Image));
			face.GetComponent<Image>().sprite = _icons[cid];
			Anim(face, "Face");
			Set(face.GetComponent<AnimatorHelper>(), "animationNames", new[] { "FaceAppear", "FaceDisappear" });
			return face;
		});
	}

	// The game's headings are world axes: Forward is -z, Right -x, Left +x. A level is laid out
	// along local +z from its StartPoint, a tap turning to local +x; its root is turned half round,
	// so the player runs Forward at 5 units a second and a tap turns it Right. Path offsets and
	// directions are world ones.
	static readonly Quaternion HalfTurn = new Quaternion(0, 1, 0, 0);

	static GameObject Level(string name)
	{
		return Prefab(() =>
		{
			GameObject root = Obj(name, null, O, typeof(LevelConfig));
			Transform lv = root.transform;
			lv.rotation = HalfTurn;
			Set(root.GetComponent<LevelConfig>(), "life", 3, "starTime", 10f, "starCollection", 1, "popRate", name == "LV_1_2");
			Obj("StartPoint", lv, O).tag = "StartPoint";
			Set(Thing(lv, "Rose", 0, 2.5f, 1, 1, null, typeof(PropTrigger)).GetComponent<PropTrigger>(), "uniqueId", name + "-rose", "propType", PropType.StorageAble, "itemId", Const.ItemId_Flower);
			GameObject check = Thing(lv, "CheckPoint", 0, 4, 4, 0.5f, "CheckPoint", typeof(CheckPoint));
			Set(check.GetComponent<CheckPoint>(), "uniqueId", name + "-checkpoint", "resetartPoint", Obj("RestartPoint", check.transform, O),
				"barriers", new[] { Wall(check.transform, "Barrier", 0, -2, 3) }, "timeText", Obj("TimeText", check.transform, new Vector3(0, 2, 0), typeof(TextMesh)));
			switch (name)
			{
				case "LV_1_1": // the tutorial turn at z 9 into the end area
					Set(Thing(lv, "Tutorial", 0, 9, 2, 0.5f, null, typeof(TutorialTrigger)).GetComponent<TutorialTrigger>(), "tutorialKey", "101");
					Thing(lv, "EndArea", 5, 9, 3, 4, "EndArea");
					Set(Obj("Fountain", lv, new Vector3(-3, 0, 3), typeof(SoundController)).GetComponent<SoundController>(), "sound", SoundType.Dog);
					break;
				case "LV_1_2": // a turn onto rows z 5 to 9 reaches the end area, a later one the wall at z 10
					Wall(lv, "Wall", 0, 10, 3);
					Thing(lv, "EndArea", 5, 7, 3, 4, "EndArea");
					break;
				case "LV_2_1": // portal 5 -> 9, elevator 12 -> 15, a reverse-turn drink, a joint turning Right at z 20
					Pair(lv, "Portal", TransPortType.HyperspaceJump, 5, 9);
					Pair(lv, "Elevator", TransPortType.Elevator, 12, 15);
					Set(Thing(lv, "Beer", 0, 17, 1, 1, null, typeof(PropTrigger)).GetComponent<PropTrigger>(), "uniqueId", name + "-beer", "propType", PropType.Functional,
						"functionalType", PropFuncType.ReverseRotateDir, "activeTime", 3f, "effectAttachToPlayer", Effect("BeerEffect"));
					GameObject joint = Obj("Joint", lv, new Vector3(0, 0, 20), typeof(JointController), typeof(AtomInfo));
					Set(joint.GetComponent<JointController>(), "jointDirection", DirectionType.Right);
					Set(joint.GetComponent<AtomInfo>(), "treeEnd", true);
					Transform display = Obj("display", joint.transform, O).transform;
					foreach (string n in new[] { "root", "layer1", "layer2" }) Obj(n, display, O);
					Thing(joint.transform, "Trigger", 0, 0, 2, 0.5f, null, typeof(ChangeDirectionTrigger));
					Thing(lv, "EndArea", 5, 20, 3, 3, "EndArea");
					break;
				case "LV_3_1": // a switch at z 5 starts a mover, an emitter and a gate; a zombie to catch at (2, 8)
					SwitchTrigger sw = Thing(lv, "Switch", 0, 5, 2, 0.5f, null, typeof(SwitchTrigger)).GetComponent<SwitchTrigger>();
					Set(sw, "onDisplay", Obj("On", sw.transform, O), "offDisplay", Obj("Off", sw.transform, O));
					Set(Add(Wall(lv, "Mover", 6, 6, 1), typeof(MoveWithPath)), "activeType", ActiveType.BySwitch, "switchTrigger", sw, "moveSpeed", 2f,
						"loopType", MoveWithPath.LoopType.yoyo, "path", new[] { new Vector3(-2, 0, 0), new Vector3(0, 0, -2) });
					GameObject car = Prefab(() => Wall(null, "Car", 0, 0, 1));
					Set(Add(car, typeof(MoveWithPath)), "moveSpeed", 4f, "autoDestory", true, "path", new[] { Vector3.back, Vector3.back });
					Set(Obj("Emitter", lv, new Vector3(-4, 0, 8), typeof(Emitter)).GetComponent<Emitter>(), "target", car, "count", 3, "activeType", ActiveType.BySwitch,
						"switchTrigger", sw, "overridePath", new[] { new Vector3(0, 0, -4), new Vector3(0, 0, -4) }, "overrideSpeed", 4f);
					GameObject gate = Thing(lv, "Gate", -3, 6, 1, 1, null, typeof(TriggerAnimatorCtrl));
					Anim(gate, "Gate");
					Set(gate.GetComponent<TriggerAnimatorCtrl>(), "animator", gate, "paramName", "open", "activeType", ActiveType.BySwitch, "switchTrigger", sw);
					Zombie zombie = Thing(lv, "Zombie", 2, 8, 1, 1, null, typeof(Zombie)).GetComponent<Zombie>();
					Set(Thing(lv, "Reward", 6, 12, 1, 1, null, typeof(MoveWithPath)).GetComponent<MoveWithPath>(), "activeType", ActiveType.ByZombie, "zombie", zombie,
						"moveSpeed", 1f, "path", new[] { Vector3.up, Vector3.down });
					Thing(lv, "EndArea", 0, 16, 3, 2, "EndArea");
					break;
				case "LV_4_1": // a turn onto rows z 1 to 3 drops into the gap and the water, onto rows 4 to 7 reaches the end; the wall at z 8 breaks for the coat that breaks barriers
					Box(Thing(lv, "Gap", 4, 1.5f, 4, 3, "DeadArea"), -0.5f, 1);
					Box(Thing(lv, "Water", 4, 1.5f, 6, 5, "Water"), -3.5f, 1);
					Thing(lv, "EndArea", 4.5f, 5.5f, 3, 3, "EndArea");
					Wall(lv, "Wall", 0, 8, 3);
					Thing(lv, "EndArea2", 0, 11, 3, 2, "EndArea");
					GameObject shine = Obj("Shine", lv, new Vector3(-3, 0, 5), typeof(MeshRenderer), typeof(TweenFade));
					shine.GetComponent<MeshRenderer>().sharedMaterial = Mat("Glow");
					Set(shine.GetComponent<TweenFade>(), "fadeMode", TweenFade.FadeMode.InOutLoop);
					Set(Obj("Siren", lv, new Vector3(-3, 0, 9), typeof(SoundController)).GetComponent<SoundController>(), "sound", SoundType.Siren, "loop", true);
					break;
			}
			return root;
		});
	}

	// A level object standing at (x, 0, z) under parent: a trigger box w wide and d deep, kept as
	// one piece by AtomHelper.
	static GameObject Thing(Transform parent, string name, float x, float z, float w, float d, string tag, params Type[] types)
	{
		GameObject g = Obj(name, parent, new Vector3(x, 0, z), types.Concat(new[] { typeof(BoxCollider), typeof(AtomInfo) }).ToArray());
		Set(g.GetComponent<BoxCollider>(), "size", new Vector3(w, 2, d), "isTrigger", true);
		Box(g, 0.5f, 2);
		Set(g.GetComponent<AtomInfo>(), "treeEnd", true);
		if (tag != null) g.tag = tag;
		return g;
	}

	static GameObject Box(GameObject g, float centerY, float height)
	{
		BoxCollider box = g.GetComponent<BoxCollider>();
		box.center = new Vector3(0, centerY, 0);
		box.size = new Vector3(box.size.x, height, box.size.z);
		return g;
	}

	static GameObject Wall(Transform parent, string name, float x, float z, float w)
	{
		GameObject g = Thing(parent, name, x, z, w, 0.5f, null, typeof(Barrier));
		Set(g.GetComponent<Barrier>(), "brokenEffectPrefab", Effect("BarrierBreak"));
		return g;
	}

	static void Pair(Transform lv, string name, TransPortType type, float za, float zb)
	{
		GameObject pair = Obj(name, lv, O, typeof(AtomInfo));
		Set(pair.GetComponent<AtomInfo>(), "treeEnd", true);
		foreach (var (end, z) in new[] { ("A", za), ("B", zb) })
		{
			GameObject g = Thing(pair.transform, end, 0, z, 2, 0.5f, null, typeof(TransportProtalTrigger));
			Func<string, ParticleSystem> fx = n => Obj(n, g.transform, O, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			Set(g.GetComponent<TransportProtalTrigger>(), "transPortType", type, "transPortInDelay", 0.2f, "transPortOutDelay", 0.2f,
				"normalEffect", fx("normal"), "enterEffect", fx("enter"), "exitEffect", fx("exit"), "followEffectPrefab", Effect("PortalTrail"));
		}
	}

	// A blank effect prefab (made once per build) that removes itself when its particles are done.
	static GameObject Effect(string name, params Type[] types)
	{
		GameObject fx;
		if (!_effects.TryGetValue(name, out fx))
			_effects[name] = fx = Prefab(() => Obj(name, null, O, types.Length > 0 ? types : new[] { typeof(ParticleSystem), typeof(ParticleAutoDestruction) }));
		return fx;
	}

	// ---- plain helpers ----

	static GameObject Prefab(Func<GameObject> build)
	{
		return Engine.BuildPrefab(build);
	}

	static GameObject Obj(string name, Transform parent, Vector3 position, params Type[] types)
	{
		var g = new GameObject(name);
		if (parent != null) g.transform.SetParent(parent, false);
		g.transform.localPosition = position;
		foreach (Type t in types) Add(g, t);
		return g;
	}

	static GameObject UI(string name, Transform parent, params Type[] types)
	{
		var g = new GameObject(name, typeof(RectTransform));
		if (parent != null) g.transform.SetParent(parent, false);
		foreach (Type t in types) Add(g, t);
		return g;
	}

	// Adds the component unless there (a Button or Toggle with its Image, a Text with its
	// LocalizationFont), with Unity's serialized defaults.
	static Component Add(GameObject g, Type type)
	{
		if (type == typeof(Button) || type == typeof(Toggle)) Add(g, typeof(Image));
		Component c = g.GetComponent(type) ?? g.AddComponent(type);
		if (type == typeof(Text)) Add(g, typeof(LocalizationFont));
		Defaults(c);
		return c;
	}

	// The UI child at a path of names under root, made as needed.
	static Transform Path(Transform root, string path)
	{
		foreach (string n in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
			root = root.Find(n) ?? UI(n, root).transform;
		return root;
	}

	static GameObject Stretch(GameObject g)
	{
		var rt = (RectTransform)g.transform;
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.one;
		rt.sizeDelta = Vector2.zero;
		return g;
	}

	static GameObject Size(GameObject g, float w, float h)
	{
		((RectTransform)g.transform).sizeDelta = new Vector2(w, h);
		return g;
	}

	static Sprite Sprite(string name)
	{
		Sprite s = UnityEngine.Sprite.Create(new Texture2D(4, 4) { name = name }, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
		s.name = name;
		return s;
	}

	static Sprite[] Sprites(params string[] names)
	{
		return names.Select(Sprite).ToArray();
	}

	static Material Mat(string name)
	{
		return new Material(Shader.Find("Blank")) { name = name };
	}

	static AudioClip Clip(string name, float seconds)
	{
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}

	static bool Serialized(FieldInfo f)
	{
		return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly;
	}

	// Unity's serialized defaults: strings empty, arrays and lists empty, serializable classes made.
	static void Defaults(object o)
	{
		for (Type t = o.GetType(); t != null && t.Assembly == Game; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(Fields))
			{
				Type ft = f.FieldType;
				if (!Serialized(f) || f.GetValue(o) != null) continue;
				object v = ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0)
					: ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(ft)
					: ft.Assembly == Game && ft.IsClass && !ft.IsAbstract && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(ft) ? Activator.CreateInstance(ft, true) : null;
				if (v == null) continue;
				f.SetValue(o, v);
				if (ft.Assembly == Game) Defaults(v);
			}
	}

	// Sets fields by name (any access, inherited): Set(o, "field", value, ...); values are converted
	// to the field's type (a list or array from any sequence, a component from its object).
	public static T Set<T>(T o, params object[] pairs)
	{
		for (int i = 0; i < pairs.Length; i += 2)
		{
			FieldInfo f = null;
			for (Type t = o.GetType(); f == null && t != null; t = t.BaseType) f = t.GetField((string)pairs[i], Fields);
			if (f == null) throw new MissingFieldException(o.GetType().Name, (string)pairs[i]);
			f.SetValue(o, Conv(pairs[i + 1], f.FieldType));
		}
		return o;
	}

	static object Conv(object v, Type t)
	{
		if (v == null || t.IsInstanceOfType(v)) return v;
		if (v is Component c && t == typeof(GameObject)) return c.gameObject;
		if ((v is Component || v is GameObject) && typeof(Component).IsAssignableFrom(t))
			return (v as GameObject ?? ((Component)v).gameObject).GetComponent(t);
		if (v is IEnumerable e && !(v is string))
		{
			Type el = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
			object[] items = e.Cast<object>().Select(x => Conv(x, el)).ToArray();
			if (t.IsArray)
			{
				Array a = Array.CreateInstance(el, items.Length);
				for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
				return a;
			}
			var list = (IList)Activator.CreateInstance(t);
			foreach (object x in items) list.Add(x);
			return list;
		}
		return t.IsEnum ? Enum.ToObject(t, v) : Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
	}
}

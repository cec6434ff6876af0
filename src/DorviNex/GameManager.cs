/*
 * Drives one play session from the home screen to a win or a loss. LoadLevel hands a prefab path
 * to LevelLoader, OnLevelLoadComplete builds or reuses LevelData, and StartLevel spawns the player
 * at the saved checkpoint. The gameStatus setter then switches clouds, blur and music for each
 * state. _levelData, _curPlayerTransform and _cameraCtrl are shared by nearly every method, so
 * Start must set the camera and a level must be loaded before touch, bullet-time or checkpoint
 * calls run. Chapter helpers convert between a flat zero-based level index and one-based
 * chapter/level pairs, and PaymentManager hands each purchase or restore result back to its
 * caller.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

// 游戏总管理
namespace DorviNex
{
	public class GameManager: FensaTra.Singleton<GameManager>
	{
		// 玩家
		[HideInInspector]
		public PlayerController
			curPlayerCtrl;
		private Transform
			_curPlayerTransform;
		// 摄像机
		private CameraController
			_cameraCtrl;
		// 云层
		public GameObject
			cloudsPrefab;
		private GameObject
			_clouds;
		// 关卡
		[HideInInspector]
		public List<string>
			levelList = new List<string>(); // 关卡名称列表
		/// <summary>
		/// Star requirement per chapter, read by StarNeedByChapterId at chapterId - 1.
		/// </summary>
		[SerializeField]
		private List<int>
			_chapterStarList = new List<int>();
		/// <summary>
		/// Zero-based index into levelList; it is -1 when no "curLevel" pref is saved, and
		/// OnLevelLoadComplete overwrites it on every load.
		/// </summary>
		private int
			_curLvIndex; // 当前关卡索引
		private GameObject
			_curLevelInstance; // 当前关卡实例
		/// <summary>
		/// Stays null from a LoadLevel call without data until the load completes; a passed-in
		/// instance carries checkpoint, timer and item state across a reload.
		/// </summary>
		private LevelData
			_levelData; // 关卡相关数据
		[HideInInspector]
		public string curLevel => levelList[_curLvIndex];
		// 开始统计的时间
		private float
			_beginTiming;
		// 已经过去的时间，单位为秒
		public float passedSecond => _passedSecond;
		/// <summary>
		/// Copies Time.fixedTime each physics step, so it counts scaled seconds and slows during
		/// bullet time.
		/// </summary>
		private float
			_passedSecond;
		private PlayerData _playerData;
		public List<int> chapterStarList => _chapterStarList;
		public int curLvIndex => _curLvIndex;
		public LevelData levelData => _levelData;
		/// <summary>
		/// Created on first read, so callers of this property never get null.
		/// </summary>
		public PlayerData playerData
		{
			get
			{
				if (_playerData == null)
				{
					_playerData = new PlayerData();
				}
				return _playerData;
			}
		}
		// 游戏状态
		private GameStatusType _gameStatus;
		public GameStatusType gameStatus
		{
			get { return _gameStatus; }
			// Every assignment, even of the same value, clears blur and reruns that state's side
			// effects.
			set
			{
				_gameStatus = value;
				_cameraCtrl.SetBlur(false);
				switch (_gameStatus)
				{
					case GameStatusType.WAITING_FOR_START:
						HideCloud();
						LevelLoader.Instance.UnLoadCurrentLevel();
						SoundManager.Instance.StopLoopSound();
						SoundManager.Instance.PlayMusic(MusicType.UI, true);
						// Immediate is false, so level objects are destroyed with Destroy;
						// forceCleanPlayer removes the player even when the last load kept it.
						CleanUpLevel(false, true);
						break;

					case GameStatusType.TAP_FOR_START:
					case GameStatusType.STARTED:
						ShowCloud();
						SoundManager.Instance.StopLoopSound();
						// Chapters 1 and 2 share one track and every later chapter uses the other;
						// for example, chapter 3 plays Chapter3To4.
						if (_levelData.chapter <= 2)
						{
							SoundManager.Instance.PlayMusic(MusicType.Chapter1To2, true);
						}
						else
						{
							SoundManager.Instance.PlayMusic(MusicType.Chapter3To4, true);
						}
						break;
					case GameStatusType.IN_REVIVE:
						ShowCloud();
						SoundManager.Instance.StopMusic();
						SoundManager.Instance.PlayLoopSound(SoundType.OldMovie);
						break;
					// 游戏失败
					case GameStatusType.GAME_OVER:
						// Unlike GAME_WIN, a loss leaves the current music playing.
						_cameraCtrl.SetBlur(true);
						HideCloud();
						break;

					// 游戏胜利
					case GameStatusType.GAME_WIN:
						_cameraCtrl.SetBlur(true);
						HideCloud();
						SoundManager.Instance.StopMusic();
						break;

					// Only the blur reset above applies here; PauseGame stops the level timer
					// itself.
					case GameStatusType.PAUSE:
						break;
				}
			}
		}
		// 读取进度条
		private LoadingWindow _loadingWindow;
		// 是否在读取
		private bool _inLoading;
		// 载入关卡后自动重设玩家位置
		private bool
			_resetPlayerAfterLoadLevel;

		// 关卡数
		private List<int> _levelAmountInChapterList;

		private void Awake()
		{
			// Language is set before any UI opens in Start.
			HESingleton<Localizatron>.Instance.SetLanguage(Language.GetLocalizationLang());
			_passedSecond = 0;
			if (_levelAmountInChapterList == null)
			{
				_levelAmountInChapterList = new List<int>();
			}
			// The chapter helpers below read this list as the level count of each chapter, in
			// chapter order.
			CommonFunc.ParseLvAmount(levelList, _levelAmountInChapterList);
		}

		// Use this for initialization
		private void Start()
		{
			// 可调范围为 0～1000
			Application.targetFrameRate = 60;
			HEGspKit.InitGspKitModel();
			DCManager.Instance.InitDCModel();
			// 去掉游戏启动时的光源添加提示
			Light[] lightList = GameObject.FindObjectsOfType<Light>();
			foreach (Light light in lightList)
			{
				Destroy(light.gameObject);
			}
			// -1 when nothing has been saved.
			_curLvIndex = PlayerPrefs.GetInt("curLevel", -1);
			_cameraCtrl = Camera.main.GetComponent<CameraController>();
			// Must follow the camera lookup, because the setter calls _cameraCtrl.SetBlur.
			gameStatus = GameStatusType.WAITING_FOR_START;
			// 载入Home界面
			HomeUI homeUI = UIManager.Instance.FindUI<HomeUI>();
			// Assigned before Open so the callback is in place when the home UI completes.
			homeUI.inCompleteCallback = () =>
			{
				HEGameKit.InitGameKitModel(null);
			};
			homeUI.Open();
		}

		private void FixedUpdate()
		{
			_passedSecond = Time.fixedTime;
		}

		// Update is called once per frame
		private void Update()
		{
			// While loading, only the progress bar advances; the level timer and obstacle
			// visibility wait until OnLevelLoadComplete clears _inLoading.
			if (_inLoading)
			{
				if (_loadingWindow != null)
				{
					_loadingWindow.UpdatePercent(LevelLoader.Instance.percent);
				}
			}
			else
			{
				if (_levelData != null)
				{
					// Unscaled delta keeps the level timer at real speed during bullet time.
					_levelData.TimerUp(Time.unscaledDeltaTime);
				}
				UpdateBlockAreaVisible(false);
			}
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				UIManager.Instance.OnBackTap();
			}
		}
		// 更新可视区域障碍物
		private void UpdateBlockAreaVisible(bool playAnimation = true, bool enforce = false, float minZ = -20, float maxZ = 17)
		{
			// Works only while running or reviving unless enforce is set, which StartLevel uses
			// because the status is not yet STARTED.
			if (gameStatus == GameStatusType.STARTED
			    || gameStatus == GameStatusType.IN_REVIVE
			    || enforce)
			{
				Transform playerTran = _curPlayerTransform;
				Vector3 minPoint = playerTran.position + new Vector3(-99, 0, minZ);
				Vector3 maxPoint = playerTran.position + new Vector3(99, 0, maxZ);
				// The box spans x ±99 and z from 20 behind to 17 ahead of the player, ignoring y;
				// a player at z = 50 checks z 30 to 67.
				GameObject[] objectsInArea = AtomHelper.helper.CheckAreaIgnoreY(minPoint, maxPoint);
				int delayCount = 0;
				foreach (GameObject go in objectsInArea)
				{
					if (playAnimation)
					{
						Vector3 originPosition = AtomHelper.helper.GetOriginPosition(go);
						if (!go.activeSelf)
						{
							go.transform.position = originPosition;
							// Hidden objects rise into place from far below, staggered 0.1 s
							// apart, so the third revealed starts after 0.2 s; objects that are
							// already active are hidden at once.
							go.transform.DOMove(new Vector3(originPosition.x, -999f, originPosition.z), 0.6f).From(true).SetDelay(delayCount * 0.1f);
							delayCount++;
							go.SetActive(true);
						}
						else
						{
							go.SetActive(false);
						}
					}
					else
					{
						// Without animation, each returned object simply has its active state
						// flipped.
						go.SetActive(!go.activeSelf);
					}
				}
			}
		}
		// 方向键
		public void OnTouchScreen()
		{
			// Taps steer only in STARTED and when the level has not disabled input; the null check
			// covers the time before a player exists.
			if (gameStatus == GameStatusType.STARTED && curPlayerCtrl && !_levelData.disableUserAct)
			{
				curPlayerCtrl.SwitchMoveDirection(false);
			}
		}

		void OnApplicationFocus(bool focusState)
		{
			if (!focusState)
			{
				// Losing focus mid-run goes through the in-game UI's pause handler rather than
				// setting the status directly.
				if (gameStatus == GameStatusType.STARTED)
				{
					InGameUI inGameUI = UIManager.Instance.FindUI<InGameUI>();
					if (inGameUI)
					{
						inGameUI.OnPauseBtn();
					}
				}
			}
		}
		// 进入子弹时间
		public void EnterBulletTime()
		{
			if (gameStatus == GameStatusType.STARTED)
			{
				// Eases Time.timeScale linearly from its current value to 0.1 over 0.25 s; this
				// only happens during STARTED.
				DOTween.To(() => Time.timeScale, (float value) => Time.timeScale = value, 0.1f, 0.25f).SetEase(Ease.Linear).timeScale = 1;
				PlayerController playerCtrl = _curPlayerTransform.GetComponent<PlayerController>();
				playerCtrl.EnterBulletTime();
				playerCtrl.HideBalloon();
				SoundManager.Instance.PlaySound(SoundType.EnterBulletTime);
				SoundManager.Instance.PlayLoopSound(SoundType.Tick);
				SoundManager.Instance.PauseMusic();
			}
		}
		// 退出子弹时间
		public void ExitBulletTime(TweenCallback completeCallback = null)
		{
			PlayerController playerCtrl = _curPlayerTransform.GetComponent<PlayerController>();
			// Runs in any state; the balloon, tick loop, music and caller's callback are restored
			// only after time scale is back to 1. A player in transmission keeps the balloon
			// hidden.
			DOTween.To(() => Time.timeScale, (float value) => Time.timeScale = value, 1, 0.25f).SetEase(Ease.Linear).OnComplete(
				delegate ()
				{
					if (playerCtrl != null && !playerCtrl.inTransmission)
					{
						playerCtrl.ShowBalloon();
					}
					SoundManager.Instance.StopLoopSound();
					SoundManager.Instance.ResumeMusic();
					if (completeCallback != null)
					{
						completeCallback();
					}
				}
			).timeScale = 1;
			// The player is told to exit at once, while time is still ramping back up.
			playerCtrl.ExitBulletTime();
			SoundManager.Instance.PlaySound(SoundType.ExitBulletTime);
		}

		public void ReviveInLevel()
		{
			_cameraCtrl.SetOldFilm(true);
			_levelData.Revive();
			_levelData.PauseTimer();
			// 根据死亡路径重新设置玩家位置
			WayPointData wayPointData = _levelData.PopDeadPath();
			AddPlayer(wayPointData.position, wayPointData.rotation);
			gameStatus = GameStatusType.IN_REVIVE;
			// After the revive animation, the same level reloads with the current _levelData,
			// keeping progress, and with autoAddPlayer false, so neither CleanUpLevel nor
			// StartLevel replaces the revived player.
			curPlayerCtrl.Revive(new System.Action(delegate
			{
				_cameraCtrl.SetOldFilm(false);
				LoadLevel(curLevel, _levelData, false, false);
			}));
		}
		// 载入当前关卡
		public void LoadCurrentLevel()
		{
			// Passing null data makes OnLevelLoadComplete create a new LevelData, and no loading
			// window is shown.
			LoadLevel(curLevel, null, false);
		}
		// 载入下一关卡
		public void LoadNextLevel()
		{
			// Nothing happens at the last entry of levelList; a failed chapter lookup returns
			// without loading.
			if (_curLvIndex < levelList.Count - 1)
			{
				_curLvIndex += 1;
				if (!TryChapterIdByLevelIndex(_curLvIndex, out var chapterId, out var levelInChapter))
				{
					return;
				}
				LoadLevel(curLevel);
			}
		}
		// 从地图里进入关卡
		public void EnterLevelFromMap(string level)
		{
			if (RecordManager.Instance.enableRecordInLevel)
			{
				RecordManager.Instance.StartRecord();
			}
			LoadLevel(level);
		}
		// 载入关卡
		// 载入关卡后UI状态会被设置为TapForStart, 可以使用LoadLevel(xxx, xxx, xxx, false)然后GameManager.Instance.gameStatus = GameStatusType.STARTED切换到备用状态模式
		public void LoadLevel(string level, LevelData data = null, bool showLoading = true, bool autoAddPlayer = true)
		{
			_inLoading = true;
			// Decides both whether CleanUpLevel destroys the existing player and whether
			// StartLevel spawns a new one.
			_resetPlayerAfterLoadLevel = autoAddPlayer;
			if (showLoading)
			{
				_loadingWindow = UIManager.Instance.PopWindow(UIWindow.Loading) as LoadingWindow;
			}
			CheckPoint.ResetCheckPointList();
			// Replaced before loading so OnLevelLoadComplete can tell a fresh load (null) from a
			// reload that keeps state.
			_levelData = data;
			DCManager.Instance.LevelEnter(level);
			// The parameterless CleanUpLevel is passed as the loader's cleanup hook and destroys
			// old level objects immediately.
			LevelLoader.Instance.Load(Const.LevelPrefabPathR + "/" + level, OnLevelLoadComplete, CleanUpLevel);
		}
		// 载入关卡完成
		private void OnLevelLoadComplete(GameObject lvInstance)
		{
			// The loading window closes before the null check, so a failed load does not leave it
			// open.
			_inLoading = false;
			if (_loadingWindow != null)
			{
				_loadingWindow.Close();
				_loadingWindow = null;
			}
			if (lvInstance == null)
				return;
			string levelName = lvInstance.name;
			// A name missing from levelList gives IndexOf -1, which is clamped to index 0.
			int lvIndex = Mathf.Max(levelList.IndexOf(levelName), 0);
			if (_levelData == null)
			{
				_levelData = LevelData.Create(levelName, lvIndex, lvInstance.GetComponent<LevelConfig>(), playerData);
			}
			_curLvIndex = lvIndex;
			PlayerPrefs.SetInt("curLevel", _curLvIndex);
			_curLevelInstance = lvInstance;
			StartLevel(lvInstance);
		}
		// 清除关卡设置，进入下一关卡前调用
		private void CleanUpLevel()
		{
			CleanUpLevel(true);
		}
		// 清除关卡设置
		private void CleanUpLevel(bool immediate, bool forceCleanPlayer = false)
		{
			LevelConfig[] levelConfigs = GameObject.FindObjectsOfType<LevelConfig>();
			for (int i = 0; i < levelConfigs.Length; i++)
			{
				if (immediate)
				{
					// DestroyImmediate removes the old level within the same frame, so later
					// lookups no longer find it.
					DestroyImmediate(levelConfigs[i].gameObject);
				}
				else
				{
					Destroy(levelConfigs[i].gameObject);
				}
			}
			// A reload with autoAddPlayer false, such as a revive, keeps the current player.
			if (_resetPlayerAfterLoadLevel
			    || forceCleanPlayer)
			{
				GameObject playerGO = GameObject.FindWithTag("Player");
				if (playerGO)
				{
					PlayerController playerCtrl = playerGO.GetComponent<PlayerController>();
					if (playerCtrl)
					{
						playerCtrl.DestroyBalloon();
					}
					Destroy(playerGO);
				}
			}
		}

		// 游戏状态检查
		public bool IsGameStatus(GameStatusType type)
		{
			return gameStatus == type;
		}
		// 进入章节
		private void StartLevel(GameObject lvInstance)
		{
			// A positive movie id shows a story before the level; otherwise the game UI opens
			// directly.
			int movieId = _playerData.MovieIdBeforeGame(_curLvIndex);
			if (movieId > 0)
			{
				StoryUI storyUI = UIManager.Instance.FindUI<StoryUI>();
				storyUI.enterType = StoryEnterType.BeforeLevel;
				storyUI.movieId = movieId;
				UIManager.Instance.Open<StoryUI>();
			}
			else
			{
				UIManager.Instance.Open<InGameUI>();
			}
			// 设置出生点
			CheckPoint checkPoint = CheckPoint.CheckPointByName(_levelData.checkPoint);
			if (checkPoint != null)
			{
				// Barriers before the saved checkpoint appear directly, and the clear time resumes
				// from the time recorded there.
				checkPoint.BarriersAppearDirectly(CommonFunc.TransSecondToString(_levelData.checkPointTime));
				// 重新进入游戏时保留上一个关卡记录的完成时间
				_levelData.clearTime = _levelData.checkPointTime;
			}
			else
			{
				_levelData.clearTime = 0;
			}
			_levelData.ClearUnSavedItem();
			_levelData.ClearPassedPath();
			// 清理已经拾取过的道具
			IDictionary<string, bool> itemIds = _levelData.itemIds;
			// Removes props whose uniqueId was already collected in an earlier attempt, so they
			// cannot be picked up again after a reload.
			PropTrigger[] itemTriggerList = lvInstance.GetComponentsInChildren<PropTrigger>();
			foreach (PropTrigger item in itemTriggerList)
			{
				if (itemIds.ContainsKey(item.uniqueId))
				{
					Destroy(item.gameObject);
				}
			}
			if (_resetPlayerAfterLoadLevel)
			{
				// A null checkpoint makes AddPlayer use the StartPoint position.
				AddPlayer(checkPoint);
			}
			AtomHelper.helper.ResetRootGameObject(lvInstance);
			// A forced visibility pass without animation, since the status is not yet STARTED.
			UpdateBlockAreaVisible(false, true);
			// Set last, so its music choice reads the chapter from the fully prepared _levelData.
			gameStatus = GameStatusType.TAP_FOR_START;
		}
		// 进入游戏失败状态
		public void GameOver()
		{
			// When autoRevive is on, a death skips the game-over screen and revives in place.
			if (_levelData.autoRevive)
			{
				ReviveInLevel();
			}
			else
			{
				playerData.ReduceDeathBeforeAdZero();
				gameStatus = GameStatusType.GAME_OVER;
				UIManager.Instance.Close<InGameUI>();
				UIManager.Instance.Open<GameOverUI>();
				_levelData.PauseTimer();
			}
		}
		// 过关
		public void LevelClear()
		{
			// The LEVEL_END checkpoint is recorded before the score is calculated and saved.
			SetCheckPoint(CheckPoint.LEVEL_END);
			_levelData.PauseTimer();
			playerData.LevelClear(curLvIndex, levelData.CalculateScore());
			gameStatus = GameStatusType.GAME_WIN;
			UIManager.Instance.Close<InGameUI>();
			int movieId = playerData.MovieIdAfterGame(curLvIndex);
			if (movieId > 0)
			{
				StoryUI storyUI = UIManager.Instance.FindUI<StoryUI>();
				storyUI.movieId = movieId;
				storyUI.enterType = StoryEnterType.AfterLevel;
				UIManager.Instance.Open<StoryUI>();
				// The after-level story always plays the Chapter3To4 track, whatever the chapter.
				SoundManager.Instance.PlayMusic(MusicType.Chapter3To4, true);
			}
			else
			{
				UIManager.Instance.Open<GameWinUI>();
			}
		}
		// 玩家死亡
		public void PlayerDie()
		{
		}

		public Vector2 GetPlayerScreenPoint()
		{
			Camera mainCamera = _cameraCtrl.GetComponent<Camera>();
			Vector3 posInScreen = mainCamera.WorldToScreenPoint(_curPlayerTransform.position);
			// The implicit conversion to Vector2 drops the depth component.
			return posInScreen;
		}

		/// <summary>
		/// 摄像机震动
		/// </summary>
		public void ShakeCamera()
		{
			_cameraCtrl.Shake();
		}

		public float SetCheckPoint(string name)
		{
			// Null or empty names are ignored and return 0; otherwise the result comes from
			// LevelData.SetCheckPoint.
			if (!string.IsNullOrEmpty(name))
			{
				return _levelData.SetCheckPoint(name);
			}

			return 0;
		}

		public void ClearCheckPoint()
		{
			// Null clears the current checkpoint.
			_levelData.SetCheckPoint(null);
		}

		public void RecordPassedPos(Vector3 pos, Quaternion rotate, bool isTransmission = false, bool isAlive = true)
		{
			if (_levelData != null)
			{
				_levelData.RecordPassedPos(pos, rotate, isTransmission, isAlive);
			}
		}

		public void CollectionItem(string uniqueId)
		{
			// Null or empty ids are ignored.
			if (uniqueId == null || string.Empty.Equals(uniqueId))
			{
				return;
			}
			_levelData.CollectionItem(uniqueId);
		}

		public void PauseGame()
		{
			// Pausing only works from STARTED, and resuming only from PAUSE; the level timer stops
			// and starts with the state.
			if (gameStatus == GameStatusType.STARTED)
			{
				gameStatus = GameStatusType.PAUSE;
				levelData.PauseTimer();
			}
		}

		public void ResumeGame()
		{
			if (gameStatus == GameStatusType.PAUSE)
			{
				gameStatus = GameStatusType.STARTED;
				levelData.StartTimer();
			}
		}

		public int StarAmountInAll()
		{
			// Assumes every entry of levelList is worth the same number of stars.
			return Const.StarPerLevel * levelList.Count;
		}

		public int StarNeedByChapterId(int chapterId)
		{
			// chapterId is one-based; chapter 2 reads _chapterStarList[1], and out-of-range ids
			// return 0.
			if (chapterId <= 0 || chapterId > _chapterStarList.Count)
			{
				return 0;
			}
			return _chapterStarList[chapterId - 1];
		}

		private void AddPlayer(CheckPoint checkPoint)
		{
			// Requires an object tagged StartPoint. A checkpoint keeps its own x and z but uses
			// the start point's height; for example, checkpoint (12, 3, 40) with start y 1 gives
			// (12, 1, 40).
			GameObject startPoint = GameObject.FindWithTag("StartPoint");

			float height = startPoint.transform.position.y;

			if (checkPoint != null)
			{
				Vector3 targetPos = checkPoint.restartPosition;
				AddPlayer(new Vector3(targetPos.x, height, targetPos.z));
			}
			else
			{
				AddPlayer(startPoint.transform.position);
			}
		}

		private void AddPlayer(Vector3 pos)
		{
			// Keeps the prefab's own rotation.
			AddPlayer(pos, Quaternion.identity, false);
		}

		private void AddPlayer(Vector3 position, Quaternion rotation, bool overrideRotate = true)
		{
			// Any existing player is destroyed first, so only one player object exists at a time.
			GameObject playerGO = GameObject.FindWithTag("Player");
			if (playerGO)
			{
				PlayerController playerCtrl = playerGO.GetComponent<PlayerController>();

				if (playerCtrl)
				{
					playerCtrl.DestroyBalloon();
				}

				Destroy(playerGO);
			}
			CoatData coatData = CharacterManager.Instance.CoatDataByCharacterId(_playerData.characterId);
			playerGO = Instantiate(CharacterManager.Instance.PrefabByCharacterId(_playerData.characterId));
			playerGO.transform.position = position;
			if (overrideRotate)
			{
				playerGO.transform.rotation = rotation;
			}
			curPlayerCtrl = playerGO.GetComponent<PlayerController>();
			// Coat data adjusts the new player: brokenBarrier makes it unbreakable, and
			// additionSpeed adds to the prefab's base speed, so a base of 5 plus 2 gives 7.
			if (coatData.brokenBarrier)
			{
				curPlayerCtrl.hardness = BarrierHardnessType.UnBreakable;
			}
			curPlayerCtrl.bulletTime = coatData.bulletTime;
			curPlayerCtrl.moveSpeed = curPlayerCtrl.moveSpeed + coatData.additionSpeed;
			_curPlayerTransform = curPlayerCtrl.transform;
			// The camera, bullet time, visibility and screen-point code all follow this new
			// transform.
			_cameraCtrl.target = _curPlayerTransform;
		}
		// 显示云层
		private void ShowCloud()
		{
			if (_clouds == null)
			{
				// The clouds are created once and then repositioned to 6 units above the current
				// level root on every show.
				_clouds = Instantiate(cloudsPrefab);
			}
			if (_curLevelInstance != null)
			{
				_clouds.transform.position = _curLevelInstance.transform.position + new Vector3(0f, 6f, 0f);
			}
			_clouds.SetActive(true);
		}
		// hide
		private void HideCloud()
		{
			if (_clouds == null)
			{
				// Hiding also creates the clouds if needed, so the first WAITING_FOR_START
				// produces them hidden.
				_clouds = Instantiate(cloudsPrefab);
			}
			_clouds.SetActive(false);
		}

		// 多少个章节
		public int ChapterAmount()
		{
			if (_levelAmountInChapterList == null) return 0;
			
			return _levelAmountInChapterList.Count;
		}
		// 在当前章节中一共有多少个关卡
		public int LevelAmountInChapter(int chapterId)
		{
			if (_levelAmountInChapterList == null) return 0;
			// chapterId is one-based; zero, negative values or ids above the chapter count return
			// 0.
			if (_levelAmountInChapterList.Count < chapterId || chapterId <= 0) return 0;
			return _levelAmountInChapterList[chapterId - 1];
		}
		// 该章节之前共有多少个关卡
		public int LevelAmountBeforeChapter(int chapterId)
		{
			if (_levelAmountInChapterList == null) return 0;
			if (_levelAmountInChapterList.Count < chapterId || chapterId <= 0) return 0;
			int total = 0;
			// Sums only earlier chapters; with counts [5, 8, 6], chapter 3 gives 13.
			for (int i = 0; i < chapterId - 1; i++)
			{
				total += _levelAmountInChapterList[i];
			}
			return total;
		}

		// 包含章节的总关卡数
		public int LevelAmountBeforeAndIncludeChapter(int chapterId)
		{
			if (_levelAmountInChapterList == null) return 0;
			if (_levelAmountInChapterList.Count < chapterId || chapterId <= 0) return 0;
			int total = 0;
			// Includes the given chapter; with counts [5, 8, 6], chapter 2 gives 13.
			for (int i = 0; i <= chapterId - 1; i++)
			{
				total += _levelAmountInChapterList[i];
			}
			return total;
		}

		public int FirstLevelIndexInChapter(int chapterId)
		{
			return LevelAmountBeforeChapter(chapterId);
		}
		public int LastLevelIndexInChapter(int chapterId)
		{
			// With counts [5, 8, 6], the last index of chapter 2 is 12; an invalid chapter gives
			// -1.
			return LevelAmountBeforeAndIncludeChapter(chapterId) - 1;
		}

		public string GetLevelName(int chapterId, int levelInChapter)
		{
			if (_levelAmountInChapterList == null) return null;
			if (_levelAmountInChapterList.Count < chapterId || chapterId <= 0) return null;
			if (levelInChapter <= 0 || _levelAmountInChapterList[chapterId-1] < levelInChapter) return null;
			// Builds the name from the numbers without checking levelList.
			return $"LV_{chapterId}_{levelInChapter}";
		}
		
		public int LevelIndex(int chapterId, int levelInChapter)
		{
			if (_levelAmountInChapterList == null) return -1;
			if (_levelAmountInChapterList.Count < chapterId || chapterId <= 0) return -1;
			if (levelInChapter <= 0 || _levelAmountInChapterList[chapterId-1] < levelInChapter) return -1;
			// With counts [5, 8, 6], chapter 2, level 3 gives 5 + 2 = 7.
			int total = 0;
			for (int i = 0; i < chapterId - 1; i++)
			{
				total += _levelAmountInChapterList[i];
			}
			total += levelInChapter - 1;
			return total;
		}

		public bool TryChapterIdByLevelIndex(int levelIndex, out int chapterId, out int levelInChapter)
		{
			chapterId = -1;
			levelInChapter = -1;
			
			if (levelIndex < 0) return false;
			if (_levelAmountInChapterList == null) return false;
			// Switches to a one-based count, then subtracts each chapter's size until it reaches
			// zero or below. With counts [5, 8, 6], index 7 becomes 8, then 3, then -5 in chapter
			// 2, so level = -5 + 8 = 3. An index past the total returns false.
			levelIndex += 1;
			for (int i = 0; i < _levelAmountInChapterList.Count; i++)
			{
				levelIndex = levelIndex - _levelAmountInChapterList[i];
				if (levelIndex <= 0)
				{
					chapterId = i + 1;
					levelInChapter = levelIndex + _levelAmountInChapterList[i];
					return true;
				}
			}
			return false;
		}
		
		public int AllLevelAmount()
		{
			if (_levelAmountInChapterList == null) return 0;
			int total = 0;
			foreach (int amount in _levelAmountInChapterList)
			{
				total += amount;
			}
			return total;
		}
		
		public bool IsLastLevel(int levelIndex)
		{
			if (_levelAmountInChapterList == null) return false;
			// "Last" is measured against the chapter totals, not against levelList.Count.
			return levelIndex == AllLevelAmount() - 1;
		}
		
		public string LevelNameByLevelIndex(int levelIndex)
		{
			if (TryChapterIdByLevelIndex(levelIndex, out var chapterId, out var levelInChapter))
			{
				string levelName = $"LV_{chapterId}_{levelInChapter}";
				// Only returns names that actually exist in levelList.
				if (levelList.Contains(levelName))
				{
					return levelName;
				}
			}
			return null;
		}
		
		public bool IsFirstLevelInChapter(int chapterId, int levelIndex)
		{
			// An invalid chapter gives 0, so index 0 then matches.
			return levelIndex == LevelAmountBeforeChapter(chapterId);
		}
	}

	/// <summary>
	/// Start registers PaymentComplete with HEGspKit. There is only one callback slot, so a new
	/// request or restore replaces a callback still waiting for its result.
	/// </summary>
	public class PaymentManager : FensaTra.Singleton<PaymentManager>
	{
		public delegate void PaymentCompleteCallback(string identifier, string message);
		private PaymentCompleteCallback _completeCallback;
		// Use this for initialization
		void Start()
		{
			HEGspKit.PaymentComplete = PaymentComplete;
		}

		// Update is called once per frame
		void Update()
		{

		}

		public void RequestPayment(string identifier, PaymentCompleteCallback onComplete)
		{
			_completeCallback = onComplete;
			HEGspKit.RequestPayment(identifier);
			// 付费完成回调函数调用 PaymentComplete
		}

		public void RestoreIAP(PaymentCompleteCallback onComplete)
		{
			_completeCallback = onComplete;
			HEGspKit.RestoreIAP();
		}

		private void PaymentComplete(object sender, HEGameLibEventArgs e)
		{
			// The result text is split at commas: the first part is the identifier, the second is
			// the message, and any further parts are dropped.
			string[] messages = e.Message.Split(new char[] { ',' });
			string identifier = messages[0];
			string message = messages[1];
			if (_completeCallback != null)
			{
				_completeCallback(identifier, message);
			}
		}
	}
}

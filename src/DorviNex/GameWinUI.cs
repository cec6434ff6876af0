/*
 * Runs the level-complete panel. It scores the level, shows the three conditions, animates the
 * earned stars one by one, and then picks a follow-up popup. UpdateUI runs on Open, or once the
 * Animator initializes, and builds a WinResult that the animation handlers share. The chain runs
 * WinIn, OnInComplete, SmallStar1, OnSmallStarComplete, AddBigStar, then OnBigStarComplete, which
 * moves to the next met condition or ends in OnResultComplete. Leaving goes through
 * CloseWithAnimation, whose callback runs in OnOutComplete after the WinOut clip. The energy bar
 * is taken when the panel opens and released when the out clip starts or on Close.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Plugins;
using UnityEngine.Advertisements;

namespace DorviNex
{
	public class GameWinUI : FensaTra.UIBase 
	{
		#region Animator Keys 

		/// <summary>
		/// Animator parameter names. The prefixes get a star number appended, e.g. "Star2" or
		/// "SmallStar3".
		/// </summary>
		private static readonly string ANIM_KEY_STAR_PREFIX = "Star";
		private static readonly string ANIM_KEY_SMALL_STAR_PREFIX =  "SmallStar";
		private static readonly string ANIM_KEY_OUT = "Out";
		private static readonly string ANIM_KEY_REPLAY_OPEN = "ReplayOpen";
		private static readonly string ANIM_KEY_REPLAY = "Replay";
		private static readonly string ANIM_KEY_GIFT = "Gift";

		#endregion


		#region Object 

		[Header("Texts")]
		public Text ConditionText1;
		public Text ConditionText2;
		public Text ConditionText3;
		public Text StarNumText;

		[Header("Buttons")]
		public Button RestartBtn;
		public Button NextBtn;
		public Button ShareBtn;
		public Button PlayBackBtn;

		[Header("Progress")]
		public Image StarProgress;

		[Header("Particles")]
		public ParticleSystem star1Particle;
		public ParticleSystem star2Particle;
		public ParticleSystem star3Particle;

		[Header("GiftAnimator")]
		public Animator giftAnimator;

		[Header("Star")]
		public RectTransform firstSmallStar;
		#endregion


		private Animator _animator;
		private Localizatron _localization;

		/// <summary>
		/// Character unlocked by this win. OnResultComplete stores it for PopNewClothWindow and its
		/// buttons.
		/// </summary>
		private int _newCharacterId = 0;

		delegate void CloseCompleteCallback();
		/// <summary>
		/// Runs once after the WinOut clip. CloseWithAnimation combines callbacks with +=.
		/// </summary>
		private CloseCompleteCallback _closeCallback = null;


		/// <summary>
		/// Per-win state shared by the star animation handlers, recreated in each UpdateUI.
		/// </summary>
		class WinResult{
			/// <summary>
			/// Met flags for conditions 1 to 3. The first is always true, because finishing the
			/// level meets it.
			/// </summary>
			public bool[] conditionResult;
			/// <summary>
			/// Star count shown on the progress bar. It starts at the level's starOnStart and
			/// climbs toward coatTargetStar.
			/// </summary>
			public int coatCurStar;
			/// <summary>
			/// Cap for the bar: the smaller of the player's AllStar total and the next coat's
			/// requirement.
			/// </summary>
			public int coatTargetStar;
			public int coatNextStar;
			public bool hasPassedBefore;
			/// <summary>
			/// Number of the next big star to award, counting up from 1.
			/// </summary>
			public int curBigStarNum = 1;
			/// <summary>
			/// Index of the last small star whose clip finished.
			/// </summary>
			public int curSmallStarIndex = 1;
			public int totalStar = 1;
			/// <summary>
			/// Stays -1 when the level has no next coat.
			/// </summary>
			public int nextCharacterId = -1;
		}

		private WinResult _result;
		private EnergyTopBarUI _energyBar = null;
		private void Awake()
		{
			_localization = HESingleton<Localizatron>.Instance;
			_animator = GetComponent<Animator>();
			// Small-star clips pass their index to OnSmallStarComplete, while all three big-star
			// clips share OnBigStarComplete. WinOut both releases the energy bar and closes the
			// panel.
			_animator.AddCompleteEvent("WinOut", "OnOutComplete")
					  .AddCompleteEvent("WinOut", "OnStartOut", 1)
					  .AddCompleteEvent("WinIn", "OnInComplete")
					  .AddCompleteEvent("WinSmallStar1", "OnSmallStarComplete", 1, 0)
					  .AddCompleteEvent("WinSmallStar2", "OnSmallStarComplete", 2, 0)
					  .AddCompleteEvent("WinSmallStar3", "OnSmallStarComplete", 3, 0)
					  .AddCompleteEvent(new string[] {"Win1Star", "Win2Star", "Win3Star"}, "OnBigStarComplete")
					  .OnInitializeComplete(OnInitComplete);

			RestartBtn.onClick.AddListener(OnRestartBtnClick);
			NextBtn.onClick.AddListener(OnNextBtnClick);
			ShareBtn.onClick.AddListener(OnShareBtnClick);
			PlayBackBtn.onClick.AddListener(OnPlayBackBtnClick);


		}

		private void Update()
		{
		}

		private void OnInitComplete()
		{
			UpdateUI();

		}

		public override void Open()
		{
			base.Open();
			FensaTra.Singleton<UIManager>.Instance.DisableUITouch();

			// Before initialization, OnInitComplete runs UpdateUI instead.
			if (_animator.isInitialized)
			{
				UpdateUI();
			}

			FensaTra.Singleton<SoundManager>.Instance.PlaySound(SoundType.Victory);

			OpenEnergyBar();
		}

		public override void Close()
		{
			base.Close();
			if(_energyBar!=null)
			{
				_energyBar.Close();
				_energyBar = null;
			}

		}

		private void UpdateUI()
		{
			LevelData levelData = FensaTra.Singleton<GameManager>.Instance.levelData;

			// With no level data, the panel keeps its previous texts and result.
			if (levelData == null)
			{
				return;
			}

			int starNumOnWin = levelData.CalculateScore();

			_result = new WinResult{totalStar = starNumOnWin,
									conditionResult = new bool[]{true, levelData.Condition2Success(), levelData.Condition3Success()},
									hasPassedBefore = levelData.hasPassedBefore
									};

			// Rich-text colors: unmet values turn red, while met and advised values stay white.
			string notMet = "#EB4540FF";
			string met = "#FFFFFFFF";

			ConditionText1.text = _result.hasPassedBefore ? _localization.Translate("game_win_ui_condition_1") : _localization.Translate("game_win_ui_firstpass");
			ConditionText2.text = _localization.Translate("game_win_ui_condition_2", new string[]{"num1", "num2"}, new string[]{"<color="+(_result.conditionResult[1] ? met : notMet) + ">" + levelData.collectionNum + "</color>", "<color="+met + ">" + levelData.advisedCollectionNum + "</color>"});
			// Clear time is rounded up, so 12.3 seconds shows as 13.
			ConditionText3.text = _localization.Translate("game_win_ui_condition_3", new string[]{"time1", "time2"}, new string[]{"<color="+(_result.conditionResult[2] ? met : notMet) + ">" + CommonFunc.TransSecondToString(Mathf.CeilToInt(levelData.clearTime)) + "</color>", "<color="+met + ">" + CommonFunc.TransSecondToString(levelData.advisedClearTime) + "</color>"});

			int starNumOnStart = levelData.starOnStart;

			int nextCoatStarOnStart = levelData.nextCoatStarOnStart;

			int allStarNum = FensaTra.Singleton<GameManager>.Instance.playerData.AllStar();

			// Example: starOnStart 8, next coat at 10 and AllStar 9 give a target of 9. Only the
			// first awarded star then moves the bar, to 9/10.
			_result.coatTargetStar = Mathf.Min(allStarNum, nextCoatStarOnStart);
			_result.coatCurStar = starNumOnStart;
			_result.coatNextStar = nextCoatStarOnStart;
			_result.nextCharacterId = levelData.nextCoatData != null ? levelData.nextCoatData.cid : -1;
			// Shows the starting position without a tween. The stars then animate the bar upward.
			UpdateStarProgress (false);

			//Achievement
			if (!levelData.hasPassedBefore)
			{
				if (levelData.chapter == 1 && levelData.isFirstInChapter)
				{
					HEGameKit.ReportAchievement (Const.RightLearning, 100, true);
				}
				else if (levelData.chapter == 1 && levelData.isLastInChapter)
				{
					HEGameKit.ReportAchievement (Const.FinishChapter1, 100, true);
				}
				else if (levelData.chapter == 2 && levelData.isLastInChapter)
				{
					HEGameKit.ReportAchievement (Const.FinishChapter2, 100, true);
				}
				else if (levelData.chapter == 3 && levelData.isLastInChapter)
				{
					HEGameKit.ReportAchievement (Const.FinishChapter3, 100, true);
				}
				else if (levelData.chapter == 4 && levelData.isLastInChapter)
				{
					HEGameKit.ReportAchievement (Const.FinishChapter4, 100, true);
				}
			}

			// Lives lost is totalLife minus curLife, e.g. 5 - 3 = 2.
			FensaTra.Singleton<DCManager>.Instance.LevelClear(levelData.name, (int)levelData.clearTime, levelData.collectionNum, starNumOnWin, levelData.totalLife - levelData.curLife);
		}

		private void UpdateStarProgress(bool animation = true)
		{
			StarNumText.text = _result.coatCurStar + "/" + _result.coatNextStar;

			// Fill is a 0 to 1 ratio, e.g. 8/10 gives 0.8. The float cast keeps the division from
			// truncating to 0.
			float progress = (float)_result.coatCurStar / _result.coatNextStar;
			if (animation)
			{
				StarProgress.DOFillAmount(progress, 0.5f);
			}
			else
			{
				StarProgress.fillAmount = progress;
			}

			// The gift icon animates once the bar reaches the next coat's requirement.
			giftAnimator.SetBool(ANIM_KEY_GIFT, _result.coatCurStar >= _result.coatNextStar);
		}




		private void OnInComplete()
		{
			// The Replay bool follows whether recording was enabled for this level. The first
			// small star always plays, since condition 1 is always met.
			_animator.SetBool(ANIM_KEY_REPLAY, FensaTra.Singleton<RecordManager>.Instance.enableRecordInLevel);
			SetSmallStar(1);
		}

		private void OnBigStarComplete()
		{
			// The particle matches the small star that just produced this big star.
			if (_result.curSmallStarIndex  == 1)
			{
				star1Particle.Play();

			}
			else if (_result.curSmallStarIndex == 2)
			{
				star2Particle.Play();
			}
			else if (_result.curSmallStarIndex == 3)
			{
				star3Particle.Play();
			}



			// Skips unmet conditions. With conditions 1 and 3 met, the loop passes index 2 after
			// star 1 and plays SmallStar3. If none remain, the result sequence ends.
			if (_result.curSmallStarIndex < Const.StarPerLevel)
			{
				for (int idx = _result.curSmallStarIndex+1; idx <= Const.StarPerLevel; idx++)
				{
					if (_result.conditionResult[idx - 1])
					{
						SetSmallStar(idx);
						return;
					}
				}
			}

			OnResultComplete();
		}

		private void OnSmallStarComplete(int starIndex)
		{
			_result.curSmallStarIndex = starIndex;
			// A big star is awarded only for a met condition.
			if (starIndex <= Const.StarPerLevel && _result.conditionResult[starIndex - 1])
			{
				// On a first clear, the first star also adds one energy, flying from the first
				// small star's position.
				if (starIndex == 1 && !_result.hasPassedBefore && _energyBar != null)
				{
					_energyBar.AddEnergy(1, firstSmallStar);
				}

				AddBigStar();

			}
		}

		private void AddBigStar()
		{
			// Big stars past the target still animate and play a sound, but leave the bar where it
			// is.
			if (_result.coatCurStar < _result.coatTargetStar)
			{
				_result.coatCurStar++;
				UpdateStarProgress();
			}
			PlayStarSound(_result.curBigStarNum);

			// curBigStarNum counts awarded stars. With conditions 1 and 3 met, the second award
			// sets Star2, not Star3.
			_animator.SetBool(ANIM_KEY_STAR_PREFIX + _result.curBigStarNum,  true);
			_result.curBigStarNum++;
		}

		private void SetSmallStar(int starIndex)
		{
			_animator.SetBool(ANIM_KEY_SMALL_STAR_PREFIX + starIndex, true);
		}

		private void OnResultComplete()
		{
			// Recording stops once all stars have played.
			if (FensaTra.Singleton<RecordManager>.Instance.inRecording)
			{
				FensaTra.Singleton<RecordManager>.Instance.StopRecord();
			}

			// The follow-ups are exclusive, in this priority: new-character gift, rate prompt, a
			// prompt when one or two stars short, or else touch is simply re-enabled.
			if (FensaTra.Singleton<GameManager>.Instance.playerData.HasNewCharacterUnlock())
			{
				_newCharacterId = FensaTra.Singleton<GameManager>.Instance.playerData.newCharacterId;

				//Achievement
				int availableCount = FensaTra.Singleton<CharacterManager>.Instance.AvailableCharacterCount();
                if (availableCount == 2)
                {
                    HEGameKit.ReportAchievement(Const.FirstClothesUnlocked, 100, true);
                }
                else if (availableCount == 4)
                {
                    HEGameKit.ReportAchievement(Const.ClothesUnlocked3, 100, true);
                }
                else if (availableCount == 7)
                {
                    HEGameKit.ReportAchievement(Const.ClothesUnlocked6, 100, true);
                }
                else if (availableCount == 10)
                {
                    HEGameKit.ReportAchievement(Const.ClothesUnlocked9, 100, true);
                }
                else if (availableCount == 17)
                {
                    HEGameKit.ReportAchievement(Const.FashionMaster, 100, true);
                }

                if (availableCount < 4)
                {
                    // Progress uses availableCount - 1. For example, a count of 3 reports 66.7 for
                    // ClothesUnlocked3 and 12.5 for FashionMaster.
                    double clothesUnlocked3New = ((100f * (availableCount - 1)) / (3));
                    HEGameKit.ReportAchievement(Const.ClothesUnlocked3, clothesUnlocked3New, clothesUnlocked3New >= 100);
                }
                if (availableCount < 7)
                {
                    double clothesUnlocked6New = ((100f * (availableCount - 1)) / (6));
                    HEGameKit.ReportAchievement(Const.ClothesUnlocked6, clothesUnlocked6New, clothesUnlocked6New >= 100);
                }
                if (availableCount < 10)
                {
                    double clothesUnlocked9New = ((100f * (availableCount - 1)) / (9));
                    HEGameKit.ReportAchievement(Const.ClothesUnlocked9, clothesUnlocked9New, clothesUnlocked9New >= 100);
                }
                if (availableCount < 17)
                {
                    double fashionMasterNew = ((100f * (availableCount - 1)) / (16));
                    HEGameKit.ReportAchievement(Const.FashionMaster, fashionMasterNew, fashionMasterNew >= 100);
                }

				FensaTra.Singleton<CharacterManager>.Instance.ColorCharacter(_newCharacterId);
				// The character preview is moved horizontally onto the unlocked character before
				// the gift window plays.
				Transform overview = FensaTra.Singleton<CharacterManager>.Instance.Show(1);

				Transform target = FensaTra.Singleton<CharacterManager>.Instance.TransformByCharacterId(_newCharacterId);
				Vector3 overviewPos = overview.position;
				overviewPos.x = target.position.x;
				overview.position = overviewPos;
				FensaTra.Singleton<SoundManager>.Instance.PlaySound(SoundType.ClothesGift);

				AnimationWindow window = FensaTra.Singleton<UIManager>.Instance.PopWindow(UIWindow.Gift) as AnimationWindow;
				// The cloth window follows when the gift animation ends. The gift icon is reset
				// because its reward is being shown.
				window.SetAnimationEndCallback(PopNewClothWindow);
				giftAnimator.SetBool(ANIM_KEY_GIFT, false);

				if (_energyBar != null)
				{
					_energyBar.Out();
					_energyBar = null;
				}

			}
			else if (FensaTra.Singleton<GameManager>.Instance.levelData.popRate)
			{
				PopRateWindow();
			}
			else if(_result.coatNextStar - _result.coatTargetStar <= 2 && 
					_result.coatNextStar - _result.coatTargetStar >0 &&
					_result.nextCharacterId>=0)
			{
				CoatData newCharacterData = FensaTra.Singleton<CharacterManager>.Instance.CoatDataByCharacterId(_result.nextCharacterId);
				OkWindow clothLackStarWindow = FensaTra.Singleton<UIManager>.Instance.PopWindow(UIWindow.NewClothLackStar) as OkWindow;
				clothLackStarWindow.images[0].sprite = newCharacterData.icon;
				clothLackStarWindow.texts[0].text = "+" + newCharacterData.additionLife;
				clothLackStarWindow.texts[1].text = newCharacterData.GetAbilityDesc(",");
				clothLackStarWindow.texts[2].text = _localization.Translate("cloth_lack_star_desc_2", "num", (_result.coatNextStar - _result.coatTargetStar).ToString());
				// Closing the window stops listening for a share result.
				clothLackStarWindow.onClose = delegate() {                                                         
					FensaTra.Singleton<ShareManager>.Instance.CancelShareCompleteListen();
				};
				clothLackStarWindow.okBtnOnClick = delegate() 
				{
					FensaTra.Singleton<DCManager>.Instance.HitUnlockAvatar(_result.nextCharacterId);
					// A successful share grants and equips the next character and shows a
					// notification, which reopens the energy bar when it completes. The window
					// closes whether or not the share succeeded.
					FensaTra.Singleton<ShareManager>.Instance.ShareImage(ShareImageType.Character, delegate (bool success){
						
						if (success)
						{
							FensaTra.Singleton<GameManager>.Instance.playerData.SnsGainAvatar(_result.nextCharacterId);
							FensaTra.Singleton<GameManager>.Instance.playerData.characterId = _result.nextCharacterId;

							if( _energyBar != null )
							{
								_energyBar.Close();
								_energyBar = null;
							}
							
							NotificationBar notiBar = FensaTra.Singleton<UIManager>.Instance.PopWindow(UIWindow.NotificationBar) as NotificationBar;
							notiBar.SetInfo(_localization.Translate("game_newclothes_ui_desc"), newCharacterData.icon);
							notiBar.completeCallback = delegate() 
							{   
								OpenEnergyBar();
							};
						}
						clothLackStarWindow.Close();
					}, _result.nextCharacterId.ToString());
				};
			}
			else
			{
				FensaTra.Singleton<UIManager>.Instance.EnableUITouch();
			}

		}

		private void PopNewClothWindow()
		{
			// Marks the unlock as handled before the window is filled.
			FensaTra.Singleton<GameManager>.Instance.playerData.ClearNewCharacter();
			OkWindow popWin = FensaTra.Singleton<UIManager>.Instance.PopWindow(UIWindow.NewCloth) as OkWindow;
			// The window's slots are fixed by index: text 1 is the star count, text 2 the added
			// life, text 3 the ability description, and image 0 the life icon.
			Text starNum = popWin.texts[1];
			Text addLife = popWin.texts[2];
			Text desc = popWin.texts[3];
			Image star = popWin.images[0];

			CoatData newCharacterData = FensaTra.Singleton<CharacterManager>.Instance.CoatDataByCharacterId(_newCharacterId);
			starNum.text = newCharacterData.star.ToString();
			// The life bonus and its icon appear only when the coat adds at least one life.
			if (newCharacterData.additionLife > 0)
			{
				star.gameObject.SetActive(true);
				addLife.gameObject.SetActive(true);
				addLife.text = newCharacterData.additionLife.ToString();

			}
			else
			{
				star.gameObject.SetActive(false);
				addLife.gameObject.SetActive(false);
			}
			desc.text = newCharacterData.GetAbilityDesc(",");

			// Accepting equips the new character, then reopens the energy bar after the
			// notification finishes.
			popWin.okBtnOnClick = delegate() 
			{
				FensaTra.Singleton<GameManager>.Instance.playerData.characterId = _newCharacterId;

				FensaTra.Singleton<CharacterManager>.Instance.Hide();

				popWin.Close();
				
				NotificationBar notiBar = FensaTra.Singleton<UIManager>.Instance.PopWindow(UIWindow.NotificationBar) as NotificationBar;
				notiBar.SetInfo(HESingleton<Localizatron>.Instance.Translate("notification_cloth_change"), newCharacterData.icon);
				notiBar.completeCallback = delegate() 
				{   
					OpenEnergyBar();
				};
			};

			// Declining keeps the current character. The rate prompt that OnResultComplete skipped
			// in favour of the gift can appear here.
			popWin.cancelBtnOnClick = delegate() 
			{
				FensaTra.Singleton<CharacterManager>.Instance.Hide();

				popWin.Close();

				OpenEnergyBar();

				if (FensaTra.Singleton<GameManager>.Instance.levelData.popRate)
				{
					PopRateWindow();
				}
			};
		}

		private void OpenEnergyBar()
		{      
			// Keeps a single bar reference. A call while one is held does nothing.
			if (_energyBar != null)
				return;
			_energyBar = FensaTra.Singleton<UIManager>.Instance.FindUI<EnergyTopBarUI>();
			_energyBar.energyBarType = EnergyBarType.TopCenter;
			_energyBar.Open();
		}




		private void PopRateWindow()
		{
			WindowUtil.PopRateWindow();
		}
		private void OnStartOut()
		{
			// Runs as WinOut starts. Nulling the field keeps Close from closing the bar again.
			if (_energyBar != null)
			{
				_energyBar.Out();
				_energyBar = null;
			}

		}
		private void OnOutComplete()
		{
			Close();

			// The callback runs after Close and is cleared, so it fires once.
			if (_closeCallback != null)
			{
				_closeCallback();
				_closeCallback = null;
			}
		}

		private void OnPlayBackBtnClick()
		{
			FensaTra.Singleton<RecordManager>.Instance.ReplayLastRecord();
		}

		private void OnShareBtnClick()
		{
			FensaTra.Singleton<ShareManager>.Instance.ShareImage(ShareImageType.LevelComplete);
		}

		private void OnRestartBtnClick()
		{
			// Restart proceeds only through UseEnergy's callback. The level loads after the WinOut
			// clip finishes.
			if (_energyBar != null)
			{
				_energyBar.UseEnergy(RestartBtn.transform, () =>
				{
					FensaTra.Singleton<UIManager>.Instance.DisableUITouch();
					FensaTra.Singleton<GameManager>.Instance.ClearCheckPoint();
					CloseWithAnimation(FensaTra.Singleton<GameManager>.Instance.LoadCurrentLevel);
				});
			}
		}

		private void OnNextBtnClick()
		{
			FensaTra.Singleton<UIManager>.Instance.DisableUITouch();
			// Passes Open<GameMapUI> as the close callback, so the map opens after the out
			// animation.
			CloseWithAnimation(FensaTra.Singleton<UIManager>.Instance.Open<GameMapUI>);
		}

		private void SetRePlayOpen(bool open)
		{
			_animator.SetBool(ANIM_KEY_REPLAY_OPEN, open);
		}

		private bool GetRePlayOpen()
		{
			return _animator.GetBool(ANIM_KEY_REPLAY_OPEN);
		}

		

		private void CloseWithAnimation(CloseCompleteCallback callback = null)
		{
			_animator.SetBool(ANIM_KEY_OUT, true);
			// += chains callbacks, so two calls made before WinOut finishes both run.
			_closeCallback += callback;
		}


		private void PlayStarSound(int starIndex)
		{
			// Only indices 1 to 3 have sounds. Other values play nothing.
			switch (starIndex)
			{
			case 1:
				FensaTra.Singleton<SoundManager>.Instance.PlaySound(SoundType.Star1);
				break;
			case 2:
				FensaTra.Singleton<SoundManager>.Instance.PlaySound(SoundType.Star2);
				break;
			case 3:
				FensaTra.Singleton<SoundManager>.Instance.PlaySound(SoundType.Star3);
				break;
			}
		}
	}
}

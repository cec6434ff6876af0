/*
 * Shows a level map that the player scrolls vertically by dragging, with a short eased fling after
 * release, and that can center on a level. Open measures the map once, swaps the people
 * placeholder for the character prefab, works out the highest reachable level, sets each level
 * button's state and places the character. When the intro animation completes, OnUIIn either shows
 * a chapter-passed window or calls CheckUnlockAnimation, which chains chapter unlock and walk
 * animations while UI touch is disabled. Leaving goes through OutWithCallback: the next screen's
 * action is stored and runs when the out animation completes, just before Close.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace DorviNex
{
	public class GameMapUI : FensaTra.UIBase
	{
		[Header("UI")]
		public Button homeBtn;
		public Button clothBtn;
		public AnimatorHelper uiAnimator;
		public GameObject clothNotification;

		[Header("Elements")]
		public RectTransform backContainer;
		public RectTransform elementContainer;
		public RectTransform decorationContainer;

		[Header("People")]
		public RectTransform peopleConatiner;

		[Header("ChapterBoard")]
		public System.Collections.Generic.List<ChapterBoard> chapterBoardList;

		[Header("Level")]
		[ReadOnlyInInspector]
		public System.Collections.Generic.List<LevelButton> levelButtonList;

		/// <summary>
		/// Map geometry set once in Open: _paramScreenToMap turns screen pixels into map units
		/// (parent width 1080 on a 1440-pixel screen gives 0.75), and _mapMinY.._mapMaxY clamp
		/// backContainer's anchored y.
		/// </summary>
		Vector2 _contentSize;
		float _paramScreenToMap;
		float _mapMaxY;
		float _mapMinY;
		/// <summary>
		/// Only the release fling is stored, so OnBeginDrag can kill it; the tween started by
		/// FocusToLevel is not kept here.
		/// </summary>
		Tween _flingTween;

		Animator _animator;
		delegate void OnBeforeOutCompleteCall();
		/// <summary>
		/// Set by OutWithCallback and invoked by OnUIOut once the "BigMapOut" animation completes.
		/// </summary>
		OnBeforeOutCompleteCall _callback;

		/// <summary>
		/// Level index the character stands on or walks to; PlayChapterBoardUnlock raises it by
		/// one.
		/// </summary>
		int _maxAvailableIndex;

		bool _initSize;

		/// <summary>
		/// True when the last played level is just before _maxAvailableIndex and that level's walk
		/// animation has not been recorded; CheckUnlockAnimation clears it once the walk starts.
		/// </summary>
		bool _playWalkAnim;

		EnergyTopBarUI _energyBar;

		AnimatorHelper _peopleAnimator;

		/// <summary>
		/// Drag events are hooked on this object and click handlers on every level button; lock
		/// markers start hidden, and the intro and out animations are tied to OnUIIn and OnUIOut.
		/// </summary>
		void Awake()
		{
			CommonFunc.AddEventCallToGameObject(this.gameObject, EventTriggerType.Drag, (eventData) =>
			{
				OnDrag(eventData);
			});

			CommonFunc.AddEventCallToGameObject(this.gameObject, EventTriggerType.BeginDrag, (eventData) =>
			{
				OnBeginDrag(eventData);
			});

			CommonFunc.AddEventCallToGameObject(this.gameObject, EventTriggerType.EndDrag, (eventData) =>
			{
				OnEndDrag(eventData);
			});

			homeBtn.onClick.AddListener(OnHomeBtn);

			clothBtn.onClick.AddListener(OnClothBtn);

			foreach (var item in levelButtonList)
			{
				LevelBtnAddClick(item);
			}

			foreach (var chapter in chapterBoardList)
			{
				chapter.InitBoard();
				if (chapter.lockPos != null)
				{
					chapter.lockPos.gameObject.SetActive(false);
				}
			}

			uiAnimator.AddCompleteEvent("BigMapIn", OnUIIn);
			uiAnimator.AddCompleteEvent("BigMapOut", OnUIOut);
		}

		void Start()
		{
		}

		void OnDrag(BaseEventData eventData)
		{
			var e = eventData as PointerEventData;
			// The pointer delta is in screen pixels, so it is scaled into map units before being
			// added; SetLocalYToMap clamps the result.
			PlusLocalYToMap(ScreenToMap(e.delta.y));
		}

		void OnBeginDrag(BaseEventData eventData)
		{
			// A new drag stops the fling of the last release.
			_flingTween.Kill();
		}

		void OnEndDrag(BaseEventData eventData)
		{
			var e = eventData as PointerEventData;

			var lastDragDeltaY = ScreenToMap(e.delta.y);

			var curPos = backContainer.anchoredPosition;
			// The last frame's delta times 3.6 gives the fling distance: a 20-unit delta carries
			// the map 72 units further, then it is clamped to the scroll range.
			var posY = lastDragDeltaY * 3.6f + curPos.y;
			posY = Mathf.Min(_mapMaxY, posY);
			posY = Mathf.Max(_mapMinY, posY);

			if (posY != curPos.y)
			{
				// The target is written briefly to read its world position, then the old position
				// is restored, because DOMoveY animates world coordinates from where the map
				// currently is.
				backContainer.anchoredPosition = new Vector2(curPos.x, posY);
				var endPos = backContainer.position;

				backContainer.anchoredPosition = curPos;

				var targetTransform = backContainer.gameObject.transform;
				if (targetTransform)
				{
					_flingTween = targetTransform
						.DOMoveY(endPos.y, 0.3f)
						.SetEase(Ease.OutQuad);
				}
			}
		}

		void OnHomeBtn()
		{
			OutWithCallback(() =>
			{
				FensaTra.Singleton<UIManager>.Instance.Open<HomeUI>();
			});
		}

		void OnClothBtn()
		{
			OutWithCallback(() =>
			{
				FensaTra.Singleton<UIManager>.Instance.Open<ClothesShopUI>();
			});
		}

		void OnLevelButtonClick(int levelIndex, Transform btnTrans)
		{
			// Touch stays disabled through the energy animation and the out transition that
			// follows.
			FensaTra.Singleton<UIManager>.Instance.DisableUITouch();
			if (_energyBar != null)
			{
				_energyBar.UseEnergy(btnTrans, () =>
				{
					OutWithCallback(() =>
					{
						// The level name is looked up only after the out animation; an empty name
						// enters no level.
						string levelName = FensaTra.Singleton<GameManager>.Instance.LevelNameByLevelIndex(levelIndex);

						if (!string.IsNullOrEmpty(levelName))
						{
							FensaTra.Singleton<GameManager>.Instance.EnterLevelFromMap(levelName);
						}
					});
				});
			}
		}

		/// <summary>
		/// Completion handler for the character's second animation: the target button becomes Wait,
		/// the character is moved onto it, and the map scrolls there with animation. Index 0 or
		/// below does nothing.
		/// </summary>
		void OnMapAnimLevelNowDisappear()
		{
			if (_maxAvailableIndex <= 0)
			{
				return;
			}

			LevelButton levelButton = LevelButtonByLevelIndex(_maxAvailableIndex);
			if (levelButton != null)
			{
				levelButton.RefreshButton(LevelType.Wait);
				peopleConatiner.anchoredPosition = levelButton.GetComponent<RectTransform>().anchoredPosition;
				FocusToLevel(_maxAvailableIndex, true);
			}
		}

		/// <summary>
		/// Completion handler for the character's first animation; it re-enables touch that
		/// PlayWalkAnimToLevel disabled.
		/// </summary>
		void OnMapAnimLevelNowAppear()
		{
			if (_maxAvailableIndex <= 0)
			{
				return;
			}

			FensaTra.Singleton<UIManager>.Instance.EnableUITouch();
		}

		void OnChapterBoardClicked(int chapterId)
		{
			int playerStarQty = FensaTra.Singleton<GameManager>.Instance.playerData.AllStar();
			int chapterStarQty = FensaTra.Singleton<GameManager>.Instance.StarNeedByChapterId(chapterId);
			// Enough stars unlock the chapter at once; otherwise a window shows owned and needed
			// stars as, for example, "12/15", and its OK button starts a payment for the chapter's
			// purchase key.
			if (playerStarQty >= chapterStarQty)
			{
				PlayChapterBoardUnlock(chapterId);
			}
			else
			{
				var window = FensaTra.Singleton<UIManager>.Instance.PopWindow(UIWindow.ChapterLackStar) as OkWindow;
				window.texts[0].text = playerStarQty + "/" + chapterStarQty;
				window.okBtnOnClick = () =>
					{
						string identify = PurchaseHelper.PurchaseKeyByChapterId(chapterId);
						if (!string.IsNullOrEmpty(identify))
						{
							FensaTra.Singleton<PaymentManager>.Instance.RequestPayment(identify, (msgIdentify, message) =>
							{
								// Only a "Success" reply closes the window, records the purchase
								// and plays the unlock.
								if (message == "Success")
								{
									window.Close();
									FensaTra.Singleton<GameManager>.Instance.playerData.BuyChapter(chapterId);
									PlayChapterBoardUnlock(chapterId);
								}
								else if (message == "IapConfigSuccess")
								{

								}
								else if (message == "Error")
								{

								}
							});
						}
					};
			}
		}

		void OnUIIn()
		{
			int passedLevelAmount = FensaTra.Singleton<GameManager>.Instance.playerData.PassedLevelQty();
			// Chapters are checked from the last one down, stopping at the first already
			// congratulated. With 20 levels passed, cumulative counts 10, 20, 30 and chapter 1
			// congratulated: chapter 3 fails (30 ≠ 20), chapter 2 matches and is congratulated
			// once.
			for (int chapterId = FensaTra.Singleton<GameManager>.Instance.ChapterAmount(); chapterId > 0; chapterId--)
			{
				if (FensaTra.Singleton<GameManager>.Instance.playerData.HasChapterCongratulated(chapterId))
				{
					break;
				}

				int levelAmount = FensaTra.Singleton<GameManager>.Instance.LevelAmountBeforeAndIncludeChapter(chapterId);
				if (passedLevelAmount == levelAmount)
				{
					FensaTra.Singleton<GameManager>.Instance.playerData.CongratulateChapter(chapterId);

					OkWindow window;
					// The last chapter gets a callback that first shows the game-complete window,
					// then CheckUnlockAnimation.
					if (chapterId == FensaTra.Singleton<GameManager>.Instance.ChapterAmount())
					{
						window = WindowUtil.PopChapterPassedWindow(OnAllChapterPassed);
					}
					else
					{
						window = WindowUtil.PopChapterPassedWindow(OnChapterPassed);
					}

					window.texts[0].text = chapterId.ToString();

					// With a window shown, CheckUnlockAnimation runs later from that window's
					// callback instead of here.
					if (window != null)
					{
						return;
					}
				}
			}

			CheckUnlockAnimation();
		}

		void OnUIOut()
		{
			if (_callback != null)
			{
				// The stored action, which opens the next screen, runs before this screen closes.
				_callback();
			}

			Close();
		}

		void OnChapterPassed()
		{
			CheckUnlockAnimation();
		}
		void OnAllChapterPassed()
		{
			WindowUtil.PopCompleteGameWindow(CheckUnlockAnimation);
		}

		public override void Open()
		{
			base.Open();

			FensaTra.Singleton<GameManager>.Instance.gameStatus = GameStatusType.WAITING_FOR_START;

			if (!_initSize)
			{
				// Measured once. A 1080x1920 parent and a 2160x8000 map give scale 0.5, so the map
				// fits the width and y may range from 1920 - 4000 = -2080 up to 0.
				_contentSize = (transform.parent as RectTransform).rect.size;

				var mapScale = _contentSize.x / backContainer.rect.size.x;
				backContainer.localScale = new Vector3(mapScale, mapScale, 1f);

				_paramScreenToMap = _contentSize.x / Screen.width;

				_mapMaxY = 0f;
				_mapMinY = _contentSize.y - backContainer.rect.size.y * mapScale;

				_initSize = true;
			}

			if (peopleConatiner != null)
			{
				CoatData coatData = FensaTra.Singleton<CharacterManager>.Instance.CoatDataByCharacterId(FensaTra.Singleton<GameManager>.Instance.playerData.characterId);
				//changed name is meaing not change the name of resource.
				GameObject peopleObject = GameObject.Instantiate(coatData.facePrefab);
				peopleObject.name = coatData.facePrefab.name;
				RectTransform peopleTransform = peopleObject.GetComponent<RectTransform>();
				// Parenting first without keeping world position gives the new object the
				// placeholder's local layout; moving it to the placeholder's parent keeps that
				// position, and the copied sibling index keeps the draw order. The field then
				// points at the new object, so a later Open replaces it the same way.
				peopleTransform.SetParent(peopleConatiner, false);
				peopleTransform.SetParent(peopleConatiner.parent, true);
				peopleTransform.SetSiblingIndex(peopleConatiner.transform.GetSiblingIndex());

				peopleConatiner.gameObject.SetActive(false);
				GameObject.DestroyObject(peopleConatiner.gameObject);
				peopleConatiner = peopleTransform;

				_peopleAnimator = peopleConatiner.GetComponentInChildren<AnimatorHelper>();
				// Disappear and appear handlers are bound to the animator's second and first
				// animation names, and only when at least two names exist.
				if (_peopleAnimator != null && _peopleAnimator.animationNames != null && _peopleAnimator.animationNames.Length >= 2)
				{
					_peopleAnimator.AddCompleteEvent(_peopleAnimator.animationNames[1], OnMapAnimLevelNowDisappear);
					_peopleAnimator.AddCompleteEvent(_peopleAnimator.animationNames[0], OnMapAnimLevelNowAppear);
				}
			}

			int passedLevelQty = FensaTra.Singleton<GameManager>.Instance.playerData.PassedLevelQty();
			int levelAmount = FensaTra.Singleton<GameManager>.Instance.AllLevelAmount();
			int playerStarQty = FensaTra.Singleton<GameManager>.Instance.playerData.AllStar();

			int passedIndex = FensaTra.Singleton<GameManager>.Instance.curLvIndex;
			// A negative current index means no level was played yet; it is then clamped to
			// 0..levelAmount-1.
			bool noLevelPlayed = passedIndex < 0;
			passedIndex = Mathf.Max(0, passedIndex);
			passedIndex = Mathf.Min(passedIndex, levelAmount - 1);

			// The passed count is the index of the next level; with every level passed it steps
			// back to the last one. If that level's chapter is still locked it steps back once
			// more: with 10 passed and index 10 starting a locked chapter, the result is 9.
			_maxAvailableIndex = passedLevelQty;
			if (passedLevelQty == levelAmount)
			{
				_maxAvailableIndex--;
			}

			int passedChapterId;
			int passedChapterLevelId;
			if (FensaTra.Singleton<GameManager>.Instance.TryChapterIdByLevelIndex(_maxAvailableIndex, out passedChapterId, out passedChapterLevelId))
			{
				if (!FensaTra.Singleton<GameManager>.Instance.playerData.HasChapterUnlocked(passedChapterId))
				{
					_maxAvailableIndex--;
				}
			}

			_playWalkAnim = (passedIndex == _maxAvailableIndex - 1) && !FensaTra.Singleton<GameManager>.Instance.playerData.HasLevelWalkAnimationPlayed(_maxAvailableIndex);

			foreach (var levelBtn in levelButtonList)
			{
				int star = FensaTra.Singleton<GameManager>.Instance.playerData.StarByLevel(levelBtn.levelIndex);

				// Buttons below the index show Passed and those above show Disable; the one at the
				// index is Passed if already cleared, Disable while a walk is pending (the
				// disappear handler later sets Wait), otherwise Wait.
				if (levelBtn.levelIndex < _maxAvailableIndex)
				{
					levelBtn.RefreshButton(LevelType.Passed, star);
				}
				else if (levelBtn.levelIndex > _maxAvailableIndex)
				{
					levelBtn.RefreshButton(LevelType.Disable, star);
				}
				else if (FensaTra.Singleton<GameManager>.Instance.playerData.HasLevelPassed(levelBtn.levelIndex))
				{
					levelBtn.RefreshButton(LevelType.Passed, star);
				}
				else if (_playWalkAnim)
				{
					levelBtn.RefreshButton(LevelType.Disable, star);
				}
				else
				{
					levelBtn.RefreshButton(LevelType.Wait, star);
				}
			}

			foreach (var chapterBoard in chapterBoardList)
			{
				chapterBoard.ResetAll();
				chapterBoard.AddClickListener(OnChapterBoardClicked);
			}

			// Scrolling is limited to the first chapter that is not yet enabled.
			UpdateMinY();

			LevelButton levelIndicator = null;
			{
				// With a walk pending, the character starts on the previous level and walks on
				// later.
				if (_playWalkAnim && _maxAvailableIndex > 0)
				{
					levelIndicator = LevelButtonByLevelIndex(_maxAvailableIndex - 1);
				}
				else
				{
					levelIndicator = LevelButtonByLevelIndex(_maxAvailableIndex);
				}

				if (levelIndicator != null)
				{
					RectTransform rtrans = levelIndicator.GetComponent<RectTransform>();
					peopleConatiner.anchoredPosition = rtrans.anchoredPosition;
					peopleConatiner.localScale = rtrans.localScale;
				}
			}

			// Focus order: a chapter waiting to unlock, then the walk's starting level, then the
			// first reachable level, then the last played one.
			if (FirstWaitToUnlockChapter() != null)
			{
				FocusToLevel(_maxAvailableIndex);
			}
			else if (_playWalkAnim)
			{
				FocusToLevel(_maxAvailableIndex - 1);
			}
			else if (noLevelPlayed)
			{
				FocusToLevel(_maxAvailableIndex);
			}
			else
			{
				FocusToLevel(passedIndex);
			}

			// The energy bar is opened with this screen; Close or OutWithCallback releases it.
			_energyBar = FensaTra.Singleton<UIManager>.Instance.FindUI<EnergyTopBarUI>();
			_energyBar.energyBarType = EnergyBarType.TopRight;
			_energyBar.Open();

			if (clothNotification != null)
			{
				clothNotification.SetActive(FensaTra.Singleton<GameManager>.Instance.playerData.GetNewClothFlag());
			}
		}

		public override void Close()
		{
			base.Close();

			if (_energyBar != null)
			{
				_energyBar.Close();
				_energyBar = null;
			}
		}

		void FocusToLevel(int levelIndex, bool withAnimation = false)
		{
			LevelButton levelButton = LevelButtonByLevelIndex(levelIndex);
			if (levelButton == null)
			{
				return;
			}
			var posY = levelButton.GetComponent<RectTransform>().anchoredPosition.y;
			// Centers the button vertically: with height 1920, button y 3000 and scale 0.5, posY =
			// 960 - 1500 = -540, then it is clamped.
			posY = 0.5f * _contentSize.y - posY * backContainer.localScale.y;
			posY = Mathf.Min(_mapMaxY, posY);
			posY = Mathf.Max(_mapMinY, posY);
			var curPos = backContainer.anchoredPosition;
			if (posY != curPos.y)
			{
				backContainer.anchoredPosition = new Vector2(curPos.x, posY);

				if (withAnimation)
				{
					var endPos = backContainer.position;

					backContainer.anchoredPosition = curPos;

					var targetTransform = backContainer.gameObject.transform;
					if (targetTransform)
					{
						targetTransform
							.DOMoveY(endPos.y, 0.3f)
							.SetEase(Ease.OutQuad);
					}
				}
			}
		}

		void PlayWalkAnimToLevel(int levelIndex)
		{
			FensaTra.Singleton<UIManager>.Instance.DisableUITouch();
			// The walk is recorded before the character's "Out" trigger, so it will not replay;
			// the disappear and appear handlers continue the sequence.
			FensaTra.Singleton<GameManager>.Instance.playerData.LevelWalkAnimationPlayed(levelIndex);
			if (_peopleAnimator != null)
			{
				_peopleAnimator.SetTrigger("Out");
			}
		}

		void PlayChapterBoardUnlock(int chapterId)
		{
			FensaTra.Singleton<UIManager>.Instance.DisableUITouch();
			// The unlock is saved first, and the reachable index grows by one, onto the chapter's
			// first level.
			FensaTra.Singleton<GameManager>.Instance.playerData.UnlockChapter(chapterId);

			_maxAvailableIndex++;

			// Boards are indexed by chapterId - 1, so list order must follow chapter ids starting
			// at 1.
			var chapterBoard = chapterBoardList[chapterId - 1];

			chapterBoard.PlayUnlock(
				() =>
				{
					// After the board animation the scroll range is widened past the unlocked
					// chapter before the character walks.
					UpdateMinY();
					PlayWalkAnimToLevel(_maxAvailableIndex);
				}
			);
		}

		float ScreenToMap(float y)
		{
			return _paramScreenToMap * y;
		}

		void SetLocalYToMap(float y)
		{
			var curPos = backContainer.anchoredPosition;
			y = Mathf.Min(_mapMaxY, y);
			y = Mathf.Max(_mapMinY, y);
			curPos.y = y;
			backContainer.anchoredPosition = curPos;
		}

		void PlusLocalYToMap(float plusY)
		{
			var curPos = backContainer.anchoredPosition;
			var posY = curPos.y;
			posY += plusY;

			SetLocalYToMap(posY);
		}

		void OutWithCallback(OnBeforeOutCompleteCall call)
		{
			FensaTra.Singleton<UIManager>.Instance.DisableUITouch();
			uiAnimator.SetTrigger("Out");
			if (_energyBar != null)
			{
				// The bar is cleared here so Close does not close it again after its out
				// animation.
				_energyBar.Out();
				_energyBar = null;
			}
			_callback = call;
		}

		void LevelBtnAddClick(LevelButton levelButton)
		{
			levelButton.AddClickListener(OnLevelButtonClick);
		}

		LevelButton LevelButtonByLevelIndex(int levelIndex)
		{
			// List position equals level index; any index out of range gives null.
			if (levelButtonList == null || levelIndex < 0 || levelIndex >= levelButtonList.Count)
			{
				return null;
			}

			return levelButtonList[levelIndex];
		}

		ChapterBoard FirstWaitToUnlockChapter()
		{
			foreach (var chapter in chapterBoardList)
			{
				if (chapter.boardType == ChapterBoardType.WaitToUnlock)
				{
					return chapter;
				}
			}

			return null;
		}

		ChapterBoard FirstLockedChapter()
		{
			foreach (var chapter in chapterBoardList)
			{
				// Any board not yet Enable counts, including one waiting to unlock.
				if (chapter.boardType != ChapterBoardType.Enable)
				{
					return chapter;
				}
			}

			return null;
		}

		void CheckUnlockAnimation()
		{
			// An unlock takes priority over a pending walk; with neither, touch is given back.
			ChapterBoard needUnlockAnimChapter = FirstWaitToUnlockChapter();
			if (needUnlockAnimChapter != null)
			{
				PlayChapterBoardUnlock(needUnlockAnimChapter.chapterId);
			}
			else if (_playWalkAnim)
			{
				PlayWalkAnimToLevel(_maxAvailableIndex);
				_playWalkAnim = false;
			}
			else
			{
				FensaTra.Singleton<UIManager>.Instance.EnableUITouch();
			}
		}

		void UpdateMinY()
		{
			ChapterBoard firstLockedChapter = FirstLockedChapter();
			// Full-map limit, used when every chapter is enabled.
			float minY = _contentSize.y - backContainer.rect.size.y * backContainer.localScale.y;
			if (firstLockedChapter == null)
			{
				_mapMinY = minY;
			}
			else
			{
				var newMinY = firstLockedChapter.lockPos.anchoredPosition.y;
				// The lock marker's y is scaled like FocusToLevel's: lock y 4000, scale 0.5,
				// height 1920 gives -80, kept between the full-map limit and _mapMaxY.
				newMinY = _contentSize.y - newMinY * backContainer.localScale.y;
				newMinY = Mathf.Min(_mapMaxY, newMinY);
				newMinY = Mathf.Max(minY, newMinY);
				_mapMinY = newMinY;
			}
		}
	}
}

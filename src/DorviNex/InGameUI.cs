/*
 * Runs the in-level HUD. It covers a start panel to tap, a top bar with collection, heart and
 * timer readouts, and a pause panel with an optional promotion panel. It also shows a rose +1
 * popup, a left-direction flag and a bullet-time clock button. Open resets the panels and counters
 * and disables touch, the start panel's LevelStartIn event turns touch back on, and its
 * LevelStartOut event starts the game and its timer. Update polls GameManager's level data every
 * frame and rewrites the readouts only when the cached values change. Pause, resume and map exits
 * go through AnimatorHelper clip events, and _pauseEndCallback holds whatever runs once PauseOut
 * completes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using FensaTra;
using DG.Tweening;

namespace DorviNex
{
    public class InGameUI : UIBase
    {
        [Header("TouchReceiver")]
        public RectTransform touchReceiver;

        [Header("TopBar")]
        public CanvasGroup topBar;
        public Text collectionTxt;
        public Text heartTxt;
        public Text timeTxt;
        public Button pauseBtn;
        public GameObject unlimitHeart;
        public GameObject limitHeart;

        [Header("PausePanel")]
        public GameObject pausePanel;
        public Button levelBtn;
        public Button levelResume;

        public Button adBtn;
        public Button closeAdBtn;

        public GameObject adPanel;

        [Header("WaitPanel")]
        public GameObject waitPanel;
        public Text nameTxt;

        [Header("Rose+1")]
        public RectTransform roseAdd;
        private AnimatorHelper _roseAnimatorHelper; 

        [Header("Left Flag")]
        public RectTransform leftFlag;
        private AnimatorHelper _leftAnimatorHelper;

        [Header("Clock Button")]
        public Button clockBtn;
        public Image clockBtnMask;

        private GameObject _clockBtnContainer;

        private AnimatorHelper _pauseAnimatorHelper;
        private AnimatorHelper _waitAnimatorHelper;

        private Localizatron _localization;

        private RectTransform _transform;

        private delegate void OnCompleteCall();
        /// <summary>
        /// Set by resume or map select and run by OnPauseOutComplete. OnPauseBtn clears it, so a
        /// choice from an earlier pause cannot fire on the next PauseOut.
        /// </summary>
        OnCompleteCall _pauseEndCallback;

        /// <summary>
        /// Cached readout values that Update compares against. Open seeds them from the level data,
        /// so on the first frame the existing collection is not counted as a new pickup.
        /// </summary>
        private int _lastCollectNum;
        private int _lastHeartNum;

		/// <summary>
		/// Last direction value sent to the left flag animator. SetLeftFlag acts only when the
		/// value changes, and Open resets it to false.
		/// </summary>
		private bool _leftFlagResult;

        [HeaderAttribute("Tutor")]
        public GameObject tutorPanel;

        [HeaderAttribute("Debug")]

        public Button winBtn;

        private Texture2D _promotionTexture;
        private string _promotionLink;

        void Awake()
        {
            _localization = HESingleton<Localizatron>.Instance;

            _transform = GetComponent<RectTransform>();

            _waitAnimatorHelper = waitPanel.GetComponent<AnimatorHelper>();
            _waitAnimatorHelper.AddCompleteEvent("LevelStartIn", OnWaitInComplete);
            _waitAnimatorHelper.AddCompleteEvent("LevelStartOut", OnWaitOutComplete);

            _pauseAnimatorHelper = pausePanel.GetComponent<AnimatorHelper>();
            _pauseAnimatorHelper.AddCompleteEvent("PauseIn", OnPauseInComplete);
            _pauseAnimatorHelper.AddCompleteEvent("PauseOut", OnPauseOutComplete);

            _roseAnimatorHelper = roseAdd.GetComponent<AnimatorHelper>();

            _leftAnimatorHelper = leftFlag.GetComponent<AnimatorHelper>();
            _leftAnimatorHelper.AddCompleteEvent("Left_out", OnLeftOutComplete);

            // The pause flow hides and restores the clock button's parent, so the whole container
            // disappears while paused.
            _clockBtnContainer = clockBtn.transform.parent.gameObject;

            // These use PointerDown triggers rather than onClick, so touch, start tap and pause
            // react on press-down rather than on release.
            CommonFunc.AddEventCallToGameObject(touchReceiver.gameObject, EventTriggerType.PointerDown, (data) =>
            {
                OnTouchScreen();
            });

            CommonFunc.AddEventCallToGameObject(waitPanel, EventTriggerType.PointerDown, (data) =>
            {
                OnWaitPanelTapped();
            });
				
            CommonFunc.AddEventCallToGameObject(pauseBtn.gameObject, EventTriggerType.PointerDown, (data) =>
            {
                OnPauseBtn();
            });

            levelBtn.onClick.AddListener(OnMapSelectBtn);
            levelResume.onClick.AddListener(OnResumeBtn);

            clockBtn.onClick.AddListener(OnClockBtn);
            adBtn.onClick.AddListener(OnAdBtn);
            closeAdBtn.onClick.AddListener(OnCloseAdBtn);

            // Caches the promotion texture and link early, so OnPauseBtn can show the ad panel at
            // once.
            Singleton<PromotionManager>.Instance.GetAppConfig((result, bundleId, linkUrl, texture) => {
                if (result == "success")
                {
                    _promotionTexture = texture;
                    _promotionLink = linkUrl;
                }
            });

            // The debug win button is hidden after every Awake.
            winBtn.gameObject.SetActive(false);
        }

        void Update()
        {
            LevelData ldata = Singleton<GameManager>.Instance.levelData;
            // There is nothing to show until GameManager has level data.
            if (ldata == null)
            {
                return;
            }

            // The shown count is saved pickups plus pickups not yet saved.
            int curCollectNum = ldata.unSavedCollectionNum + ldata.collectionNum;
            if (curCollectNum != _lastCollectNum)
            {
                // The popup plays only for a rise of exactly one. Going from 4 to 5 moves the
                // popup to the player and triggers it, while a jump from 4 to 6, or any drop, only
                // updates the text.
                if (curCollectNum == _lastCollectNum + 1)
                {
                    Vector2 screenPoint = Singleton<GameManager>.Instance.GetPlayerScreenPoint();

                    Vector2 uiPoint;
                    // Converts the player's screen point into this HUD's local space through the
                    // UI camera, so the popup appears over the player.
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(_transform, screenPoint, Singleton<UIManager>.Instance.uiCamera, out uiPoint);

                    roseAdd.anchoredPosition = uiPoint;
                    _roseAnimatorHelper.SetTrigger("play");

                }

                _lastCollectNum = curCollectNum;
                collectionTxt.text = _lastCollectNum + "/" + ldata.advisedCollectionNum;
            }

            if (ldata.curLife != _lastHeartNum)
            {
                _lastHeartNum = ldata.curLife;

                // A life count equal to Const.UnlimitHeart swaps the numeric readout for the
                // unlimited icon, and any other value shows the number.
                if (_lastHeartNum == Const.UnlimitHeart)
                {
                    unlimitHeart.SetActive(true);
                    limitHeart.SetActive(false);
                }
                else
                {
                    unlimitHeart.SetActive(false);
                    limitHeart.SetActive(true);
                    heartTxt.text = _lastHeartNum.ToString();
                }
            }

            // The timer text is rewritten every frame. It turns yellow once clearTime passes
            // advisedClearTime and stays white when the two are equal.
            timeTxt.text = CommonFunc.TransSecondToString(ldata.clearTime, false);
            timeTxt.color = (ldata.clearTime > ldata.advisedClearTime) ? Color.yellow : Color.white;

            PlayerController playerCtrl = Singleton<GameManager>.Instance.curPlayerCtrl;
            if (playerCtrl != null)
            {
                // This is called every frame, but SetLeftFlag ignores repeated values, so the
                // animator sees only changes.
                SetLeftFlag(playerCtrl.rotateDirection == DirectionType.Left);
            }
        }

        internal void OnTouchScreen()
        {
            Singleton<GameManager>.Instance.OnTouchScreen();
        }

        internal void OnWaitPanelTapped()
        {
            _waitAnimatorHelper.SetBool("Out", true);
        }

        void OnClockBtn()
        {
            // With a 0.7 cooldown and a 0.35 interval, the mask fills from 1 to 1 - 0.35/0.7 = 0.5
            // over 0.35 seconds and bullet time then ends. The mask then drains from 0.5 to 0 over
            // another 0.35 seconds before the button is disabled.
            float bulletTimeCD = 0.7f;

            float bulletTimeInterval = 0.35f;

            Singleton<GameManager>.Instance.EnterBulletTime();

            clockBtnMask.fillAmount = 1.0f;

            // The button stays non-interactable from the press onward, and in this class only Open
            // makes it interactable again through EnableClockBtn.
            clockBtn.interactable = false;

            DOTween.Sequence()
                   .Append(clockBtnMask.DOFillAmount(1.0f - (bulletTimeCD - bulletTimeInterval) / bulletTimeCD, bulletTimeCD - bulletTimeInterval).SetEase(Ease.Linear))
                   .AppendCallback(() =>
                   {
                       Singleton<GameManager>.Instance.ExitBulletTime(null);
                   })
                   .Append(clockBtnMask.DOFillAmount(0, bulletTimeInterval).SetEase(Ease.Linear))
                   .AppendCallback(DisableClockBtn);
        }

        public void OnPauseBtn()
        {
            Singleton<UIManager>.Instance.DisableUITouch();
            // The top bar stops taking raycasts while paused. Resume and the start panel's exit
            // turn them back on.
            topBar.blocksRaycasts = false;

            Singleton<GameManager>.Instance.PauseGame();
            pausePanel.SetActive(true);
            _clockBtnContainer.SetActive(false);

            _pauseEndCallback = null;

            // If no texture is cached yet, the ad panel stays hidden and only appears if the
            // request succeeds later.
            if (_promotionTexture == null)
            {
                Singleton<PromotionManager>.Instance.GetAppConfig((result, bundleId, linkUrl, texture) =>
                {
                    if (result == "success")
                    {
                        _promotionTexture = texture;
                        _promotionLink = linkUrl;

                        Singleton<DCManager>.Instance.ShowPromotionAds();
                        adPanel.SetActive(true);
                        adBtn.GetComponent<Image>().sprite = Sprite.Create(_promotionTexture, new Rect(0, 0, _promotionTexture.width, _promotionTexture.height), new Vector2(0.5f, 0.5f));
                    }
                });
                adPanel.SetActive(false);
            }
            else
            {
                // With a cached texture, the ad panel shows at once and a promotion show is logged
                // on every pause.
                Singleton<DCManager>.Instance.ShowPromotionAds();
                adPanel.SetActive(true);
                adBtn.GetComponent<Image>().sprite = Sprite.Create(_promotionTexture, new Rect(0, 0, _promotionTexture.width, _promotionTexture.height), new Vector2(0.5f, 0.5f));
            }
        }

        public void OnResumeBtn()
        {
            Singleton<UIManager>.Instance.DisableUITouch();

            // The game is not unpaused here. It resumes only when the PauseOut event runs the
            // callback below.
            _pauseAnimatorHelper.SetBool("Out", true);

            _pauseEndCallback = () =>
            {
                pausePanel.SetActive(false);
                // Restores in turn what OnPauseBtn hid or stopped: the panel, the clock container,
                // touch, the game and the top bar's raycasts.
                _clockBtnContainer.SetActive(true);

                Singleton<UIManager>.Instance.EnableUITouch();

                Singleton<GameManager>.Instance.ResumeGame();
                topBar.blocksRaycasts = true;
            };
        }

        void OnMapSelectBtn()
        {
            Singleton<UIManager>.Instance.DisableUITouch();

            // Close and the map open wait for PauseOut, so the pause panel finishes its exit
            // before the HUD closes.
            _pauseAnimatorHelper.SetBool("Out", true);

            _pauseEndCallback = () =>
            {
                Close();
                Singleton<UIManager>.Instance.Open<GameMapUI>();
            };
        }

        public void OnAdBtn()
        {
            Singleton<DCManager>.Instance.HitPromotionAds();
            Application.OpenURL(_promotionLink);
        }

        public void OnCloseAdBtn()
        {
            // Hides the panel only for this pause. OnPauseBtn shows it again next time if a
            // texture is cached.
            adPanel.SetActive(false);
        }

        public void OnWaitInComplete()
        {
            Singleton<UIManager>.Instance.EnableUITouch();
        }

        public void OnWaitOutComplete()
        {
            Singleton<UIManager>.Instance.EnableUITouch();
            topBar.blocksRaycasts = true;

            // Start sequence after the tap: hide the start panel, show the tutorial only on level
            // index 0, then mark the game STARTED and start the level timer.
            waitPanel.SetActive(false);
            if(tutorPanel != null){
                tutorPanel.SetActive( Singleton<GameManager>.Instance.curLvIndex == 0 );
            }

            Singleton<GameManager>.Instance.gameStatus = GameStatusType.STARTED;
            Singleton<GameManager>.Instance.levelData.StartTimer();
        }

        public void OnPauseInComplete()
        {
            Singleton<UIManager>.Instance.EnableUITouch();
        }

        public void OnPauseOutComplete()
        {
            if (_pauseEndCallback != null)
            {
                _pauseEndCallback();
            }
        }

        public void OnLeftOutComplete()
        {
            if (leftFlag)
            {
                leftFlag.gameObject.SetActive(false);
            }
        }

        public void DoBack()
        {
            // Back acts according to the game status. On the start panel it plays the panel's
            // exit, when paused it resumes, and while playing it pauses. Any other status does
            // nothing.
            if (Singleton<GameManager>.Instance.IsGameStatus(GameStatusType.TAP_FOR_START))
            {
                if (_waitAnimatorHelper != null)
                {
                    _waitAnimatorHelper.SetBool("Out", true);
                }

            }
            else if (Singleton<GameManager>.Instance.IsGameStatus(GameStatusType.PAUSE))
            {
                OnResumeBtn();
            }
            else if (Singleton<GameManager>.Instance.IsGameStatus(GameStatusType.STARTED))
            {
                OnPauseBtn();
            }
        }

        public override void Open()
        {
            base.Open();

            // Touch stays disabled until the start panel's LevelStartIn event calls
            // OnWaitInComplete.
            Singleton<UIManager>.Instance.DisableUITouch();
            topBar.gameObject.SetActive(true);

            pausePanel.SetActive(false);

            waitPanel.SetActive(true);

            leftFlag.gameObject.SetActive(false);

            if(tutorPanel != null){
                tutorPanel.SetActive(false);
            }

            _clockBtnContainer.SetActive(true);

            topBar.blocksRaycasts = true;

            int chapterId;
            int levelId;

            // If the level index maps to no chapter, Open stops here and leaves the level name,
            // readouts and clock button as they were.
            if(!Singleton<GameManager>.Instance.TryChapterIdByLevelIndex(Singleton<GameManager>.Instance.curLvIndex, out chapterId, out levelId)){
                return;
            }

            // Translate is given the chapter id for num1 and the level id for num2, for example 2
            // and 5 for the fifth level of chapter 2.
            nameTxt.text = _localization.Translate("game_wait_ui_level", new string[2] { "num1", "num2" }, new string[2] { chapterId.ToString(), levelId.ToString() });
            LevelData ldata = Singleton<GameManager>.Instance.levelData;

            int curCollectNum = ldata.unSavedCollectionNum + ldata.collectionNum;
            _lastCollectNum = curCollectNum;
            _lastHeartNum = ldata.curLife;

            collectionTxt.text = _lastCollectNum + "/" + ldata.advisedCollectionNum;
            if (_lastHeartNum == Const.UnlimitHeart)
            {
                unlimitHeart.SetActive(true);
                limitHeart.SetActive(false);
            }
            else
            {
                unlimitHeart.SetActive(false);
                limitHeart.SetActive(true);
                heartTxt.text = _lastHeartNum.ToString();
            }

            // False matches the flag hidden above, so the first Left direction seen in Update
            // shows the flag again.
            _leftFlagResult = false;

            //各皮肤配置不同，而这些属性在游戏中是不会改变的,所以取得时参数是false,需要时可以改
            CoatData myCoatData = Singleton<CharacterManager>.Instance.CoatDataByCharacterId(Singleton<GameManager>.Instance.playerData.characterId, false);
            // With no coat data, the clock button keeps the state it already had.
            if(myCoatData != null){
                if (myCoatData.bulletTime) {
                    ShowClockBtn();
                    EnableClockBtn();
                } else {
                    HideClockBtn();
                }
            }

            Singleton<UIManager>.Instance.DisableUITouch();
        }

        public override void Close()
        {
            base.Close();
        }

        public void ShowClockBtn()
        {
            clockBtn.gameObject.SetActive(true);
        }

        public void HideClockBtn()
        {
            clockBtn.gameObject.SetActive(false);
        }

        public void DisableClockBtn()
        {
            clockBtn.interactable = false;
            // The button's children are found by the names disable and enable, so those child
            // objects must keep these names.
            clockBtn.gameObject.transform.FindChild("disable").gameObject.SetActive(true);
            clockBtn.gameObject.transform.FindChild("enable").gameObject.SetActive(false);
        }

        public void EnableClockBtn()
        {
            clockBtn.interactable = true;
            clockBtn.gameObject.transform.FindChild("disable").gameObject.SetActive(false);
            clockBtn.gameObject.transform.FindChild("enable").gameObject.SetActive(true);
        }

	    public void SetLeftFlag(bool value){
			if (_leftFlagResult != value) {

				// Only showing happens here. Hiding waits for the Left_out clip event to call
				// OnLeftOutComplete, so the exit animation can play first.
				if(value){
					leftFlag.gameObject.SetActive(true);
				}

				if(_leftAnimatorHelper != null){
					_leftAnimatorHelper.SetBool("left",value);
				}

				_leftFlagResult = value;
			}
	    }

    }
}

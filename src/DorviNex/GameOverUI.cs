/*
 * Drives the game-over panel, which offers restart, revive, level select, a rewarded video and
 * purchases. Open picks a panel variant from the player's lives and revive history and sends it to
 * the Animator as the OverType integer. If the Animator is not yet initialized, OnInitComplete
 * applies it later. Each button stores its follow-up action in _beforeCallback and flips an
 * Animator bool. The Revive*Out clips then call OnStartOut, OnBeforeOutComplete (which runs the
 * stored action) and OnOutComplete (which closes the panel). The top energy bar opens with the
 * panel and is released when the out clip starts or on Close.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Advertisements;

namespace DorviNex
{
	public class GameOverUI : FensaTra.UIBase 
	{
		[Header("Image")]
		public Image characterImage;

		[Header("Text")]
		public Text heartTxt;

		[Header("Button")]
		public Button restartBtn;
		public Button reviveBtn;
		public Button levelSelectBtn;
		public Button shopBtn;
		public Button movieBtn;
		public Button offAdBtn;

		[Header("Heart")]
		public GameObject unlimitObj;
		public GameObject limitObj;


		/// <summary>
		/// Pending OverType chosen in Open. It is nonzero only while waiting for the Animator to
		/// finish initializing, and is reset to 0 once applied.
		/// </summary>
		private int _overType;

		private Animator _animator;
		/// <summary>
		/// Action run when an Out clip reaches its before-complete event. The button handlers set
		/// it, and each Open clears it.
		/// </summary>
		private OnBeforeCompleteCall _beforeCallback = null;
		/// <summary>
		/// Energy bar held while the panel is open. It is set to null once sent out or closed, so
		/// it is released only once.
		/// </summary>
		private EnergyTopBarUI _energyBar = null;

		delegate void OnBeforeCompleteCall();
		private void Awake()
		{
			_animator = GetComponent<Animator>();
			// Every Revive*In clip re-enables touch when it ends. Every Revive*Out clip is wired
			// to three handlers, so the energy bar leaves, the stored action runs, and the panel
			// closes.
			_animator.AddCompleteEvent(new string[] {"Revive1In", "Revive2In", "Revive3In", "Revive4In"}, "OnInComplete")
					 .AddCompleteEvent(new string[] {"Revive1Out", "Revive2Out", "Revive3Out", "Revive4Out"}, "OnOutComplete")
					 .AddCompleteEvent("Revive1Out", "OnStartOut", 1)
					 .AddCompleteEvent("Revive2Out", "OnStartOut", 1)
					 .AddCompleteEvent("Revive3Out", "OnStartOut", 1)
					 .AddCompleteEvent("Revive4Out", "OnStartOut", 1)
					 .AddCompleteEvent("Revive1Out", "OnBeforeOutComplete", -5)
					 .AddCompleteEvent("Revive2Out", "OnBeforeOutComplete", -5)
					 .AddCompleteEvent("Revive3Out", "OnBeforeOutComplete", -5)
					 .AddCompleteEvent("Revive4Out", "OnBeforeOutComplete", -5)
					 .OnInitializeComplete(OnInitComplete);

			restartBtn.onClick.AddListener(OnRestartBtn);
			reviveBtn.onClick.AddListener(OnReviveBtn);
			levelSelectBtn.onClick.AddListener(OnMapSelectBtn);
			shopBtn.onClick.AddListener(OnShopBtn);
			movieBtn.onClick.AddListener(OnMovieBtn);
			offAdBtn.onClick.AddListener(OnRemoveAdBtn);
		}

		private void OnInComplete()
		{
			FensaTra.Singleton<UIManager>.Instance.EnableUITouch();
		}

		private void OnOutComplete()
		{
			Close();
		}

		private void OnStartOut()
		{
			// Dropping the reference here keeps Close from closing a bar that is already leaving.
			if (_energyBar != null)
			{
				_energyBar.Out();
				_energyBar = null;
			}
		}

		private void OnBeforeOutComplete()
		{
			if (_beforeCallback != null)	_beforeCallback();
		}

		private void OnRestartLevel()
		{
			FensaTra.Singleton<GameManager>.Instance.LoadCurrentLevel();
		}

		private void OnRevive()
		{
			FensaTra.Singleton<GameManager>.Instance.ReviveInLevel();
		}

		private void OnOpenLevelSelect()
		{
			FensaTra.Singleton<UIManager>.Instance.Open<GameMapUI>();
		}

		private void OnRestartBtn()
		{
			FensaTra.Singleton<UIManager>.Instance.DisableUITouch();

			// Restart costs energy. The checkpoint clear, the out animation and the deferred
			// reload happen only inside UseEnergy's callback.
			if (_energyBar != null)
			{
				_energyBar.UseEnergy(restartBtn.transform, () =>
				{
					FensaTra.Singleton<GameManager>.Instance.ClearCheckPoint();

					UpdateOutValue();

					_beforeCallback = OnRestartLevel;
				});
			}
		}

		private void OnReviveBtn()
		{
			FensaTra.Singleton<UIManager>.Instance.DisableUITouch();
			FensaTra.Singleton<GameManager>.Instance.levelData.ReduceLife(1);
			// Reviving triggers the HeartReduce animation rather than Out. The count is refreshed
			// right after the life is taken, e.g. 3/5 becomes 2/5.
			UpdateHeartReduceValue();

			heartTxt.text = FensaTra.Singleton<GameManager>.Instance.levelData.curLife.ToString() + "/" + FensaTra.Singleton<GameManager>.Instance.levelData.totalLife.ToString();

			_beforeCallback = OnRevive;

			//Achievement
			FensaTra.Singleton<GameManager>.Instance.playerData.Revive();
			// Exact counts of 1, 20 and 50 unlock achievements. Below a threshold, progress is
			// reported proportionally, e.g. reviveTime 5 gives 100*5/20 = 25 for NeverQuit and
			// 100*5/50 = 10 for TrueMrRight.
			long reviveTime = FensaTra.Singleton<GameManager>.Instance.playerData.reviveTime;
			if (reviveTime == 1)
			{
				HEGameKit.ReportAchievement(Const.NotRight, 100, true);
			}
			else if (reviveTime == 20)
			{
				HEGameKit.ReportAchievement(Const.NeverQuit, 100, true);
			}
			else if (reviveTime == 50)
			{
				HEGameKit.ReportAchievement(Const.TrueMrRight, 100, true);
			}

			if (reviveTime < 20)
			{
				double neverQuitProgress = ((100f*(reviveTime))/(20)); 
				HEGameKit.ReportAchievement(Const.NeverQuit, neverQuitProgress, neverQuitProgress >= 100);
			}

			if (reviveTime < 50)
			{
				double trueMrProgress = ((100f*(reviveTime))/(50)); 
				HEGameKit.ReportAchievement(Const.TrueMrRight, trueMrProgress, trueMrProgress >= 100);
			}
		}

		private void OnMapSelectBtn()
		{
			FensaTra.Singleton<UIManager>.Instance.DisableUITouch();
			UpdateOutValue();

			_beforeCallback = OnOpenLevelSelect;
		}

		private void OnShopBtn()
		{
			FensaTra.Singleton<DCManager>.Instance.HitUnlimitRevive();
			PopPaymentWindow();
		}

		private void OnMovieBtn()
		{
			
			FensaTra.Singleton<DCManager>.Instance.HitVideoRevive();
			// Touch is re-enabled right after the video is requested. Revival follows only through
			// HandleShowResult.
			AdManager.Instance.ShowAdVideo(new ShowOptions
				{
					resultCallback = HandleShowResult
				});
			FensaTra.Singleton<UIManager>.Instance.EnableUITouch();
		}

		void HandleShowResult(ShowResult result)
		{
			switch (result)
			{
			// Only a fully watched video revives the player. Skipped or failed videos leave the
			// panel as it is.
			case ShowResult.Finished:
				FensaTra.Singleton<UIManager>.Instance.DisableUITouch();
				UpdateOutValue();
				_beforeCallback = OnRevive;
				break;
			case ShowResult.Skipped:
				break;
			case ShowResult.Failed:
				break;
			}
		}

		private void OnRemoveAdBtn()
		{
			FensaTra.Singleton<DCManager>.Instance.HitUnlimitRevive();
			PopPaymentWindow();
		}


		/// <summary>
		/// Both the shop and remove-ads buttons land here. OnPaymentComplete runs when the buy
		/// window invokes its callback.
		/// </summary>
		private void PopPaymentWindow()
		{
			WindowUtil.PopBuyGameWindow(() =>
			{
				OnPaymentComplete();
			});
		}

		private void OnPaymentComplete()
		{
			// A purchase removes ads, lifts the life limit and refills all lives, then leaves
			// through the revive path.
			FensaTra.Singleton<DCManager>.Instance.BuyUnlimitRevive();

			FensaTra.Singleton<UIManager>.Instance.DisableUITouch();
			FensaTra.Singleton<GameManager>.Instance.playerData.BuyAdsRemoveAndLiveUnlimit();
			FensaTra.Singleton<GameManager>.Instance.levelData.RecoverAllLife();

			UpdateOutValue();

			_beforeCallback = OnRevive;
		}

		private void OnInitComplete()
		{
			// Applies an OverType that Open could not push because the Animator was still
			// initializing.
			if (_overType > 0)
			{
				UpdateOverTypeValue(_overType);
				_overType = 0;
			}
		}

		public override void Open()
		{
			base.Open();
			FensaTra.Singleton<UIManager>.Instance.DisableUITouch();
			// Clearing the pending action prevents a choice from a previous opening from running.
			_beforeCallback = null;
			_overType = 0;

			int heart = FensaTra.Singleton<GameManager>.Instance.levelData.curLife;

			if (FensaTra.Singleton<GameManager>.Instance.levelData.totalLife == Const.UnlimitHeart)
			{
				unlimitObj.SetActive(true);
				limitObj.SetActive(false);
			}
			else
			{
				unlimitObj.SetActive(false);
				limitObj.SetActive(true);
			}

			heartTxt.text = heart.ToString() + "/" + FensaTra.Singleton<GameManager>.Instance.levelData.totalLife;



			int characterId = FensaTra.Singleton<GameManager>.Instance.playerData.characterId;
			CoatData coat = FensaTra.Singleton<CharacterManager>.Instance.CoatDataByCharacterId(characterId);

			characterImage.sprite = coat.icon;

			// OverType 1 means no lives left. 3 means lives remain and the player has never
			// revived. 2 means lives remain after earlier revives, e.g. 2 hearts with reviveTime 4
			// gives 2.
			if (heart == 0)
			{
				_overType = 1;
			}
			else if (FensaTra.Singleton<GameManager>.Instance.playerData.reviveTime == 0)
			{
				_overType = 3;
			}
			else
			{
				_overType = 2;
			}

			if (_animator.isInitialized)
			{
				UpdateOverTypeValue(_overType);
				_overType = 0;
			}

			_energyBar = FensaTra.Singleton<UIManager>.Instance.FindUI<EnergyTopBarUI>();
			_energyBar.energyBarType = EnergyBarType.TopCenter;
			_energyBar.Open();

			CheckAd();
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

		/// <summary>
		/// An interstitial shows only when every guard passes: not the out-of-lives variant, ads
		/// not removed, no recording in progress, enough levels passed, the death counter says an
		/// ad is due, the level has revives, and an interstitial is loaded. The counter is reset
		/// only when the ad is actually shown.
		/// </summary>
		private void CheckAd() 
		{
			if (_animator.GetInteger("OverType") == 1)
			{
				return;
			}

			if (FensaTra.Singleton<GameManager>.Instance.playerData.isAdsRemoved)
			{
				return;
			}

			if (FensaTra.Singleton<RecordManager>.Instance.inRecording)
			{
				return;
			}

			int qty = FensaTra.Singleton<GameManager>.Instance.playerData.PassedLevelQty();
			if (qty < Const.AdMapQtyCondition)
			{
				return;
			}

			if ( ! FensaTra.Singleton<GameManager>.Instance.playerData.IsDeathBeforeAdZero())
			{
				return;
			}

			if (FensaTra.Singleton<GameManager>.Instance.levelData.reviveTime == 0)
			{
				return;
			}

			if ( ! AdManager.Instance.IsInterstitialReady())
			{
				return;
			}
			FensaTra.Singleton<GameManager>.Instance.playerData.ResetDeathBeforeAd();
			AdManager.Instance.ShowInterstitial();
		}

		private void UpdateOverTypeValue(int value)
		{
			// The out-of-lives variant falls back to OverType 4 when no rewarded video is loaded.
			// This way the video variant is used only when a video is ready.
			if (value == 1) 
			{
				if (AdManager.Instance.IsVideoReady()) 
				{
					FensaTra.Singleton<DCManager>.Instance.ShowVideoAdsBtn();
				}
				else 
				{
					value = 4;
				}
			}

			_animator.SetInteger("OverType", value);
		}

		/// <summary>
		/// Setting Out starts the Revive*Out clip, whose events run _beforeCallback and then Close.
		/// </summary>
		private void UpdateOutValue()
		{
			_animator.SetBool("Out", true);
		}

		private void UpdateHeartReduceValue()
		{
			_animator.SetBool("HeartReduce", true);
		}
	}
}

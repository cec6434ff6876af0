/*
 * Runs the in-game settings page. Awake hooks three events on the Animator and wires every button
 * and toggle. Open disables UI touch, syncs the toggles with SoundManager and refreshes the
 * remove-ads button, and the end of the SettingIn clip enables touch again. Buttons that leave the
 * page go through OutWithCallback, which blocks touch, plays the Out animation and stores a
 * callback that runs from an event near the end of SettingOut; the clip's end then closes the
 * page. Payment and restore results update purchases only on "Success" and then refresh the
 * remove-ads button.
 */
namespace DorviNex
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using FensaTra;
    using UnityEngine.SocialPlatforms;
    using UnityEngine.SceneManagement;

    /// <summary>
    /// 游戏中的设置页面
    /// </summary>
    public class SettingUI : UIBase
    {
        #region 编辑器属性

        [Header("Buttons")]
        /// <summary>
        /// 返回地图页面按钮
        /// </summary>
        public Button homeBtn;

        /// <summary>
        /// IAP恢复按钮
        /// </summary>
        public Button iapBtn;

        /// <summary>
        /// 声音开关
        /// </summary>
        public Toggle soundBtn;

        /// <summary>
        /// 音乐开关
        /// </summary>
        public Toggle musicBtn;

        /// <summary>
        /// 进入广告页面
        /// </summary>
        public Button movieBtn;

        /// <summary>
        /// 广告去除按钮
        /// </summary>
        public Button removeAdsBtn;

        /// <summary>
        /// 评分按钮
        /// </summary>
        public Button rateBtn;

        /// <summary>
        /// 制作组按钮
        /// </summary>
        public Button staffBtn;

        public Button achieveBtn;

        [Header("Debug")]
        /// <summary>
        /// 清除当前所有关卡
        /// </summary>
        public Button clearAllBtn;

        /// <summary>
        /// 清除下一关之后的所有关卡
        /// </summary>
        public Button deleteAllBtn;

        

        #endregion

        #region 私有成员
        /// <summary>
        /// Animator
        /// </summary>
        private Animator _animator;

        /// <summary>
        /// OutWithCallback sets this and OnBeforeOutComplete runs it. Open resets it to null so a
        /// callback from an earlier visit is not reused.
        /// </summary>
        private OnBeforeOutCompleteCall _callback;

        /// <summary>
        /// Kept so OnPaymentComplete can close the same payment window whose OK button started the
        /// purchase.
        /// </summary>
        private OkWindow _paymentWindow;

        #endregion

        #region 生命周期
        /// <summary>
        /// Caches the animator, hooks animation events and button listeners, and hides the debug
        /// buttons so they never show on this page.
        /// </summary>
        private void Awake()
        {
            _animator = GetComponent<Animator>();

            // OnBeforeOutComplete is registered on SettingOut with offset -5, against
            // OnOutComplete's 0, so the stored callback opens the next page ahead of Close.
            _animator.AddCompleteEvent("SettingIn", "OnInComplete", 0)
                .AddCompleteEvent("SettingOut", "OnOutComplete", 0)
                .AddCompleteEvent("SettingOut", "OnBeforeOutComplete", -5);

            homeBtn.onClick.AddListener(OnHomeBtn);
            iapBtn.onClick.AddListener(OnIapBtn);
            movieBtn.onClick.AddListener(OnMovieBtn);
            removeAdsBtn.onClick.AddListener(OnRemoveAdsBtn);
            rateBtn.onClick.AddListener(OnRateBtn);
            staffBtn.onClick.AddListener(OnStaffBtn);
            achieveBtn.onClick.AddListener(OnAchieveBtn);

            soundBtn.onValueChanged.AddListener(OnSoundBtn);
            musicBtn.onValueChanged.AddListener(OnMusicBtn);

            // Both debug buttons are hidden here and never shown again in this class.
            clearAllBtn.gameObject.SetActive(false);
            deleteAllBtn.gameObject.SetActive(false);
        }

        private void OnInComplete()
        {
            Singleton<UIManager>.Instance.EnableUITouch();
        }

        private void OnOutComplete()
        {
            Close();
        }

        /// <summary>
        /// Runs nothing when _callback is null, as it is right after Open.
        /// </summary>
        private void OnBeforeOutComplete()
        {
            if (_callback != null)
            {
                _callback.Invoke();
            }
        }
        #endregion

        #region OnBtn

        /// <summary>
        /// 返回主页面按钮被按中
        /// </summary>
        private void OnHomeBtn()
        {
            // Opening HomeUI waits for the OnBeforeOutComplete event instead of happening on the
            // tap.
            OutWithCallback(() =>
            {
                Singleton<UIManager>.Instance.Open<HomeUI>();
            });
        }

        private void OnRemoveAdsBtn()
        {
            // The as-cast yields null if the popped window is not an OkWindow.
            _paymentWindow = Singleton<UIManager>.Instance.PopWindow(UIWindow.Payment) as OkWindow;
            _paymentWindow.okBtnOnClick = OnConfirmPayment;
        }
        private void OnConfirmPayment()
        {
            // OnPaymentComplete receives the result; any message other than "Success" leaves the
            // window open and touch unchanged.
            Singleton<PaymentManager>.Instance.RequestPayment(PurchaseHelper.RemoveAdsPurchaseKey(),
               OnPaymentComplete);
        }
        private void OnIapBtn()
        {
            Singleton<PaymentManager>.Instance.RestoreIAP((OnRestoreIAPComplete));
        }
        private void OnRestoreIAPComplete(string identifier, string message)
        {
            // Only an exact, case-sensitive "Success" restores the item.
            if ("Success".Equals(message))
            {
                PurchaseHelper.RestorePurchasedItem(identifier);
                //快速刷新所有的按钮
                RefreshPurchaseBtn();
            }
        }
        private void OnPaymentComplete(string identifier, string message)
        {
            if (message == "Success")
            {
                // On success the window closes and touch is enabled here. Then the purchase is
                // written to player data and RefreshPurchaseBtn disables the remove-ads button.
                _paymentWindow.Close();
                Singleton<UIManager>.Instance.EnableUITouch();
                Singleton<GameManager>.Instance.playerData.BuyAdsRemoveAndLiveUnlimit();
                RefreshPurchaseBtn();
            }
        }

        private void OnMovieBtn()
        {
            OutWithCallback(() =>
            {
                Singleton<UIManager>.Instance.Open<MovieUI>();
            });
        }

        private void OnRateBtn()
        {
            Singleton<DCManager>.Instance.HitRateInSetting();
            WindowUtil.PopRateWindow();
        }

        /// <summary>
        /// 制作组按钮被按中
        /// </summary>
        private void OnStaffBtn()
        {
            var popWin = Singleton<UIManager>.Instance.PopWindow(UIWindow.Staff) as MultiBtnWindow;
            // Each button follows the game's page; Back closes the window.
            popWin.multiBtnOnClick = (int index) =>
            {
                // Indexes 0, 1 and 2 record separate DCManager hits. Any index, including one
                // outside that range, then calls FollowMainPage.
                switch (index)
                {
                    case 0:
                        Singleton<DCManager>.Instance.HitWeiboInStaff();
                        break;
                    case 1:
                        Singleton<DCManager>.Instance.HitFacebookInStaff();
                        break;
                    case 2:
                        Singleton<DCManager>.Instance.HitTwitterInStaff();
                        break;
                }
                Singleton<ShareManager>.Instance.FollowMainPage();
            };
        }

        private void OnAchieveBtn()
        {
            HEGameKit.ShowAchievements();
        }

        /// <summary>
        /// 声音开关
        /// </summary>
        private void OnSoundBtn(bool value)
        {
            Singleton<SoundManager>.Instance.isSoundEnable = value;
        }

        /// <summary>
        /// 音乐开关
        /// </summary>
        private void OnMusicBtn(bool value)
        {
            Singleton<SoundManager>.Instance.isMusicEnable = value;

            // Music restarts only when it is switched on; switching it off only clears the flag
            // here.
            if (value)
            {
                Singleton<SoundManager>.Instance.PlayMusic(MusicType.UI, true);
            }
        }

        #endregion

        #region Open/Close

        public override void Open()
        {
            base.Open();
            Singleton<UIManager>.Instance.RemainDefaultBackground(BackType.Default);
            Singleton<UIManager>.Instance.DisableUITouch();
            _callback = null;
            // Setting isOn raises onValueChanged when the value changes, which writes the same
            // value back to SoundManager.
            soundBtn.isOn = Singleton<SoundManager>.Instance.isSoundEnable;
            musicBtn.isOn = Singleton<SoundManager>.Instance.isMusicEnable;
            RefreshPurchaseBtn();
        }

        public override void Close()
        {
            // This releases the background that Open set up with RemainDefaultBackground.
            Singleton<UIManager>.Instance.ReleaseUseDefaultBackground();
            base.Close();
        }

        private delegate void OnBeforeOutCompleteCall();

        private void Out()
        {
            _animator.SetBool("Out", true);
        }

        private void OutWithCallback(OnBeforeOutCompleteCall call)
        {
            Singleton<UIManager>.Instance.DisableUITouch();
            Out();
            // The callback is stored after Out starts, but OnBeforeOutComplete comes from a later
            // animation event, so it still sees this value.
            _callback = call;
        }
        
        /// <summary>
        /// 刷新购买按钮状态
        /// </summary>
        private void RefreshPurchaseBtn()
        {
            var purchaseRemoveAdsBtn = removeAdsBtn.GetComponent<Button>();
            if (purchaseRemoveAdsBtn != null)
            {
                // For example, isPurchased true makes the button non-interactable.
                purchaseRemoveAdsBtn.interactable = !Singleton<GameManager>.Instance.playerData.isPurchased;
            }
        }
        #endregion
    }
}

/*
 * Runs the home screen: it wires the buttons in Awake, shows the promotion button once the
 * promotion config reports success, and drives screen changes through animator clip events. Open
 * disables UI touch and clears the pending action, and the HomeIn event turns touch back on and
 * runs inCompleteCallback once. The level and settings buttons disable touch, set the animator's
 * NextPanel flag and store the next screen's action in _callback. OnBeforeOutComplete runs that
 * action from a HomeOut event, while OnOutComplete closes this screen and runs outCompleteCallback
 * once. SnowUI opens and closes together with this screen.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using FensaTra;

namespace DorviNex
{
    public class HomeUI : UIBase
    {
        public Button levelBtn;
        public Button settingBtn;
        public Button heBtn;
        public Button shareBtn;
        public Button promotionBtn;

        private delegate void OnBeforeOutCompleteCall();

        public System.Action inCompleteCallback;
        public System.Action outCompleteCallback;

        private Animator _animator;
        private Texture2D _promotionTexture;
        private string _promotionLink;

        /// <summary>
        /// Action chosen by the last level or settings press. It is not cleared after it runs, so
        /// Open resets it to null to keep an earlier choice from firing on a later HomeOut event.
        /// </summary>
        private OnBeforeOutCompleteCall _callback;

        private void OnTestBtn()
        {

        }

        private void Awake()
        {
            _animator = GetComponent<Animator>();

            // The handlers are passed by name as strings, so the compiler does not check them
            // against the methods below. Keep these names in step with OnInComplete, OnOutComplete
            // and OnBeforeOutComplete.
            _animator.AddCompleteEvent("HomeIn", "OnInComplete");
            _animator.AddCompleteEvent("HomeOut", "OnOutComplete");
            _animator.AddCompleteEvent("HomeOut", "OnBeforeOutComplete", -5);

            if (levelBtn)
            {
                levelBtn.onClick.AddListener(OnEnterBtn);
            }

            if (settingBtn)
            {
                settingBtn.onClick.AddListener(OnSettingBtn);
            }

            if (heBtn)
            {
                heBtn.onClick.AddListener(OnHeBtn);
            }

            if (shareBtn)
            {
                shareBtn.onClick.AddListener(OnShareBtn);
            }

            if (promotionBtn)
            {
                promotionBtn.onClick.AddListener(OnPromotionBtn);
                promotionBtn.gameObject.SetActive(false);
            }

            // The promotion button stays hidden until the config reports "success".
            Singleton<PromotionManager>.Instance.GetAppConfig((result,bundleId,linkUrl,texture)=> {
                if (result == "success")
                {
                    // The texture and link are kept for OnPromotionBtn, which builds the window's
                    // Ok sprite from the texture and opens the link when Ok is pressed.
                    _promotionTexture = texture;
                    _promotionLink = linkUrl;
                    if (promotionBtn)
                    {
                        promotionBtn.gameObject.SetActive(true);
                    }
                }

            });

        }

        private void OnPromotionBtn()
        {
            Singleton<DCManager>.Instance.ShowPromotionAds();

            // The Promotion window must be an OkWindow, since the as cast gives null for any other
            // type and the callbacks below are set on the result.
            var window = Singleton<UIManager>.Instance.PopWindow(UIWindow.Promotion) as OkWindow;
            // Ok opens the promoted app's link; both buttons turn touch back on and close the window.
            window.okBtnOnClick = () =>
            {
                Singleton<DCManager>.Instance.HitPromotionAds();
                Application.OpenURL(_promotionLink);
                Singleton<UIManager>.Instance.EnableUITouch();
                window.Close();
            };
            window.cancelBtnOnClick = () =>
            {
                Singleton<UIManager>.Instance.EnableUITouch();
                window.Close();
            };
            // The sprite covers the whole texture with a centred pivot (0.5, 0.5), so the Ok
            // button shows the promotion image itself.
            window.okBtn.GetComponent<Image>().sprite = Sprite.Create(_promotionTexture, new Rect(0,0,_promotionTexture.width,_promotionTexture.height), new Vector2(0.5f, 0.5f));
            Singleton<UIManager>.Instance.DisableUITouch();

            // The button hides after one press, and this class shows it again only from the config
            // callback in Awake.
            promotionBtn.gameObject.SetActive(false);
        }

        private void OnEnterBtn()
        {
            Singleton<UIManager>.Instance.DisableUITouch();
            // The map screen is not opened here. The stored action runs only when
            // OnBeforeOutComplete fires from the HomeOut clip.
            UpdateOutValue();

            _callback = OnOpenSelectLevel;
        }

        private void OnSettingBtn()
        {
            Singleton<UIManager>.Instance.DisableUITouch();
            UpdateOutValue();

            // The settings hit is recorded when the exit event runs this action, not at the moment
            // of the press.
            _callback = () =>
            {
                Singleton<DCManager>.Instance.HitSettingsBtn();
                Singleton<UIManager>.Instance.Open<SettingUI>();
            };
        }   

        private void OnShareBtn()
        {
            Singleton<DCManager>.Instance.HitShareInHome();
            Singleton<ShareManager>.Instance.ShareImage(ShareImageType.Character);
        }

        private void OnHeBtn()
        { 
        }

        void OnInComplete()
        {
            Singleton<UIManager>.Instance.EnableUITouch();
 
            // The callback runs once and is then cleared, so a caller must set it again before
            // each HomeIn completion it wants to hear about.
            if (inCompleteCallback!=null)
            {
                inCompleteCallback();
                inCompleteCallback = null;
            }
        }

        void OnOutComplete()
        {
            // Close runs first and closes SnowUI, then the one-shot outCompleteCallback runs.
            Close();

            if (outCompleteCallback!=null)
            {
                outCompleteCallback();
                outCompleteCallback = null;
            }
        }

        private void OnBeforeOutComplete()
        {
            // Does nothing if no button has stored an action since the last Open.
            if (_callback!=null)
            {
                _callback();
            }
        }

        void OnOpenSelectLevel()
        {
            Singleton<UIManager>.Instance.Open<GameMapUI>();
        }

        public override void Open()
        {
            base.Open();
            Singleton<UIManager>.Instance.Open<SnowUI>();

            // Touch stays disabled from here until the HomeIn event calls OnInComplete.
            _callback = null;
           
            Singleton<UIManager>.Instance.DisableUITouch();
        }

        public override void Close()
        {
            base.Close();
            Singleton<UIManager>.Instance.Close<SnowUI>();
        }

        void UpdateOutValue()
        {
            _animator.SetBool("NextPanel", true);
        }

    }
}

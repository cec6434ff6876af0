/*
 * Confirmation window with optional OK and cancel buttons plus extra images, texts, inputs and
 * containers that helper code fills in. Button listeners are bound only in OnInComplete, after the
 * in-animation or one frame after Open, and are removed in OnOutComplete. A callback assigned
 * after binding has no effect until the window is opened again.
 */
using FensaTra;
using UnityEngine;
using UnityEngine.UI;

namespace DorviNex
{
    public class OkWindow : WindowBase
    {
        public Button okBtn;
        public OkWindowCallBack okBtnOnClick;
        public Button cancelBtn;
        public OkWindowCallBack cancelBtnOnClick;

        public GameObject[] containers;

        public Image[] images;

        public Text[] texts;

        public InputField[] inputs;

        public string animationInName;
        public string animationOutName;

        public delegate void OkWindowCallBack();

        private Animator _animator;
        void Awake()
        {
            _animator = GetComponent<Animator>();
            if (!string.IsNullOrEmpty(animationInName))
            {
                _animator.AddCompleteEvent(animationInName, "OnInComplete");
            }
            if (!string.IsNullOrEmpty(animationOutName))
            {
                _animator.AddCompleteEvent(animationOutName, "OnOutComplete");
            }
        }

        internal void OnInComplete()
        {
            if (okBtn != null)
            {
                if (okBtnOnClick != null)
                {
                    // The delegate that okBtnOnClick holds at this moment is the one bound;
                    // reassigning the field later does not change the listener.
                    okBtn.onClick.AddListener(okBtnOnClick.Invoke);
                }
                else
                {
                    // With no callback set, the button simply closes the window.
                    okBtn.onClick.AddListener(Close);
                }

                
            }

            if (cancelBtn != null)
            {
                if (cancelBtnOnClick != null)
                {
                    cancelBtn.onClick.AddListener(cancelBtnOnClick.Invoke);
                }
                else
                {
                    cancelBtn.onClick.AddListener(Close);
                }
            }
            Singleton<UIManager>.Instance.EnableUITouch();
        }

        internal void OnOutComplete()
        {
            // Removing all listeners means the next open binds fresh callbacks instead of adding
            // to old ones.
            base.Close();
            if (okBtn != null)
            {
                okBtn.onClick.RemoveAllListeners();
            }

            if (cancelBtn != null)
            {
                cancelBtn.onClick.RemoveAllListeners();
            }
        }

        /// <summary>
        /// Touch stays disabled during the in animation; OnInComplete turns it back on and binds
        /// the buttons.
        /// </summary>
        public override void Open()
        {
            base.Open();
            if (!string.IsNullOrEmpty(animationInName))
            {
                Singleton<UIManager>.Instance.DisableUITouch();
            }
            else
            {
                // Next frame, once the caller of PopWindow has set the callbacks.
                Invoke("OnInComplete", 0f);
            }
        }

        public override void Close()
        {
            if (!string.IsNullOrEmpty(animationOutName))
            {
                Singleton<UIManager>.Instance.DisableUITouch();
                // Setting the animator's "Out" flag starts the out-animation; OnOutComplete then
                // finishes the close.
                _animator.SetBool("Out",true);
                
            }
            else
            {
                OnOutComplete();
            }
        }
    }
}

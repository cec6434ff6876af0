/*
 * Dialog whose buttons are wired only once its in-animation has finished; if no in-animation is
 * named, they are wired at once. Open and Close disable UI touch while an animation plays.
 * OnInComplete adds the click listeners and turns touch back on, and OnOutComplete closes the base
 * window and removes every listener, so listeners do not pile up across reopenings.
 */
using System.Collections.Generic;
using FensaTra;
using UnityEngine;
using UnityEngine.UI;


namespace DorviNex
{
    /// <summary>
    /// Dialog with several buttons reporting the clicked button's index through multiBtnOnClick.
    /// </summary>
    public class MultiBtnWindow : WindowBase
    {
        public List<Button> buttonList; 
        public List<Text> textList; 
        public string animationInName;
        public string animationOutName;

        /// <summary>
        /// Read when a button is clicked rather than when listeners are added, so callers can set
        /// it after PopWindow.
        /// </summary>
        public MultiBtnWindowCallBack multiBtnOnClick;

        private Animator _animator;

        public delegate void MultiBtnWindowCallBack(int buttonIndex);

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

        void OnInComplete()
        {
            if (buttonList != null)
            {
                foreach (Button btn in buttonList)
                {
                    AddListener(btn);
                }
            }
            Singleton<UIManager>.Instance.EnableUITouch();
        }

        void AddListener(Button btn)
        {
            btn.onClick.AddListener(() =>
            {
                // The index is looked up at click time. A button listed twice reports its first
                // position.
                int buttonIndex = buttonList.IndexOf(btn);
                if (multiBtnOnClick != null)
                {
                    multiBtnOnClick(buttonIndex);
                }
            });
        }

        void OnOutComplete()
        {
            base.Close();
            foreach (Button btn in buttonList)
            {
                btn.onClick.RemoveAllListeners();
            }
        }

        public override void Open()
        {
            base.Open();
            if (!string.IsNullOrEmpty(animationInName))
            {
                // Touch stays off until the in-animation completion event runs OnInComplete.
                Singleton<UIManager>.Instance.DisableUITouch();
            }
            else
            {
                OnInComplete();
            }
        }

        public override void Close()
        {
            if (!string.IsNullOrEmpty(animationOutName))
            {
                Singleton<UIManager>.Instance.DisableUITouch();
                // Setting the animator's "Out" flag starts the out-animation, whose completion
                // runs OnOutComplete.
                _animator.SetBool("Out",true);
                
            }
            else
            {
                OnOutComplete();
            }
        }
    }
}

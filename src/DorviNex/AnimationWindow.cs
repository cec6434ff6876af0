/*
 * Plays an Animator clip in a window that blocks UI touch while open and closes itself when the
 * clip named animationName ends. Awake hooks animation events by method name. When beforeFrame is
 * positive, an earlier event restores touch and runs the end callback; otherwise Close does both.
 * The callback set by SetAnimationEndCallback is cleared after it runs and again on every Close,
 * so it fires at most once per setting.
 */
namespace DorviNex
{
    using FensaTra;
    using UnityEngine;

    public class AnimationWindow : WindowBase
    {
        /// <summary>
        /// 用于占位,很重要
        /// </summary>
        public string animationName;
        /// <summary>
        /// A positive value hooks an extra event at offset -beforeFrame from the clip end (e.g. 5
        /// gives -5), and touch restore and the callback move there; zero or negative leaves them
        /// to Close.
        /// </summary>
        public int beforeFrame;

        public delegate void OnAnimationEndCallback();

        private Animator _animator;
        
        private OnAnimationEndCallback _animationEndCallback;

        #region 生命周期
        private void Awake()
        {
            _animator = GetComponent<Animator>();

            if (!string.IsNullOrEmpty(animationName))
            {
                if (beforeFrame > 0)
                {
                    _animator.AddCompleteEvent(animationName,
               "OnAnimationBeforeComplete", -beforeFrame);
                }
                _animator.AddCompleteEvent(animationName,
               "OnAnimationComplete", 0);
            }
        }

        #endregion

        #region 动画方回调
        private void OnAnimationBeforeComplete()
        {
            if (beforeFrame > 0)
            {
                Singleton<UIManager>.Instance.EnableUITouch();
                if (_animationEndCallback != null)
                {
                    _animationEndCallback.Invoke();
                    ClearAllAnimationEndCallback();
                }
            }
        }

        private void OnAnimationComplete()
        {
            Close();
        }
        #endregion

        #region Animation回调部分

        public override void Open()
        {
            base.Open();
            Singleton<UIManager>.Instance.DisableUITouch();
        }

        public override void Close()
        {
            // This is the complement of the check in OnAnimationBeforeComplete, so when
            // beforeFrame is positive Close leaves touch and the callback alone.
            if (beforeFrame <= 0)
            {
                Singleton<UIManager>.Instance.EnableUITouch();
                if (_animationEndCallback != null)
                {
                    _animationEndCallback.Invoke();
                    ClearAllAnimationEndCallback();
                }
            }
            base.Close();
            ClearAllAnimationEndCallback();
        }

        #endregion

        #region 其他方法
        public void SetAnimationEndCallback(OnAnimationEndCallback callback)
        {
            _animationEndCallback = callback;
        }

        public void ClearAllAnimationEndCallback()
        {
            _animationEndCallback = null;
        }

        /// <summary>
        /// 播放指定音效
        /// </summary>
        /// <param name="soundId"></param>
        public void PlaySound(int soundId)
        {
            Singleton<SoundManager>.Instance.PlaySound((SoundType)soundId);
        }
        #endregion

    }
}

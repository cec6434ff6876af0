/*
 * Drives one chapter slot on the map. InitBoard caches the animator helpers, texts and button from
 * the tall and short chapter UI and the lock object; texts, button and tall-animator updates go
 * through those caches and are skipped while they are null. ResetAll reads the player's total
 * stars and unlock progress from GameManager, fills the texts, and picks one of four
 * ChapterBoardType states, each setting an animator integer and the visibility of the short board,
 * lock and button. PlayUnlock triggers the Out animations, and when the tall animator's
 * MapAnimBiaogan1 clip ends, OnUnlockAnimationEnd switches the slot to Enable and fires a one-shot
 * callback.
 */
namespace DorviNex
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using FensaTra;
    using UnityEngine.Events;

    /// <summary>
    /// 章节页面管理类
    /// </summary>
    [Serializable]
    public class ChapterBoard
    {
        /// <summary>
        /// 章节ID
        /// </summary>
        [SerializeField, ReadOnlyInInspector]
        private int _chapterId;

        #region 编辑器属性

        [Header("Elements")]

        /// <summary>
        /// 带锁（关卡进度）的章节UI
        /// </summary>
        public ChapterTall chapterTall;

        /// <summary>
        /// 不带锁的章节UI
        /// </summary>
        public ChapterShort chapterShort;

        /// <summary>
        /// 锁LBA
        /// </summary>
        public GameObject chapterLock;

        public RectTransform lockPos;

        #endregion

        #region 事件系统

        /// <summary>
        /// 点击事件
        /// </summary>
        public delegate void OnClicked(int chapterId);

        /// <summary>
        /// UI动画播放完成触发的回调事件
        /// </summary>
        public delegate void OutAnimationEnd();

        /// <summary>
        /// Multicast click handlers. ResetAll sets this to null before adding its onClick argument,
        /// so each refresh replaces listeners from earlier refreshes.
        /// </summary>
        private OnClicked _callback;

        /// <summary>
        /// 刷新时播放动画完成触发回调
        /// </summary>
        private OutAnimationEnd _outAnimationCallback;

        #endregion

        #region 私有成员

        /// <summary>
        /// 据章节进度那个UI所挂载的AnimatorHelper
        /// </summary>
        private AnimatorHelper _tallAnimator;

        /// <summary>
        /// 不带锁章节UI动画
        /// </summary>
        private AnimatorHelper _shortAnimator;

        /// <summary>
        /// 锁动画
        /// </summary>
        private AnimatorHelper _lockAnimator;

        /// <summary>
        /// 章节显示文字
        /// </summary>
        private Text[] _chapterTxt;

        /// <summary>
        /// 星级显示文字
        /// </summary>
        private Text[] _starTxt;

        /// <summary>
        /// 可点击的按钮
        /// </summary>
        private Button _button;

        /// <summary>
        /// 章节状态
        /// </summary>
        private ChapterBoardType _boardType;
        #endregion

        #region Public 方法

        public int chapterId
        {
            get { return _chapterId; }
        }

        public ChapterBoardType boardType
        {
            get { return _boardType; }
        }

        /// <summary>
        /// 初始化章节UI插槽
        /// </summary>
        public void InitBoard()
        {
            if (chapterTall != null)
            {
                _tallAnimator = chapterTall.animatorHelper;
                _chapterTxt = chapterTall.chapterTxt;
                _starTxt = chapterTall.starTxt;
                _button = chapterTall.button;
                if (_button != null)
                {
                    _button.onClick.AddListener(OnButtonClicked);
                }

                if (_tallAnimator != null)
                {
                    // OnUnlockAnimationEnd is hooked to the end of MapAnimBiaogan1. Apart from
                    // ResetAll, it is the only place that moves the slot to Enable.
                    _tallAnimator.AddCompleteEvent("MapAnimBiaogan1",
                        OnUnlockAnimationEnd);
                }
            }

            if (chapterShort != null)
            {
                _shortAnimator = chapterShort.animatorHelper;
            }

            if (chapterLock != null)
            {
                _lockAnimator = chapterLock.GetComponent<AnimatorHelper>();
            }
        }

        /// <summary>
        /// 刷新UI插槽状态
        /// </summary>
        public void ResetAll(OnClicked onClick = null)
        {
            //当前星星
            var starNow = Singleton<GameManager>.Instance.playerData.AllStar();
            // This is the star count the chapter requires. It is shown in the star texts and
            // compared with starNow below.
            var starNeed = Singleton<GameManager>.Instance.StarNeedByChapterId(chapterId);

            if (_chapterTxt != null)
            {
                foreach (var txt in _chapterTxt)
                {
                    //不需要减一，层次
                    txt.text = chapterId.ToString();
                }
            }

            if (_starTxt != null)
            {
                foreach (var txt in _starTxt)
                {
                    txt.text = starNeed.ToString();
                }
            }
            
            //已经解锁
            if (Singleton<GameManager>.Instance.playerData.HasChapterUnlocked(chapterId))
            {
                _boardType = ChapterBoardType.Enable;
                // Values passed to the ChapterTallType parameter are 1 for Disable, 2 for Enable,
                // 3 for WaitForStar and 4 for WaitToUnlock.
                UpdateTallAnimationType(2);
                UpdateShortBoardVisible(false);
                UpdateLockBoardVisible(false);
                // An unlocked slot hides its button, so clicks can only come from the two waiting
                // states.
                UpdateButtonEnabled(false);
            }
            else
            {
                // This is the index of the level just before this chapter's first level; e.g. a
                // first level of 16 gives 15.
                var lastLevelIndex = Singleton<GameManager>.Instance.FirstLevelIndexInChapter(chapterId) - 1;
                //章节最后一个通关
                if (Singleton<GameManager>.Instance.playerData.HasLevelPassed(lastLevelIndex))
                {
                    // Enough stars give WaitToUnlock: e.g. with 30 needed, starNow 30 gives
                    // WaitToUnlock and 29 gives WaitForStar.
                    if (Singleton<GameManager>.Instance.StarNeedByChapterId(chapterId) <= starNow)
                    {
                        _boardType = ChapterBoardType.WaitToUnlock;
                        UpdateTallAnimationType(4);
                        UpdateShortBoardVisible(true);
                        UpdateLockBoardVisible(true);
                        UpdateButtonEnabled(true);
                    }
                    else
                    {
                        _boardType = ChapterBoardType.WaitForStar;
                        UpdateTallAnimationType(3);
                        UpdateShortBoardVisible(true);
                        UpdateLockBoardVisible(true);
                        UpdateButtonEnabled(true);
                    }
                }
                else
                {
                    // When the level before this chapter is not passed, the slot is locked and its
                    // button is hidden, so it cannot be clicked.
                    _boardType = ChapterBoardType.Disable;
                    UpdateTallAnimationType(1);
                    UpdateShortBoardVisible(true);
                    UpdateLockBoardVisible(true);
                    UpdateButtonEnabled(false);
                }
            }

            // Clearing first makes ResetAll replace rather than add to earlier listeners. Passing
            // no onClick leaves the board with no handlers.
            _callback = null;
            if (onClick != null)
            {
                AddClickListener(onClick);
            }
        }

        /// <summary>
        /// Starts the Out transition on each cached animator and stores the callback for
        /// OnUnlockAnimationEnd; a second call before that end replaces the stored callback. The
        /// sound plays even when no animator is cached.
        /// </summary>
        public void PlayUnlock(OutAnimationEnd callback = null)
        {
            if (_tallAnimator != null)
            {
                _tallAnimator.SetTrigger("Out");
            }

            if (_shortAnimator)
            {
                _shortAnimator.SetTrigger("Out");
            }

            if (_lockAnimator)
            {
                _lockAnimator.SetTrigger("Out");
            }

            _outAnimationCallback = callback;

            Singleton<SoundManager>.Instance.PlaySound(SoundType.ChapterUnlock);
        }

        /// <summary>
        /// Handlers are combined into a multicast delegate, so adding the same handler twice makes
        /// it run twice per click.
        /// </summary>
        public void AddClickListener(OnClicked callback)
        {
            if (_callback == null)
            {
                _callback = callback;
            }
            else
            {
                _callback += callback;
            }
        }

        /// <summary>
        /// Removing a handler that was never added leaves _callback unchanged.
        /// </summary>
        public void RemoveClickListener(OnClicked callback)
        {
            if (_callback != null)
            {
                _callback -= callback;
            }
        }

        public void RemoveAllClickListener()
        {
            _callback = null;
        }

        #endregion

        #region private 方法

        /// <summary>
        /// Every handler receives the serialized _chapterId.
        /// </summary>
        private void OnButtonClicked()
        {
            if (_callback != null)
            {
                _callback.Invoke(_chapterId);
            }
        }
        
        /// <summary>
        /// 解锁动画播放完成回调
        /// </summary>
        private void OnUnlockAnimationEnd()
        {
            // This applies the same visibility as the unlocked branch of ResetAll but leaves
            // ChapterTallType unchanged. The callback is cleared after it runs, so it fires once
            // per PlayUnlock.
            _boardType = ChapterBoardType.Enable;
            UpdateShortBoardVisible(false);
            UpdateLockBoardVisible(false);
            UpdateButtonEnabled(false);
            if (_outAnimationCallback != null)
            {
                _outAnimationCallback.Invoke();
                _outAnimationCallback = null;
            }
        }

        /// <summary>
        /// 刷新物体动画播放类型
        /// </summary>
        private void UpdateTallAnimationType(int value)
        {
            if (_tallAnimator != null)
            {
                _tallAnimator.SetInteger("ChapterTallType", value);
            }
        }

        /// <summary>
        /// 刷新UI显示状态
        /// </summary>
        private void UpdateShortBoardVisible(bool value)
        {
            if (chapterShort != null)
            {
                chapterShort.gameObject.SetActive(value);
            }
        }

        private void UpdateLockBoardVisible(bool value)
        {
            if (chapterLock != null)
            {
                chapterLock.SetActive(value);
            }
        }

        /// <summary>
        /// 改变界面是否开启
        /// </summary>
        /// <param name="value"></param>
        private void UpdateButtonEnabled(bool value)
        {
            if (_button != null)
            {
                // Hides the whole button object rather than only turning off interaction.
                _button.gameObject.SetActive(value);
            }
        }
        #endregion

    }
}

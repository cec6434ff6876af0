/*
 * A level button on the map. RefreshButton rebuilds its look and click wiring from a LevelType and
 * a star count. Clicks are forwarded to the registered OnClicked handlers with the level index and
 * this button's transform. Style arrays use index 0 for disabled, 1 for enabled and 2 for a
 * full-star pass, and starSprite is indexed by star count minus one. Awake hides the face object.
 */
namespace DorviNex
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// 关卡按钮
    /// </summary>
    public class LevelButton : MonoBehaviour
    {
        #region 事件类型：
        /// <summary>
        /// btnTransform defaults to null, but OnButtonClicked always passes this button's
        /// transform.
        /// </summary>
        public delegate void OnClicked(int index, Transform btnTransform = null);
        #endregion

        #region 编辑器属性
        /// <summary>
        /// 关卡索引，第一关为1
        /// </summary>
        [SerializeField, ReadOnlyInInspector]
        private int _levelIndex;

        /// <summary>
        /// 按钮背景
        /// </summary>
        public Image bgImg;

        /// <summary>
        /// 星级图片
        /// </summary>
        public Image starImg;

        /// <summary>
        /// 文本
        /// </summary>
        public Text levelTxt;

        /// <summary>
        /// 按钮
        /// </summary>
        public Button btn;

        /// <summary>
        /// 表情
        /// </summary>
        public GameObject faceObj;

        /// <summary>
        /// 按钮图片
        /// </summary>
        [Tooltip("disable-0,enable-1,bingo-2")]
        public Sprite[] bgSprite;

        /// <summary>
        /// 关卡文字颜色
        /// </summary>
        [Tooltip("disable-0,enable-1,bingo-2")]
        public Color[] levelTxtColor;

        /// <summary>
        /// 星级图片
        /// </summary>
        public Sprite[] starSprite;

        #endregion
        #region 私有属性
        /// <summary>
        /// 回调函数
        /// </summary>
        private OnClicked _callback;
        #endregion
        #region 公有方法

        /// <summary>
        /// 关卡索引
        /// </summary>
        public int levelIndex
        {
            get { return _levelIndex; }
        }

        /// <summary>
        /// 刷新按钮样式
        /// </summary>
        public void RefreshButton(LevelType type, int star = 0)
        {
            // Listeners are removed first so repeated refreshes do not stack OnButtonClicked. A
            // Disable level gets no listener and cannot be clicked.
            btn.onClick.RemoveAllListeners();
            var styleIndex = 0;
            switch (type)
            {
                case LevelType.Disable:
                    styleIndex = 0;
                    break;
                case LevelType.Passed:
                    // A star count equal to Const.StarPerLevel selects style 2, and any smaller
                    // count selects style 1.
                    styleIndex = star == Const.StarPerLevel ? 2 : 1;
                    btn.onClick.AddListener(OnButtonClicked);
                    break;
                case LevelType.Wait:
                    styleIndex = 1;
                    btn.onClick.AddListener(OnButtonClicked);
                    break;
            }

            // bgSprite and levelTxtColor need at least three entries, because styleIndex can be 0,
            // 1 or 2.
            bgImg.sprite = bgSprite[styleIndex];
            levelTxt.color = levelTxtColor[styleIndex];

            if (star > 0)
            {
                // Star 1 uses starSprite[0], so star must not exceed starSprite.Length.
                starImg.sprite = starSprite[star - 1];
                starImg.gameObject.SetActive(true);
            }
            else
            {
                // A star count of zero or less hides the star image.
                starImg.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 添加点击事件
        /// </summary>
        /// <param name="callback">回调</param>
        public void AddClickListener(OnClicked callback)
        {
            // Handlers are combined into a multicast delegate, so the same handler added twice
            // runs twice.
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
        /// 移除点击事件
        /// </summary>
        /// <param name="callback">回调</param>
        public void RemoveClickListener(OnClicked callback)
        {
            if (_callback != null)
            {
                _callback -= callback;
            }
        }

        #endregion
        #region 生命周期

        private void OnButtonClicked()
        {
            if (_callback != null)
            {
                _callback.Invoke(_levelIndex, transform);
            }
        }

        private void Awake()
        {
            if (faceObj != null)
            {
                faceObj.SetActive(false);
            }
        }

        #endregion
    }
}

/*
 * A story-movie button that shows either a colored style or a grey locked style. Clicks go to the
 * registered OnClicked handlers with the serialized chapter and movie ids and the star counts last
 * given to InitGreyButton. Awake wires the Unity button once. The two-argument InitGreyButton also
 * writes those counts as "now/need" in starTxt, while InitColorButton clears that text and removes
 * the grey material.
 */
namespace DorviNex
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// 关卡结束过场动画按钮
    /// </summary>
    public class MovieButton : MonoBehaviour
    {
        #region 编辑器属性
        /// <summary>
        /// 材质：灰色
        /// </summary>
        public Material greyMaterial;

        /// <summary>
        /// 上锁图片
        /// </summary>
        public GameObject lockedObj;

        /// <summary>
        /// 按钮
        /// </summary>
        public Button button;

        /// <summary>
        /// 星级显示
        /// </summary>
        public Text starTxt;

        /// <summary>
        /// image
        /// </summary>
        public Image image;
        #endregion
        public delegate void OnClicked(int chapterId, int movieId, int starNow, int starNeed);
        /// <summary>
        /// 回调函数
        /// </summary>
        private OnClicked _callback;
        /// <summary>
        /// 章节索引
        /// </summary>
        [SerializeField]
        private int _chapterId;
        /// <summary>
        /// 故事索引
        /// </summary>
        [SerializeField]
        private int _movieId;
        /// <summary>
        /// 拥有的星星
        /// </summary>
        private int _starNow;
        /// <summary>
        /// 需要的星星
        /// </summary>
        private int _starNeed;
        #region 生命周期
        private void Awake()
        {
            button.onClick.AddListener(OnButtonClicked);
        }
        #endregion
        #region 公有方法

        private void OnButtonClicked()
        {
            if (_callback != null)
            {
                // _starNow and _starNeed are 0 until the two-argument InitGreyButton runs. They
                // keep their last values after InitColorButton or the one-argument form.
                _callback.Invoke(_chapterId, _movieId, _starNow, _starNeed);
            }
        }

        /// <summary>
        /// 索引
        /// </summary>
        public int chapterId
        {
            get { return _chapterId; }
        }

        /// <summary>
        /// 索引
        /// </summary>
        public int movieId
        {
            get { return _movieId; }
        }

        /// <summary>
        /// 刷新按钮为默认样式
        /// </summary>
        public void InitColorButton()
        {
            // With a null material the Image falls back to its default material, which removes the
            // grey look.
            image.material = null;
            lockedObj.SetActive(false);
            if (starTxt != null)
            {
                starTxt.text = string.Empty;
            }
        }

        /// <summary>
        /// 刷新样式为灰色
        /// </summary>
        public void InitGreyButton()
        {
            // starTxt is left untouched, so any earlier "now/need" text stays.
            image.material = greyMaterial;
            lockedObj.SetActive(true);
        }

        /// <summary>
        /// 刷新样式为灰色
        /// </summary>
        public void InitGreyButton(int starNow,int starNeed)
        {
            image.material = greyMaterial;
            lockedObj.SetActive(true);
            _starNow = starNow;
            _starNeed = starNeed;
            if (starTxt != null)
            {
                // For example, starNow 12 and starNeed 20 show "12/20".
                starTxt.text = _starNow + "/" + _starNeed;
            }
        }

        /// <summary>
        /// 添加点击事件
        /// </summary>
        /// <param name="callback">回调</param>
        public void AddClickListener(OnClicked callback)
        {
            // Handlers are combined into a multicast delegate, and each one runs once per click in
            // the order it was added.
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
            // This removes the last matching occurrence; a handler that is not present leaves
            // _callback unchanged.
            if (_callback != null)
            {
                _callback -= callback;
            }
        }

        /// <summary>
        /// 移除所有点击事件
        /// </summary>
        public void RemoveAllClickListeners()
        {
            // Drops every handler, so later clicks do nothing until AddClickListener runs again.
            _callback = null;
        }

        #endregion
    }
}

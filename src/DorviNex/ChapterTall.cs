namespace DorviNex
{
    using UnityEngine;
    using UnityEngine.UI;


    /// <summary>
    /// 带关卡进度的章节 Animator(Animation)
    /// </summary>
    public class ChapterTall : MonoBehaviour
    {
        /// <summary>
        /// 章节
        /// </summary>
        public Text[] chapterTxt;

        /// <summary>
        /// 解锁之后文本
        /// </summary>
        public Text[] starTxt;

        /// <summary>
        /// 按钮
        /// </summary>
        public Button button;
    
        /// <summary>
        /// 动画序列
        /// </summary>
        public AnimatorHelper animatorHelper;

    }
}

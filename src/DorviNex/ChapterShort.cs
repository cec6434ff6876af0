/*
 * Holds the AnimatorHelper that ChapterBoard triggers with Out on unlock.
 */
namespace DorviNex
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// 没关卡进度的章节
    /// </summary>
    public class ChapterShort : MonoBehaviour
    {
       

        public AnimatorHelper animatorHelper;

    }
}

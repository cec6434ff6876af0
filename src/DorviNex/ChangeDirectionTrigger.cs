/*
 * Trigger volume that asks a touching player to turn to a set direction, and invokes the optional
 * callback only when PlayerController reports the turn succeeded.
 */
using UnityEngine;

namespace DorviNex
{
    /// <summary>
    /// 改变移动方向的触发器
    /// </summary>
    public class ChangeDirectionTrigger : MonoBehaviour
    {
        public delegate void CompleteCallback();

        public CompleteCallback completeCallBack = null;

        public DirectionType direction = DirectionType.Forward;

        void OnTriggerEnter(Collider other)
        {
            //检测触发事件
            if (other.gameObject.tag == "Player")
            {
                //如果改变运动方向成功
                PlayerController player = other.gameObject.GetComponent<PlayerController>();
                // Any object tagged Player must carry a PlayerController, because the GetComponent
                // result is used directly.
                if (player.ChangeMoveDirectionTo(direction, false) && completeCallBack != null)
                {
                    //回调触发
                    completeCallBack();
                }
            }
        }

    }
}

/*
 * Makes a joint wobble layer by layer when its child direction trigger reports completion, then
 * returns the layers to their starting positions. Start gathers the layer transforms and their
 * world positions, then hands the trigger this joint's direction and a callback. That callback
 * tweens each layer along the direction's axis with an elastic ease, offsetting deeper layers
 * farther. When the last tween finishes, Reset tweens every layer back, and the end of that reset
 * clears the busy flag.
 */
using DG.Tweening;
using FensaTra;
using System.Collections.Generic;
using UnityEngine;

namespace DorviNex
{
    /// <summary>
    /// 关节控制器
    /// </summary>
    public class JointController : MonoBehaviour
    {
        /// <summary>
        /// Sets the axis and sign of the wobble, and is also passed on to the trigger in Start.
        /// </summary>
        public DirectionType jointDirection;

        private Transform _transform;

        private List<Transform> _nodeTransList;

        /// <summary>
        /// World positions recorded in Start, at the same indices as _nodeTransList; Reset moves
        /// each layer back to its entry.
        /// </summary>
        private List<Vector3> _nodeOrgPosList;

        private ChangeDirectionTrigger _changeDirTrigger;

        /// <summary>
        /// Stays true from the start of a bounce until the reset finishes, so callbacks that arrive
        /// in between are ignored.
        /// </summary>
        private bool _inBounce = false;

        private void Start()
        {
            _transform = GetComponent<Transform>();
            _nodeTransList = new List<Transform>();
            _nodeOrgPosList = new List<Vector3>();
            //跳过display和root取它的子对象（node），加入节点列表
            var display = _transform.FindChild("display");
            for (int i = 0; i < display.childCount; i++)
            {
                var child = display.GetChild(i);
                // Children named root are left out, so list indices count only the moving layers.
                if (child.name != "root")
                {
                    _nodeTransList.Add(child);
                    _nodeOrgPosList.Add(child.position);
                }
            }
            _changeDirTrigger = GetComponentInChildren<ChangeDirectionTrigger>();
            _changeDirTrigger.completeCallBack = OnTriggerComplete;
            _changeDirTrigger.direction = jointDirection;
        }

        private void OnTriggerComplete()
        {
            if (_inBounce)
            {
                return;
            }
            _inBounce = true;
            SoundManager.Instance.PlaySound(SoundType.Bounce);
            //逐层晃动效果
            //每一层间隔distX
            float distX = 0.12f;
            //每一层动画时间
            float durationTime = 0.8f;
            // If no layers were found, no tween gets the Reset callback and _inBounce stays true.
            for (int i = 0; i < _nodeTransList.Count; i++)
            {
                Tweener move = null;
                switch (jointDirection)
                {
                    case DirectionType.Forward:
                        // Layer i moves (i+1)*distX, so layer 0 shifts 0.12 and layer 2 shifts
                        // 0.36, here toward negative Z.
                        move = _nodeTransList[i].DOMoveZ((i + 1) * -distX, durationTime).SetRelative().SetEase(Ease.OutElastic);
                        break;
                    case DirectionType.Backward:
                        move = _nodeTransList[i].DOMoveZ((i + 1) * distX, durationTime).SetRelative().SetEase(Ease.OutElastic);
                        break;
                    case DirectionType.Left:
                        move = _nodeTransList[i].DOMoveX((i + 1) * distX, durationTime).SetRelative().SetEase(Ease.OutElastic);
                        break;
                    case DirectionType.Right:
                        move = _nodeTransList[i].DOMoveX((i + 1) * (-distX), durationTime).SetRelative().SetEase(Ease.OutElastic);
                        break;
                    default:
                        break;
                }
                if (move != null)
                {
                    // Only the deepest layer's tween gets the completion callback; all layers
                    // share the same duration, so it finishing means every layer is done. If the
                    // direction hits the default case, move stays null, Reset never runs and
                    // _inBounce stays true.
                    if (i == _nodeTransList.Count - 1)
                    {
                        move.OnComplete(Reset);
                    }
                }
            }
        }

        private void Reset()
        {
            for (int i = 0; i < _nodeTransList.Count; i++)
            {
                // SetRelative(false) treats the stored positions as absolute targets rather than
                // offsets.
                var tweener = _nodeTransList[i].DOMove(_nodeOrgPosList[i], 0.2f).SetRelative(false).SetEase(Ease.Linear);
                if (i == _nodeTransList.Count - 1)
                {
                    // All layers share the 0.2-second duration, so the last layer's tween
                    // finishing means the reset is complete.
                    tweener.OnComplete(OnResetComplete);
                }
            }
        }

        private void OnResetComplete()
        {
            _inBounce = false;
        }
    }
}

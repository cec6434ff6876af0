/*
 * Checkpoint that hides its barrier objects until triggered, then reveals them, and gives the
 * respawn position. BarriersAppear starts a staggered reveal that Update steps through with
 * _nextIndex and _passTime. BarriersAppearDirectly instead shows them at once, in their finished
 * state. Each path works once, guarded by _triggered. Instances with a non-empty uniqueId register
 * in a static dictionary on Awake and leave it on destroy, which is how CheckPointByName finds
 * them.
 */
using System.Collections.Generic;
using FensaTra;
using UnityEngine;

namespace DorviNex
{
    public class CheckPoint : MonoBehaviour
    {
        [ReadOnlyInInspector]
        [AutoGenerateId]
        public string uniqueId;

        [Header("RestarPoint")]
        //重生时：临时重生的位置不改变此变量，才能准确计算吃道具的位置
        public GameObject resetartPoint;

        [Header("Barriers")]
        public GameObject[] barriers;
        [Header("TimeText")]
        public TextMesh timeText;

        private float _passTime = 0;
        private bool _triggered = false;

        public float barrierShowTick = 0.1f;

        public Vector3 restartPosition
        {
            get
            {
                if (resetartPoint == null)
                {
                    return transform.position;
                }
                return resetartPoint.transform.position;
            }
        }

        public bool triggered
        {
            get { return _triggered; }
        }

        void Awake()
        {
            if (barriers != null)
            {
                for (int i = 0; i < barriers.Length; i++)
                {
                    MoveWithPath path = barriers[i].GetComponentInChildren<MoveWithPath>();
                    if (path != null)
                    {
                        // Each barrier entry is dereferenced, so none may be null. Path movers
                        // under a barrier get autoHideInReviveMode turned off before the barrier
                        // is hidden.
                        path.autoHideInReviveMode = false;
                    }
                    barriers[i].SetActive(false);
                }
            }

            if (timeText != null)
            {
                timeText.text = string.Empty;
            }

            AddCheckPoint(this);
        }

        void Start()
        {
        }

        public void BarriersAppear(string timeStr = null)
        {
            if (_triggered)
            {
                return;
            }

            // Set even when there are no barriers, so a later BarriersAppearDirectly call also
            // does nothing.
            _triggered = true;

            if (barriers == null || barriers.Length == 0)
            {
                return;
            }

            // A zero wait at index 0 makes the very next Update show the first barrier.
            _nextIndex = 0;
            _passTime = 0;

            if (timeStr != null && timeText != null)
            {
                timeText.text = timeStr;
            }
            Singleton<SoundManager>.Instance.PlaySound(SoundType.SavePoint);
        }

        public void BarriersAppearDirectly(string timeStr = null)
        {
            if (_triggered)
            {
                return;
            }

            _triggered = true;

            if (barriers == null)
            {
                return;
            }

            //直接激活背后的挡板，避免老僵尸重生时剩下的影响（有些特效不播放了）
            for (int i = 0; i < barriers.Length; i++)
            {
                // A barrier whose root is a finished, self-destroying one-shot path object stays
                // hidden. Every other barrier is activated after its tree is moved to its end
                // state.
                if (!SetStatusToEnd(barriers[i].transform))
                {
                    barriers[i].gameObject.SetActive(true);
                }
            }

            if (timeText != null && timeStr != null)
            {
                timeText.text = timeStr;
            }
        }

        //设置停止status，返回是否继续激活物体
        //t：下层物体Transform
        private bool SetStatusToEnd(Transform t)
        {
            MoveWithPath path = t.GetComponent<MoveWithPath>();
            if (path != null)
            {
                if (path.loopType == MoveWithPath.LoopType.none && path.autoDestory)
                {
                    //销毁完成的物体的大部分类型，Block，bonus，attacher等
                    t.gameObject.SetActive(false);
                    return true;
                }
                else if (path.loopType == MoveWithPath.LoopType.none)
                {
                    //设置位移物体到达最终点
                    if (path.path.Length > 0)
                    {
                        // Adds the path's last entry to the current position. For example, at
                        // (0,0,0) with a last entry of (0,0,5), the object ends at (0,0,5).
                        t.position = t.position + path.path[path.path.Length - 1];
                    }
                    //停止运动
                    path.enabled = false;
                }
            }
            ParticleSystem particle = t.GetComponent<ParticleSystem>();
            //对于不循环的物体同时awakeplay类型的对象
            if (particle != null && !particle.loop && particle.playOnAwake)
            {
                //清空残余的粒子
                particle.Clear();
                var em = particle.emission;
                //停止发射
                em.enabled = false;
            }
            //递归处理子对象
            for (int i = 0; i < t.childCount; i++)
            {
                // Return values from children are ignored, so only the root decides whether the
                // barrier gets activated. A child that has a self-destroying one-shot path is
                // still deactivated in place, and its own children are skipped.
                SetStatusToEnd(t.GetChild(i));
            }
            return false;
        }

        private int _nextIndex = -1;

        void Update()
        {
            if (_nextIndex >= 0)
            {
                _passTime -= Time.deltaTime;
                // Example: with three barriers and barrierShowTick 0.1, the first shows on the
                // first Update after triggering, the second about 0.1 s later and the third about
                // 0.2 s later. Then _nextIndex returns to -1 and Update idles.
                if (_passTime <= 0)
                {
                    barriers[_nextIndex].SetActive(true);
                    _nextIndex++;
                    if (_nextIndex == barriers.Length)
                    {
                        _nextIndex = -1;
                        _passTime = 0;
                    }
                    else
                    {
                        _passTime = barrierShowTick;
                    }
                }
            }
        }

        public static readonly string LEVEL_END = "level_end";

        /// <summary>
        /// Static, so it outlives any single checkpoint. Entries leave only through OnDestroy or
        /// ResetCheckPointList.
        /// </summary>
        private static Dictionary<string, CheckPoint> _checkPoints = new Dictionary<string, CheckPoint>();

        public static void ResetCheckPointList()
        {
            _checkPoints.Clear();
        }

        private static bool AddCheckPoint(CheckPoint cp)
        {
            if (string.IsNullOrEmpty(cp.uniqueId))
            {
                return false;
            }
            // Dictionary.Add throws on a duplicate key, so a second live checkpoint with the same
            // uniqueId throws in its Awake.
            _checkPoints.Add(cp.uniqueId, cp);
            return true;
        }

        private static bool RemoveCheckPoint(CheckPoint cp)
        {
            if (cp.uniqueId == null || string.Empty.Equals(cp.uniqueId))
            {
                return false;
            }
            _checkPoints.Remove(cp.uniqueId);
            return true;
        }
        void OnDestroy()
        {
            RemoveCheckPoint(this);
        }

        public static CheckPoint CheckPointByName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            CheckPoint cp;
            if (_checkPoints.TryGetValue(name, out cp))
            {
                return cp;
            }
            return null;
        }

    }
}

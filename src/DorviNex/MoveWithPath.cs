/*
 * Moves the object along a chain of relative offsets with one DOTween sequence. The sequence is
 * built once, then paused, resumed, hidden or time-scaled each frame from the game status. Start
 * sorts trails into those that stay drawn and those that need enough speed, then either starts
 * moving at once or hooks StartMove or SetMove onto a switch, prop or zombie. StartMove must run
 * after Start, since it reads the cached transform, and it records the start position that
 * FindNextPosOnPath later adds offsets to. A time position asked for before the sequence exists is
 * kept and applied when StartMove builds it.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

namespace DorviNex
{
    public class MoveWithPath : MonoBehaviour
    {
        /// <summary>
        /// Chooses how the sequence repeats: none plays once, loop restarts from the beginning
        /// forever, yoyo plays forward then backward forever.
        /// </summary>
        public enum LoopType
        {
            none,
            loop,
            yoyo
        }

        public delegate void MoveWithPathCallBack();

        public LoopType loopType;
        /// <summary>
        /// Units per second along each offset; zero or less stops StartMove from building anything.
        /// </summary>
        public float moveSpeed;
        /// <summary>
        /// Trails listed in trails are shown only when moveSpeed is at least this value;
        /// noLimitTrails ignore it.
        /// </summary>
        public float minTrailSpeed;
        /// <summary>
        /// When set, the object is destroyed once the sequence completes, which happens only with
        /// LoopType.none because the other modes loop forever.
        /// </summary>
        public bool autoDestory;
        /// <summary>
        /// Hides the object while the game is in revive status.
        /// </summary>
        public bool autoHideInReviveMode = true;
        /// <summary>
        /// Seconds of waiting after each offset, appended after that offset's turn callback.
        /// </summary>
        public float pathPointDelay;
        /// <summary>
        /// Appended to the sequence when StartMove builds it, so it must be set before the first
        /// StartMove.
        /// </summary>
        [HideInInspector]
        public MoveWithPathCallBack completeCallback;
        /// <summary>
        /// Turned to face along the next offset as each offset is reached, and again after
        /// TimeWarp.
        /// </summary>
        public GameObject rotateWithPathObj;


        /// <summary>
        /// Offsets relative to the previous point, not world positions; at least two are needed for
        /// any movement.
        /// </summary>
        public Vector3[] path;
        public TrailRenderer[] trails;
        public TrailRenderer[] noLimitTrails;

        public ActiveType activeType;

        [HideInInspector]
        public SwitchTrigger switchTrigger;
        [HideInInspector]
        public PropTrigger propTrigger;
        [HideInInspector]
        public Zombie zombie;

        private Transform _transform;
        private Tween _tween;
        /// <summary>
        /// Trail lengths saved by DisableTrail, held only until EnableTrail restores them and
        /// clears the store.
        /// </summary>
        private Dictionary<TrailRenderer, float> _trailTimeDic;
        /// <summary>
        /// Trails cleared and restored around each loop pass: every noLimitTrails entry, plus the
        /// trails entries when the speed is high enough.
        /// </summary>
        private List<TrailRenderer> _activeTrails;

        /// <summary>
        /// Pending TimeWarp position, applied by StartMove when the warp was requested before the
        /// sequence existed.
        /// </summary>
        private float _warpTimePos;
        private bool _needWarpTime;
        /// <summary>
        /// World position when the sequence was built; FindNextPosOnPath adds offsets starting from
        /// here.
        /// </summary>
        private Vector3 _startPosition;

        void Start()
        {
            _transform = GetComponent<Transform>();

            _trailTimeDic = new Dictionary<TrailRenderer, float>();

            _activeTrails = new List<TrailRenderer>();

            _activeTrails.AddRange(noLimitTrails);

            // Below the speed limit, the speed-bound trails are switched off and left out of
            // _activeTrails, so loop clearing never touches them.
            if (moveSpeed < minTrailSpeed)
            {
                foreach (TrailRenderer trail in trails)
                {
                    trail.gameObject.SetActive(false);
                }
            }
            else
            {
                _activeTrails.AddRange(trails);
            }
            // Switch-driven movers follow the switch both ways through SetMove; props and zombies
            // can only start movement.
            switch (activeType)
            {
                case ActiveType.Auto:
                    StartMove();
                    break;
                case ActiveType.BySwitch:
                    if(switchTrigger){
                        switchTrigger.AddCallBack(SetMove);
                    }
                    break;
                case ActiveType.ByProp:
                    if (propTrigger)
                    {
                        propTrigger.AddCallBack(StartMove);
                    }
                    break;
                case ActiveType.ByZombie:
                    if (zombie)
                    {
                        zombie.AddCallBack(StartMove);
                    }
                    break;
                default:
                    break;
            }
        }

        void Update()
        {
            if (_tween != null)
            {
                // Once the sequence exists, the game status alone decides its play state: paused
                // while paused or waiting for a tap, hidden in revive mode, otherwise played at
                // the global time scale. Deactivating the object here also stops Update until
                // something reactivates it.
                GameStatusType status = GameManager.Instance.gameStatus;
                if (status == GameStatusType.PAUSE || status == GameStatusType.TAP_FOR_START)
                {
                    _tween.Pause();
                }
                else if (status == GameStatusType.IN_REVIVE)
                {
                    if (gameObject.activeSelf && autoHideInReviveMode)
                    {
                        gameObject.SetActive(false);
                    }
                }
                else
                {
                    _tween.timeScale = Time.timeScale;
                    _tween.Play();
                }
            }
        }

        void OnDestroy()
        {
            _tween.Kill(false);
        }

        public void StartMove()
        {
            // Builds the sequence only on the first call with usable settings; later calls just
            // resume a paused sequence.
            if (_tween == null)
            {
                if (path != null && path.Length > 1 && moveSpeed > 0)
                {
                    Vector3 lastPosition = Vector3.zero;
                    _startPosition = _transform.position;
                    Sequence moveSeq = DOTween.Sequence();
                    moveSeq.SetEase(Ease.Linear);
                    // Unscaled, as Update copies the global time scale onto it.
                    moveSeq.SetUpdate(true);
                    if (loopType == LoopType.loop)
                    {
                        // Each loop pass begins by restoring trail lengths that the previous
                        // pass's DisableTrail cleared; on the first pass nothing is stored, so
                        // nothing changes.
                        moveSeq.AppendCallback(EnableTrail);
                    }
                    for (int i = 0; i < path.Length; ++i)
                    {
                        // lastPosition accumulates offsets, but the distance is just each offset's
                        // length. For path[i] = (3,0,4) and moveSpeed 5, that leg takes 5 / 5 = 1
                        // second.
                        float tweenTime = Vector3.Distance(lastPosition, lastPosition + path[i]) / moveSpeed;
                        // Relative moves chain from wherever the previous leg ended, so the first
                        // leg starts at the current position.
                        Tweener tween = _transform.DOMove(path[i], tweenTime).SetSpeedBased(false).SetRelative(true).SetEase(Ease.Linear);
                        moveSeq.Append(tween);
                        // After each leg except the last, rotateWithPathObj turns toward the next
                        // offset's direction, measured from the new position.
                        if (rotateWithPathObj != null && i < path.Length - 1)
                        {
                            // Copied into a local declared inside the loop, so each callback keeps
                            // its own offset.
                            Vector3 nextPos = path[i + 1];

                            moveSeq.AppendCallback(() => {
                                rotateWithPathObj.transform.LookAt(_transform.position + nextPos, Vector3.up);
                            });
                        }
                        if (pathPointDelay > 0)
                        {
                            moveSeq.AppendInterval(pathPointDelay);
                        }
                        lastPosition += path[i];
                    }
                    if (loopType == LoopType.loop)
                    {
                        // Clears the trails at the end of each pass, before the sequence restarts.
                        moveSeq.AppendCallback(DisableTrail);
                    }
                    if (completeCallback != null)
                    {
                        // Bound to the delegate present now; reassigning completeCallback later
                        // has no effect on this sequence.
                        moveSeq.AppendCallback(completeCallback.Invoke);
                    }
                    moveSeq.AppendInterval(0.05f);
                    _tween = moveSeq;
                    switch (loopType)
                    {
                        case LoopType.loop:
                            _tween.SetLoops(-1, DG.Tweening.LoopType.Restart);
                            break;
                        case LoopType.yoyo:
                            _tween.SetLoops(-1, DG.Tweening.LoopType.Yoyo);
                            break;
                        default:
                            break;
                    }
                    if (autoDestory)
                    {
                        _tween.OnComplete(DestroySelf);
                    }
                    _tween.SetAutoKill(true);
                    _tween.Play();
                }
            }
            else
            {
                if (!_tween.IsPlaying())
                {
                    _tween.Play();
                }
            }

            // Applies a TimeWarp that arrived before the sequence existed; if the settings kept
            // StartMove from building, the request stays pending.
            if(_needWarpTime)
            {
                TimeWarp(_warpTimePos);
            }
        }

        public void StopMove()
        {
            if (_tween != null)
            {
                if (_tween.IsPlaying())
                {
                    _tween.Pause();
                }
            }
        }

        /// <summary>
        /// Jumps the sequence to an absolute time in seconds, counting earlier loops, then re-aims
        /// rotateWithPathObj using the segment nearest the new position.
        /// </summary>
        public void TimeWarp(float timePosition)
        {
            if (_tween != null)
            {
                _tween.fullPosition = timePosition;
				
                // Setting fullPosition has already moved the transform, so the position read here
                // is the warped one.
                Vector3 nextPos = FindNextPosOnPath(transform.position);
                if (rotateWithPathObj != null)
                {
                    rotateWithPathObj.transform.LookAt(_transform.position + nextPos, Vector3.up);
                }

                _needWarpTime = false;
            }
            else
            {
                _needWarpTime = true;
                _warpTimePos = timePosition;
            }
			
        }

        /// <summary>
        /// Switch callback: on starts or resumes the movement, off pauses it.
        /// </summary>
        private void SetMove(bool value)
        {
            if (value)
            {
                StartMove();
            }
            else
            {
                StopMove();
            }
        }

        /// <summary>
        /// Picks the segment whose two points give the smallest detour, dis3 + dis2 - dis1, which
        /// is zero when position lies on the segment, and returns that segment's offset. The
        /// points are the offsets added up from where the move started.
        /// </summary>
        private Vector3 FindNextPosOnPath(Vector3 position)
        {
            Vector3 nextPos = path[0];
            float minDelta = float.MaxValue;
            Vector3 pathPos2 = _startPosition;
            for (int i = 0; i < path.Length; ++i)
            {
                Vector3 pathPos1 = pathPos2;
                pathPos2 = pathPos1 + path[i];

                float dis1 = Vector3.Distance(pathPos1, pathPos2);

                float dis2 = Vector3.Distance(position, pathPos2);

                float dis3 = Vector3.Distance(position, pathPos1);

                // With the start at the origin and offsets (2,0,0) then (0,0,2), position (2,0,1)
                // gives about 1.24 for the first segment and 0 for the second, so (0,0,2) is
                // returned.
                float delta = dis3 + dis2 - dis1;
                if (delta < minDelta)
                {
                    minDelta = delta;
                    nextPos = path[i];
                }
            }
            return nextPos;
        }

        private void DisableTrail()
        {
            if (_activeTrails != null)
            {
                if (_activeTrails.Count > 0)
                {
                    for (int i = 0; i < _activeTrails.Count; ++i)
                    {
                        TrailRenderer trail = _activeTrails[i];
                        // Stores each trail's length so EnableTrail can put it back; setting time
                        // to 0 clears the drawn trail.
                        _trailTimeDic[trail] = trail.time;
                        trail.time = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Puts back the lengths saved by DisableTrail; trails without a saved length keep their
        /// current one, and the store is emptied afterward.
        /// </summary>
        private void EnableTrail()
        {
            if (_activeTrails != null)
            {
                if (_activeTrails.Count > 0)
                {
                    for (int i = 0; i < _activeTrails.Count; ++i)
                    {
                        TrailRenderer trail = _activeTrails[i];
                        if (_trailTimeDic.ContainsKey(trail))
                        {
                            trail.time = _trailTimeDic[trail];
                        }
                    }
                    _trailTimeDic.Clear();
                }
            }
        }

        private void DestroySelf()
        {
            GameObject.Destroy(gameObject);
        }
    }
}

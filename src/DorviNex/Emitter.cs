/*
 * Spawns copies of a target at its own position, perNum at a time, after a delay and then once per
 * interval. This continues until count runs out, or forever when count is -1. Depending on
 * activeType it starts active or waits for a switch, prop or zombie callback. Time advances in
 * FixedUpdate only while active and while the game status is STARTED. Start can also fast-forward
 * by startTimePosition, handing the remaining warp time to each spawned path mover. When spawning
 * ends, the emitter switches off and may destroy itself.
 */
using FensaTra;
using UnityEngine;

namespace DorviNex
{
    public class Emitter : MonoBehaviour
    {

        public GameObject target;
        public int count = 1; //数量， -1 代表总是产出
        public int perNum = 1; //每次产出多少
        public float delay = 0; //产出前的时间
        public float interval = 1; //间隔
        public bool autoDestory = true;

        [HideInInspector]
        public float overrideSpeed = -1;//覆写目标的速度
        public float startTimePosition = 0;
        //不包含 BySpecialAI 开始事件由其它类完成
        public ActiveType activeType = ActiveType.Auto;

        [HideInInspector]
        public SwitchTrigger switchTrigger = null;
        [HideInInspector]
        public PropTrigger propTrigger = null;
        [HideInInspector]
        public Zombie zombie = null;	//怪物死亡回调接口

        [HideInInspector]
        public Vector3[] overridePath = null;

        //位置信息
        private Transform _transform;
        /// <summary>
        /// -1 means endless. Otherwise this counts down once per emission that produced copies.
        /// </summary>
        private int _leftCount;
        private float _leftDelay;
        private float _leftInterval;
        private bool _isEmitterActive = false;

        void Start()
        {
            _transform = gameObject.GetComponent<Transform>();
            //初始化剩余数量
            _leftCount = count;
            _leftDelay = delay;
            _leftInterval = interval;

            //产出物处理
            switch (activeType)
            {
                case ActiveType.Auto:
                    ActiveEmitter();
                    break;
                case ActiveType.BySwitch:
                    if (switchTrigger)
                    {
                        // A switch registers SetEmitterActivity, so it can turn the emitter both
                        // on and off. Props and zombies register ActiveEmitter, which can only
                        // turn it on.
                        switchTrigger.AddCallBack(SetEmitterActivity);
                    }
                    break;
                case ActiveType.ByProp:
                    if (propTrigger)
                    {
                        propTrigger.AddCallBack(ActiveEmitter);
                    }
                    break;
                case ActiveType.ByZombie:
                    if (zombie)
                    {
                        zombie.AddCallBack(ActiveEmitter);
                    }
                    break;
            }

            //先处理时间快进
            TimeWarp();
        }

        //时间增加
        void FixedUpdate()
        {
            if (!_isEmitterActive || Singleton<GameManager>.Instance.gameStatus != GameStatusType.STARTED)
            {
                return;
            }

            TimeMoveForward(Time.fixedDeltaTime);
        }

        public void SetEmitterActivity(bool value)
        {
            if (value)
            {
                ActiveEmitter();
            }
            else
            {
                UnActiveEmitter();
            }

        }

        public void ActiveEmitter()
        {
            _isEmitterActive = true;
        }

        public void UnActiveEmitter()
        {
            _isEmitterActive = false;
        }

        private void TimeWarp()
        {
            // interval must be positive because the loop reduces restTimePosition by interval each
            // pass; with 0 it would never finish.
            if (startTimePosition > 0 && interval > 0)
            {
                //使用固定负载时间增量来分批快进
                float deltaTime = interval;

                float restTimePosition = startTimePosition;
                // Example: startTimePosition 2.5, interval 1, delay 0. Passes run with remaining
                // times 2.5, 1.5 and 0.5, and each pass uses up a full interval. That gives three
                // spawns, warped by 2.5, 1.5 and 0.5.
                while (restTimePosition > 0)
                {
                    TimeMoveForward(deltaTime, restTimePosition);
                    restTimePosition -= deltaTime;
                }
            }
        }

        private void TimeMoveForward(float deltaTime, float targetWarpTimePosition = 0)
        {
            //时间没有那么快
            if (_leftDelay > 0)
            {
                _leftDelay -= deltaTime;
            }

            //可以开始产出了
            if (_leftDelay <= 0)
            {
                //这里处理间隔为0的情况
                _leftInterval -= deltaTime;
                // _leftInterval starts at a full interval, so the first spawn comes one interval
                // after the delay ends. Delay 0.5 with interval 1 spawns first at about 1.5 s.
                // With interval 0, every call spawns.
                if (_leftInterval <= 0)
                {
                    EmissionOnce(targetWarpTimePosition);
                    _leftInterval = interval;
                }
            }
        }

        private void EmissionOnce(float targetWarpTimePosition = 0)
        {
            //表示未结束
            if (_leftCount > 0 || _leftCount == -1)
            {
                //创造目标物体
                if (target != null)
                {
                    for (int i = 0; i < perNum; i++)
                    {
                        GameObject objClone = GameObject.Instantiate(target);
                        // Clones share the emitter's parent rather than hanging under the emitter,
                        // so destroying the emitter leaves them alone.
                        objClone.transform.position = _transform.position;
                        objClone.transform.parent = _transform.parent;
                        //查找绑定的轨迹脚本
                        if (overridePath != null)
                        {
                            MoveWithPath moveWithPath = objClone.GetComponent<MoveWithPath>();
                            if (moveWithPath != null)
                            {
                                //覆盖路径设置
                                moveWithPath.path = overridePath;
                                //如果没有设置复写的速度，则保留路径无改变
                                if (overrideSpeed > 0)
                                {
                                    moveWithPath.moveSpeed = overrideSpeed;
                                }

                                // Only clones that received overridePath are warped; others start
                                // from their beginning even during TimeWarp.
                                if (targetWarpTimePosition > 0)
                                {
                                    moveWithPath.TimeWarp(targetWarpTimePosition);
                                }
                            }
                        }
                    }
                }

                if (_leftCount > 0)
                {
                    _leftCount--;
                }
            }
            else
            {
                // Reached on the first emission after the count hits zero, so the emitter shuts
                // down one interval after its last spawn. A count of 0, or any negative value
                // other than -1, ends on the first emission.
                UnActiveEmitter();
                if (autoDestory)
                {
                    //有可能还此 Switch 绑定有空回调，现在机制下不允许
                    if (switchTrigger)
                    {
                        // The switch callback is removed before destruction, so the switch no
                        // longer calls into the destroyed emitter.
                        switchTrigger.RemoveCallBack(SetEmitterActivity);
                    }
                    Destroy(gameObject);
                }
            }
        }
    }
}

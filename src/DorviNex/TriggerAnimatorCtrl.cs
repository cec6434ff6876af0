/*
 * Sets a bool parameter on an animator when its chosen activation source fires. Auto sets it at
 * Start, and a switch drives it both ways. A prop being taken or a zombie dying only ever sets it
 * to true.
 */
using UnityEngine;
using DG.Tweening;

namespace DorviNex
{
    public class TriggerAnimatorCtrl : MonoBehaviour
    {
        public Animator animator;
        [HideInInspector]
        public string paramName;

        [HideInInspector]
        public ActiveType activeType;

        [HideInInspector]
        public SwitchTrigger switchTrigger;

        [HideInInspector]
        public PropTrigger propTrigger;

        [HideInInspector]
        public Zombie zombie;

        void Start()
        {
            switch (activeType)
            {
                case ActiveType.Auto:
                    SetParamToTrue();
                    break;
                case ActiveType.BySwitch:
                    if (switchTrigger)
                    {
                        // Switch callbacks land directly in SetParam, so the parameter mirrors the
                        // switch state.
                        switchTrigger.AddCallBack(SetParam);
                    }
                    break;
                case ActiveType.ByProp:
                    if(propTrigger)
                    {
                        propTrigger.AddCallBack(SetParamToTrue);
                    }
                    break;
                case ActiveType.ByZombie:
                    if (zombie)
                    {
                        zombie.AddCallBack(SetParamToTrue);
                    }
                    break;
                default:
                    break;
            }
        }

        public void SetParam(bool value)
        {
            animator.SetBool(paramName, value);
        }

        public void SetParamToTrue()
        {
            SetParam(true);
        }
    }
}

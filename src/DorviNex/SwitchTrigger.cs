/*
 * A two-state switch that flips each time the player enters it, unless the current direction of
 * change is disabled. Each flip first tells all registered listeners the new value. It then shows
 * that value either by toggling two display objects or by moving, rotating and scaling a
 * transform, optionally tweened, and can play a sound. Start applies the default value without a
 * tween, so the scene opens in a consistent state.
 */
using UnityEngine;
using DG.Tweening;

namespace DorviNex
{
    public class SwitchTrigger : MonoBehaviour
    {
        public enum SwitchEffectType
        {
			ChangeTransform,
            ChangeDisplay
        }

        public delegate void SwitchTriggerCallBack(bool value);
        
        /// <summary>
        /// When false, a switch that is on can no longer be turned off; canOffToOn works the same
        /// way in the other direction.
        /// </summary>
        public bool canOnToOff = true;

		public bool canOffToOn = true;

        public bool defaultValue;

        public GameObject onDisplay;

        public GameObject offDisplay;

        public bool playSound = true;

        public SwitchEffectType switchEffectType = SwitchEffectType.ChangeDisplay;

        public Transform switchTransform;

        /// <summary>
        /// On and off values are offsets added to the transform's position, euler angles and local
        /// scale captured at Start, not absolute targets.
        /// </summary>
        public Vector3 onPosition;
        public Vector3 onRotation;
        public Vector3 onScale;

        public Vector3 offPosition;
        public Vector3 offRotation;
        public Vector3 offScale;

        public bool tween = true;

        public float tweenDuration = 1f;

        private SwitchTriggerCallBack _callback;

        private bool _curValue;

        /// <summary>
        /// Captured once at Start from switchTransform; they stay zero when no transform is set.
        /// </summary>
        private Vector3 _orgPosition;

        private Vector3 _orgRotation;

        private Vector3 _orgScale;

        public void AddCallBack(SwitchTriggerCallBack callback)
        {
            if (_callback == null)
            {
                _callback = callback;
            }
            else
            {
                _callback += callback;
            }
            
        }

        public void RemoveCallBack(SwitchTriggerCallBack callback)
        {
            if (_callback != null)
            {
                _callback -= callback;
            }
        }

        void Start()
        {
            _curValue = defaultValue;
            if (switchTransform)
            {
                _orgPosition = switchTransform.position;
                _orgRotation = switchTransform.eulerAngles;
                _orgScale = switchTransform.localScale;
            }
            UpdateDisplayByValue(_curValue, false);
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.tag == "Player")
            {
				// Blocks only the disabled direction: with canOnToOff false, a switch that is on
				// ignores the player, while one that is off still turns on.
				if ((_curValue && !canOnToOff) || (!_curValue && !canOffToOn))
                {
                    return;
                }

                // Listeners hear the new value before the display changes.
                _curValue = !_curValue;
                if (_callback != null)
                {
                    _callback(_curValue);
                }
                UpdateDisplayByValue(_curValue, tween);
                if (playSound)
                {
                    SoundManager.Instance.PlaySound(SoundType.SwitchOpen);
                }
            }
        }

        private void UpdateDisplayByValue(bool value, bool needTween)
        {
            switch (switchEffectType)
            {
                case SwitchEffectType.ChangeTransform:
                    {
                        Vector3 targetPosition = value ? onPosition : offPosition;
                        Vector3 targetRotation = value ? onRotation : offRotation;
                        Vector3 targetScale = value ? onScale : offScale;

                        // For example, an original scale of (1,1,1) with onScale (0.5,0,0) gives
                        // (1.5,1,1); zero off values return the transform to its original state.
                        Vector3 finalPosition = _orgPosition + targetPosition;
                        Vector3 finalRotation = _orgRotation + targetRotation;
                        Vector3 finalScale = _orgScale + targetScale;

                        if (needTween)
                        {
                            // Position, rotation and scale run together over tweenDuration
                            // seconds; the sequence is not kept anywhere.
                            DOTween
                            .Sequence()
                            .Append(switchTransform.DOMove(finalPosition, tweenDuration).SetRelative(false))
                            .Join(switchTransform.DORotate(finalRotation, tweenDuration).SetRelative(false))
                            .Join(switchTransform.DOScale(finalScale, tweenDuration).SetRelative(false))
                            ;
                        }
                        else
                        {
                            switchTransform.position = finalPosition;
                            switchTransform.eulerAngles = finalRotation;
                            switchTransform.localScale = finalScale;
                        }
                    }
                    break;
                case SwitchEffectType.ChangeDisplay:
                    // The on object is shown only when the value is true and the off object only
                    // when it is false; either one may be missing.
                    if (onDisplay != null)
                    {
                        onDisplay.SetActive(value);
                    }
                    if (offDisplay != null)
                    {
                        offDisplay.SetActive(!value);
                    }
                    break;
                default:
                    break;
            }
        }
    }
}

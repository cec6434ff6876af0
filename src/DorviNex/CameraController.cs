using UnityEngine;

namespace DorviNex
{
    /// <summary>
    /// On the main camera: follows target at a fixed offset (easing toward it in slow move), shakes,
    /// and keeps whether the view is blurred. Nothing is drawn here.
    /// </summary>
    public class CameraController : MonoBehaviour
    {
        public Transform target;
        // Camera position relative to the target
        public Vector3 offset = new Vector3(0f, 10f, -10f);
        // How fast the camera catches up while in slow move
        public float slowMoveSpeed = 2f;
        public float shakeDuration = 0.3f;
        public float shakeStrength = 0.2f;

        public bool isBlur { get; private set; }

        // Position without the shake
        private Vector3 _followPosition;
        private bool _slowMove;
        private float _shakeLeft;
        private float _shakeSign = 1f;

        void Awake()
        {
            _followPosition = transform.position;
        }

        public void SetBlur(bool value)
        {
            isBlur = value;
        }

        // The old film look is drawing only; nothing is kept for it here
        public void SetOldFilm(bool value)
        {
        }

        // The camera eases toward the target instead of jumping, e.g. between portals
        public void SetSlowMove(bool value)
        {
            _slowMove = value;
        }

        public void Shake()
        {
            _shakeLeft = shakeDuration;
        }

        void LateUpdate()
        {
            if (target != null)
            {
                Vector3 wanted = target.position + offset;
                _followPosition = _slowMove ? Vector3.Lerp(_followPosition, wanted, slowMoveSpeed * Time.deltaTime) : wanted;
            }
            else if (_shakeLeft <= 0f)
            {
                // Nothing to follow or shake: leave the camera where it is
                _followPosition = transform.position;
                return;
            }

            Vector3 shake = Vector3.zero;
            if (_shakeLeft > 0f)
            {
                // Swings side to side, fading out over the duration
                _shakeLeft -= Time.unscaledDeltaTime;
                _shakeSign = -_shakeSign;
                float power = shakeStrength * Mathf.Max(_shakeLeft, 0f) / shakeDuration;
                shake = new Vector3(power * _shakeSign, power * _shakeSign * 0.5f, 0f);
            }
            transform.position = _followPosition + shake;
        }
    }
}

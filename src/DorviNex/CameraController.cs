using UnityEngine;

namespace DorviNex
{
    /// <summary>
    /// On the main camera: follows target at a fixed offset and holds the camera's effect state
    /// (blur, old film, shake, slow move). Nothing is drawn here.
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
        public bool isOldFilm { get; private set; }
        public bool isSlowMove { get; private set; }
        public bool isShaking { get { return _shakeLeft > 0f; } }

        // Position without the shake
        private Vector3 _followPosition;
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

        public void SetOldFilm(bool value)
        {
            isOldFilm = value;
        }

        // The camera eases toward the target instead of jumping, e.g. between portals
        public void SetSlowMove(bool value)
        {
            isSlowMove = value;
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
                _followPosition = isSlowMove ? Vector3.Lerp(_followPosition, wanted, slowMoveSpeed * Time.deltaTime) : wanted;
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

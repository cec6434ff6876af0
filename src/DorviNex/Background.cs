/*
 * Scrolls a tiled content rect at a constant speed and wraps it back near the origin. It also
 * fades the icon and background colours toward targets set by ChangeColor. Motion and fades
 * advance in FixedUpdate, which only raises _refreshColor. Update then writes the current colours
 * to the icons and Bg, so the Images change at most once per rendered frame. Start pushes the
 * initial current colours, which are the default Color values unless ChangeColor ran first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorviNex
{
    public class Background : MonoBehaviour
    {
        [Header("Other")]
        public RectTransform content;
        public Image Bg;

        [Header("Creator")]
        public Vector2 OffsetDistance = new Vector2(174.0f, 213.0f);
        public Vector2 speed = new Vector2(32.52f, 43.67f);

        /// <summary>
        /// Hidden in the Inspector, so other code must fill icons before Start loops over it.
        /// </summary>
        [HideInInspector]
        public Image[] icons;

        private Color _targetIconColor;
        private Color _curIconColor;
        private Color _targetBgColor;
        private Color _curBgColor;
        private float _colorTime;
        private bool _refreshColor;

        void Start()
        {
            SetColorForAllIcon();
            SetColorForBg();
        }

        void FixedUpdate()
        {
            float deltaTime = Time.fixedDeltaTime;

            if (_colorTime > 0.0f)
            {
                // The last step snaps to the target, which stays set, so the current colours are
                // what a later ChangeColor is compared with.
                if (deltaTime >= _colorTime)
                {
                    _curIconColor = _targetIconColor;

                    _curBgColor = _targetBgColor;

                    _colorTime = 0.0f;
                }
                else
                {
                    // Each step moves deltaTime/_colorTime of the remaining distance, which keeps
                    // the fade linear. For a 1 s fade with a 0.02 s step, the first step covers
                    // 2%, and the next covers 0.02/0.98 of what is left, again 2% of the whole.
                    _curIconColor = Color.Lerp(_curIconColor, _targetIconColor, deltaTime / _colorTime);
                    _curBgColor = Color.Lerp(_curBgColor, _targetBgColor, deltaTime / _colorTime);
                    _colorTime -= deltaTime;
                }

                _refreshColor = true;
            }
    
            float offsetSqrMagnitude = Vector2.SqrMagnitude(OffsetDistance);
            if (offsetSqrMagnitude == 0.0f)
            {
                return;
            }
       
            Vector2 newPos = content.anchoredPosition;
            newPos += deltaTime * speed;

            // Wrapping is tested on the whole vector but applied per axis. With the default offset
            // (174, 213) the squared limit is 75645, and (180, 220) gives 80800, so it wraps to
            // (6, 7). An axis with a zero offset is left unwrapped, since a float modulo by zero
            // gives NaN.
            if(Vector2.SqrMagnitude(newPos) > offsetSqrMagnitude)
            {
                if (OffsetDistance.x == 0.0f)
                {
                    newPos = new Vector2(newPos.x, newPos.y % OffsetDistance.y);
                }
                else if (OffsetDistance.y == 0.0f)
                {
                    newPos = new Vector2(newPos.x % OffsetDistance.x, newPos.y);
                }
                else 
                {
                    newPos = new Vector2(newPos.x % OffsetDistance.x, newPos.y % OffsetDistance.y);            
                }
            }

            content.anchoredPosition = newPos;
        }

        void Update()
        {
            if (_refreshColor)
            {
                SetColorForAllIcon();
                SetColorForBg();
                _refreshColor = false;
            }
        }

        /// <summary>
        /// Only a change of target counts, so repeating the same targets is ignored even mid-fade.
        /// A new fade starts from the current colours, continuing from wherever an earlier fade had
        /// reached.
        /// </summary>
        public void ChangeColor(Color iconColor, Color bgColor, float time = 0.0f)
        {
            if(_targetIconColor == iconColor && _targetBgColor == bgColor)
            {
                return;
            }

            _targetIconColor = iconColor;
            _targetBgColor = bgColor;

            if (time <= 0.0f)
            {
                _curIconColor = _targetIconColor;
                _curBgColor = _targetBgColor;
                _colorTime = 0.0f;
                _refreshColor = true;
            }
            else 
            {
                _colorTime = time;
            }
        }

        private void SetColorForAllIcon()
        {
            for (int i = 0; i < icons.Length; i++)
            {
                icons[i].color = _curIconColor;
            }
        }

        private void SetColorForBg()
        {
            Bg.color = _curBgColor;
        }
    }


}

/*
 * Tutorial overlay that shows a translated hint and reports taps on its touch area to registered
 * listeners. ShowWindow resets any visible instance and then pops, positions and fills the window.
 * Closing is driven by animation: Open and Close set the "Click" trigger, UI touch comes back when
 * the first named animation completes, and WindowBase.Close runs only when the third named
 * animation completes.
 */
using FensaTra;
using UnityEngine;
using UnityEngine.UI;

namespace DorviNex
{
    public class TutorialWindow : WindowBase
    {
        public AnimatorHelper animatorHelper;

        public RectTransform container;

        public GameObject touchArea;
        public Text text;
        public delegate void OnScreenTapped();

        private OnScreenTapped _tappedCallback;

        public static TutorialWindow ShowWindow(string textKey, float offsetY = 0, OnScreenTapped callback = null)
        {
            TutorialWindow win = Singleton<UIManager>.Instance.FindWindow(UIWindow.Tutorial) as TutorialWindow;

            // A tutorial that is already showing is closed at once, dropping its listeners, so old
            // callbacks never fire for the new hint.
            if (win.gameObject.activeSelf)
            {
                win.CloseImmediately();
            }

            win = Singleton<UIManager>.Instance.PopWindow(UIWindow.Tutorial) as TutorialWindow;

            if (win.text != null)
            {
                win.text.text = HESingleton<Localizatron>.Instance.Translate(textKey);
            }

            if (win.container != null)
            {
                Vector2 position = win.container.anchoredPosition;
                // Only the y value is replaced. The x anchored position is kept.
                position.y = offsetY;
                win.container.anchoredPosition = position;
            }

            if (callback != null)
            {
                win.AddScreenTappedListener(callback);
            }

            return win;
        }

        void Awake()
        {
            // Awake needs animatorHelper to list at least three animation names, because it reads
            // indices 0 and 2.
            CommonFunc.AddEventCallToGameObject(touchArea, UnityEngine.EventSystems.EventTriggerType.PointerDown,
                delegate { OnTapped(); });

            animatorHelper.AddCompleteEvent(animatorHelper.animationNames[0],
                OnInComplete);
            animatorHelper.AddCompleteEvent(animatorHelper.animationNames[2],
                OnOutComplete);
        }
        
        private void OnInComplete()
        {
            Singleton<UIManager>.Instance.EnableUITouch();
        }

        void OnOutComplete()
        {
            base.Close();
        }


        void OnTapped()
        {
            if (_tappedCallback != null)
            {
                _tappedCallback();
            }
        }

        public void AddScreenTappedListener(OnScreenTapped callback)
        {
            if (_tappedCallback == null)
            {
                _tappedCallback = callback;
            }
            else
            {
                // The same delegate added twice runs twice for each tap.
                _tappedCallback += callback;
            }
        }

        public void RemoveScreenTappedListener(OnScreenTapped callback)
        {
            if (_tappedCallback != null)
            {
                _tappedCallback -= callback;
            }
        }

        public void RemoveAllScreenTappedListener()
        {
            _tappedCallback = null;
        }

        public override void Open()
        {
            // When the window is already visible, it sets the "Click" trigger instead of calling
            // base.Open again. Touch stays off in both branches until OnInComplete.
            if (gameObject.activeSelf)
            {
                animatorHelper.SetTrigger("Click");
                Singleton<UIManager>.Instance.DisableUITouch();

            }
            else
            {
                base.Open();
            }
            Singleton<UIManager>.Instance.DisableUITouch();
        }

        public override void Close()
        {
            animatorHelper.SetTrigger("Click");
            // Listeners are cleared at once, so taps during the out-animation reach nobody.
            RemoveAllScreenTappedListener();
        }

        public void CloseImmediately()
        {
            RemoveAllScreenTappedListener();
            base.Close();
        }

        public void SkipAll()
        {
            // Runs the tap listeners as if the screen had been tapped.
            OnTapped();
        }
    }
}

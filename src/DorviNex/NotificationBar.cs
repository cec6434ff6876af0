/*
 * Notification bar whose text and image are set through the SetInfo overloads. When its
 * "NotificationBarOut" animation completes, it runs completeCallback once and then closes through
 * WindowBase.Close.
 */
using System;
using FensaTra;
using UnityEngine;
using UnityEngine.UI;


namespace DorviNex
{
    public class NotificationBar : WindowBase
    {
        [SerializeField]
        private Text text;
        [SerializeField]
        private Image image;
        public Action completeCallback;

        void Awake()
        {
            Animator anim = GetComponent<Animator>();
            anim.AddCompleteEvent("NotificationBarOut", "OnOutComplete");
        }

        void OnOutComplete()
        {
            if (completeCallback != null)
            {
                completeCallback();
                // Cleared after the call so the callback fires only once for each assignment.
                completeCallback = null;
            }
            Close();
        }

        public void SetInfo(string str)
        {
            text.text = str;
        }

        public void SetInfo(Sprite sprite)
        {
            image.sprite = sprite;
        }

        public void SetInfo(string str, Sprite sprite)
        {
            text.text = str;
            image.sprite = sprite;
        }
    }
}

/*
 * Base window that turns UI touch off when it opens and back on when it closes. On close it also
 * fires onClose once.
 */
using System;
using FensaTra;

namespace DorviNex
{
    public class WindowBase : UIBase
    {
        public UIWindow windowType;

        public Action onClose;

        public bool closeWhenBackTapped = true;

        public override void Open()
        {
            base.Open();
            Singleton<UIManager>.Instance.DisableUITouch();
        }

        public override void Close()
        {
            base.Close();
            Singleton<UIManager>.Instance.EnableUITouch();
            if (onClose != null)
            {
                onClose();
                // onClose is one-shot, so whoever pops the window must set it again each time.
                onClose = null;
            }
        }
    }
}

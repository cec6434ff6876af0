/*
 * Loading window that shows progress by tweening the "_Fill" float on its image material and
 * closes through an animation. Close only sets the animator's "close" flag, and the real
 * WindowBase.Close runs in OnOutComplete, which Awake registers against the "LoadingOut" clip.
 */
using DG.Tweening;
using FensaTra;
using UnityEngine;
using UnityEngine.UI;

namespace DorviNex
{
    public class LoadingWindow : WindowBase
    {
        public Image percentImage;
        private Material _percentMat;
        private Animator _animator;
        
        public override void Open()
        {
            base.Open();

            if (percentImage != null)
            {
                _percentMat = percentImage.material;
                // Each open resets the material's "_Fill" to 1 and "_Cutoff" to 0 before any
                // progress arrives.
                _percentMat.SetFloat("_Fill", 1);
                _percentMat.SetFloat("_Cutoff", 0f);
            }
            else
            {
                _percentMat = null;
            }
        }

        public override void Close()
        {
            _animator.SetBool("close", true);
        }

        public void UpdatePercent(float percent)
        {
            if (_percentMat != null)
            {
                // DOTween animates "_Fill" toward the new value over 0.25 s instead of jumping to
                // it.
                _percentMat.DOFloat(percent, "_Fill", 0.25f);
            }
        }

        public void UpdatePercent(int current, int max)
        {
            // Float division, so 3 of 4 gives 0.75.
            UpdatePercent((float) current / max);
        }

        void Awake()
        {
            _animator = GetComponent<Animator>();
            _animator.AddCompleteEvent("LoadingOut", "OnOutComplete", 0);
        }

        void OnOutComplete()
        {
            base.Close();
        }
    }
}

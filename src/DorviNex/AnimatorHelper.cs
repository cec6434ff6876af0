using System;
using System.Collections.Generic;
using UnityEngine;

namespace DorviNex
{
    /// <summary>
    /// Sits beside an Animator: forwards its parameters and calls delegates when a clip ends. The
    /// end of a clip is a clip event (UnityEngine.Extensions) carrying the clip name.
    /// </summary>
    public class AnimatorHelper : MonoBehaviour
    {
        // Clip names of this object; their order is agreed with the users
        public string[] animationNames;

        private const string CompleteFunction = "OnAnimatorHelperClipComplete";

        // Clips are shared assets, so each gets the end event once for every animator playing it
        private static HashSet<AnimationClip> _clipsWithEvent = new HashSet<AnimationClip>();

        private Dictionary<string, Action> _completeCallbacks = new Dictionary<string, Action>();
        private Animator _animator;

        private Animator animator
        {
            get
            {
                if (_animator == null)
                {
                    _animator = GetComponent<Animator>();
                }
                return _animator;
            }
        }

        /// <summary>
        /// Calls callback each time the named clip plays to its end.
        /// </summary>
        public void AddCompleteEvent(string clipName, Action callback)
        {
            Action callbacks;
            _completeCallbacks.TryGetValue(clipName, out callbacks);
            _completeCallbacks[clipName] = callbacks + callback;

            AnimationClip[] clips = animator.runtimeAnimatorController.animationClips;
            for (int i = 0; i < clips.Length; i++)
            {
                if (clips[i].name == clipName && _clipsWithEvent.Add(clips[i]))
                {
                    clips[i].AddEvent(CompleteFunction, clips[i].length, clipName);
                }
            }
        }

        // Called by the clip's end event
        public void OnAnimatorHelperClipComplete(string clipName)
        {
            Action callbacks;
            if (_completeCallbacks.TryGetValue(clipName, out callbacks) && callbacks != null)
            {
                callbacks();
            }
        }

        public void SetTrigger(string name)
        {
            animator.SetTrigger(name);
        }

        public void SetBool(string name, bool value)
        {
            animator.SetBool(name, value);
        }

        public void SetInteger(string name, int value)
        {
            animator.SetInteger(name, value);
        }
    }
}

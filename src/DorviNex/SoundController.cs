/*
 * SoundController adds an AudioSource to its object in Awake and loads the clip for `sound` from
 * SoundManager. It can play once at that point, based on `playProbability`. It subscribes to
 * SoundManager's sound-enable callback so disabling sound stops it, and it unsubscribes on
 * destroy.
 */
using UnityEngine;
using FensaTra;

namespace DorviNex
{
    // 放在游戏对象上亲，就给该对象绑定了一种声音，
    // 在Awake函数中声音就会被播放
    public class SoundController : MonoBehaviour
    {
        public bool autoPlayOnAwake = true;
        public float playProbability = 1.0f; // 播放的几率

        public SoundType sound; // 声音类型
        public bool loop;       // 循环播放

        AudioSource _audioSource;

        void Awake()
        {
            _audioSource = gameObject.AddComponent<AudioSource>();

            _audioSource.clip = Singleton<SoundManager>.Instance.GetAudioClip(sound);

            // Automatic playback is turned off so that only the probability check below starts the
            // clip.
            _audioSource.playOnAwake = false;
            _audioSource.loop = loop;

            Singleton<SoundManager>.Instance.soundEnableChangedCallback += SoundEnabledCallback;

            // Random.Range(0f, 1f) can return 1, so a probability of 1 always plays; 0.3 plays in
            // about 30% of Awakes.
            if (autoPlayOnAwake && Singleton<SoundManager>.Instance.isSoundEnable && playProbability >= Random.Range(0f, 1f))
            {
                _audioSource.Play();
            }
        }

        void OnDestroy()
        {
            // Instance is null while the application is quitting, so unsubscribing is skipped
            // then.
            if (Singleton<SoundManager>.Instance)
            {
                Singleton<SoundManager>.Instance.soundEnableChangedCallback -= SoundEnabledCallback;
            }
        }

        public void Play()
        {
            if (_audioSource.isPlaying == false)
            {
                _audioSource.Play();
            }
        }

        public void Stop()
        {
            if (_audioSource.isPlaying == true)
            {
                _audioSource.Stop();
            }
        }

        /// <summary>
        /// Only disabling acts; re-enabling sound does not restart the clip.
        /// </summary>
        private void SoundEnabledCallback(bool enable)
        {
            if (enable == false)
            {
                _audioSource.Stop();
            }
        }
    }
}

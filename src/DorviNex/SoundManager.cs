/*
 * Plays music, looping effects and one-shot effects through three AudioSources. Each clip is
 * chosen by casting a MusicType or SoundType value to an index into musicList or soundList. The
 * on/off flags live in GameManager's player data. Their setters notify subscribers, and turning
 * music off also stops it. Effects are paused and resumed through the global AudioListener.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FensaTra;

namespace DorviNex
{
    public class SoundManager : Singleton<SoundManager>
    {
        public delegate void SoundManagerCallback(bool enable);
        public AudioSource musicAudioSource;
        public AudioSource soundAudioSource;
        public AudioSource loopAudioSource;
        [HideInInspector]
        public SoundManagerCallback soundEnableChangedCallback;
        [HideInInspector]
        public SoundManagerCallback musicEnableChangedCallback;
        [HideInInspector]
        public List<AudioClip> musicList = new List<AudioClip>();
        [HideInInspector]
        public List<AudioClip> soundList = new List<AudioClip>();


        #region Property
        public bool isSoundEnable
        {
            get
            {
                return GameManager.Instance.playerData.isSoundEnable;
            }
            // Turning sound off does not stop a loop that is already playing. It only blocks later
            // PlaySound and PlayLoopSound calls.
            set
            {
                GameManager.Instance.playerData.isSoundEnable = value;
                if (soundEnableChangedCallback != null)
                {
                    soundEnableChangedCallback(value);
                }
            }
        }

        public bool isMusicEnable
        {
            get
            {
                return GameManager.Instance.playerData.isMusicEnable;
            }
            // Disabling music stops the current track before subscribers are told. Enabling it
            // does not restart playback, so PlayMusic must be called again.
            set
            {
                GameManager.Instance.playerData.isMusicEnable = value;
                if (value == false)
                {
                    StopMusic();
                }
                if (musicEnableChangedCallback != null)
                {
                    musicEnableChangedCallback(value);
                }
            }
        }
        #endregion

        #region Music
        /// <summary>
        /// Example: with three clips, a MusicType value of 3 returns without playing. When the
        /// requested clip is already assigned, its loop flag is not changed, and a playing track is
        /// not restarted.
        /// </summary>
        public void PlayMusic(MusicType music, bool loop = true)
        {
            if (isMusicEnable == false)
                return;
            int index = (int)music;
            if (index >= musicList.Count)
            {
                return;
            }

            AudioClip clip = musicList[index];
            if (clip != musicAudioSource.clip)
            {
                musicAudioSource.clip = clip;
                musicAudioSource.loop = loop;
                
                // Keeps music audible while PauseSound has set AudioListener.pause.
                musicAudioSource.ignoreListenerPause = true;
            }

            if (!musicAudioSource.isPlaying)
            {
                musicAudioSource.Play();
            }
        }

        public void StopMusic()
        {
            if (musicAudioSource != null &&
                musicAudioSource.isPlaying)
            {
                musicAudioSource.Stop();
            }
        }

        /// <summary>
        /// Pausing keeps the playback position, so ResumeMusic continues from there, unlike
        /// StopMusic.
        /// </summary>
        public void PauseMusic()
        {
            if (musicAudioSource != null)
            {
                musicAudioSource.Pause();
            }
        }

        public void ResumeMusic()
        {
            if (musicAudioSource != null)
            {
                musicAudioSource.UnPause();
            }
        }
        #endregion

        #region LoopSound
        /// <summary>
        /// Only one loop plays at a time. A different sound takes over loopAudioSource's clip, and
        /// a source that is already playing is not started again.
        /// </summary>
        public void PlayLoopSound(SoundType sound)
        {
            if (isSoundEnable == false)
                return;
            int index = (int)sound;
            if (index >= soundList.Count)
            {
                return;
            }

            AudioClip clip = soundList[index];
            if (clip != loopAudioSource.clip)
            {
                loopAudioSource.clip = clip;
                loopAudioSource.loop = true;
            }

            if (!loopAudioSource.isPlaying)
            {
                loopAudioSource.Play();
            }
        }

        public void StopLoopSound()
        {
            if (loopAudioSource != null && loopAudioSource.isPlaying)
            {
                loopAudioSource.Stop();
            }
        }
        #endregion

        #region Sound
        public void PlaySound(SoundType sound)
        {
            if (isSoundEnable == false)
                return;
            int index = (int)sound;
            AudioClip clip;
            // The assignment inside the condition runs only when the index is in range, so a short
            // list and a null slot both return silently.
            if (index >= soundList.Count || (clip = soundList[index]) == null)
            {
                return;
            }
            // PlayOneShot lets several effects overlap on the one source.
            soundAudioSource.PlayOneShot(clip);
        }

        /// <summary>
        /// Silences all sources except a music source already set up by PlayMusic, which ignores
        /// listener pause.
        /// </summary>
        public void PauseSound()
        {
            AudioListener.pause = true;
        }

        public void ResumeSound()
        {
            AudioListener.pause = false;
        }

        /// <summary>
        /// Unlike PlaySound, this makes no range or null check, so the value must fall within
        /// soundList.
        /// </summary>
        public AudioClip GetAudioClip(SoundType sound)
        {
            return soundList[(int)sound];
        }
        #endregion
    }
}

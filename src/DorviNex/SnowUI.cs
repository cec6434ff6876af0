/*
 * Shows a particle-snow overlay. Open advances the child ParticleSystem by startTime before
 * playing it. Close only stops emission and sets a flag, and Update calls base.Close once every
 * particle, including those in child systems, has died.
 */
namespace DorviNex
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    
    using FensaTra;
    using UnityEngine.SceneManagement;

    public class SnowUI : UIBase
    {
        /// <summary>
        /// 第一次播放时的开始帧
        /// </summary>
        public int startTime;

        private ParticleSystem _particle;

        private bool _needClose;


        private void Awake()
        {
            _particle = GetComponentInChildren<ParticleSystem>();
        }

        private void Update()
        {
            if (_needClose)
            {
                if (_particle && !_particle.IsAlive(true))
                {
                    _needClose = false;
                    base.Close();
                }
            }
        }

        public override void Open()
        {
            base.Open();
            // Simulate pre-runs the system by startTime seconds, so playback starts as if it had
            // already been running that long.
            _particle.Simulate(startTime);
            _particle.Play();
            _needClose = false;
        }

        public override void Close()
        {
            _particle.Stop();
            _needClose = true;
        }
    }
}

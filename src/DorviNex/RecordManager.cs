/*
 * Routes screen recording to one of two backends behind a single start, stop and replay interface,
 * checking HEPlatform first and using Everyplay only when HEPlatform reports recording unavailable
 * and Everyplay supports recording. inRecording is set by a successful start and cleared by a
 * successful stop. Once Start has subscribed, Everyplay readiness changes are passed on to
 * readyForRecording.
 */
using UnityEngine;
using FensaTra;

namespace DorviNex
{
    public class RecordManager : Singleton<RecordManager>
    {
        public bool inRecording { get; private set; }
        public bool enableRecordInLevel { get; set; }

        public delegate void ReadyForRecording(bool enable);

        public ReadyForRecording readyForRecording;

        /// <summary>
        /// True when either backend could record, using the same test that StartRecord, StopRecord
        /// and ReplayLastRecord use to choose a branch.
        /// </summary>
        public bool IsRecordAvailable()
        {
            return HEPlatform.IsRecordingAvailable() ||
                (Everyplay.IsSupported() && Everyplay.IsRecordingSupported());
        }

        /// <summary>
        /// Unity calls this before the first frame, so Everyplay readiness changes are only
        /// forwarded after that point.
        /// </summary>
        public void Start()
        {
            Everyplay.ReadyForRecording += OnEveryPlayReadyForRecording;
        }

        private void OnEveryPlayReadyForRecording(bool enabled)
        {
            if (readyForRecording != null)
            {
                readyForRecording(enabled);
            }
        }

        /// <summary>
        /// A recording already in progress is stopped first, so a second call restarts rather than
        /// stacks. Returns false when neither backend can record.
        /// </summary>
        public bool StartRecord()
        {
            if (inRecording)
            {
                StopRecord();
            }
            if (HEPlatform.IsRecordingAvailable())
            {
                HEPlatform.StartRecording();
                inRecording = true;
                return true;
            }
            else if (Everyplay.IsSupported() && Everyplay.IsRecordingSupported())
            {
                Everyplay.StartRecording();
                inRecording = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Chooses the backend by the same availability test as StartRecord, not by which one
        /// started. inRecording is cleared only when a backend is found.
        /// </summary>
        public bool StopRecord()
        {
            if (HEPlatform.IsRecordingAvailable())
            {
                HEPlatform.StopRecording();
                inRecording = false;
                return true;
            }
            else if (Everyplay.IsSupported() && Everyplay.IsRecordingSupported())
            {
                Everyplay.StopRecording();
                inRecording = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Does nothing when neither backend is available.
        /// </summary>
        public void ReplayLastRecord()
        {
            if (HEPlatform.IsRecordingAvailable())
            {
                HEPlatform.DisplayRecordingContent();
            }
            else if (Everyplay.IsSupported() && Everyplay.IsRecordingSupported())
            {
                Everyplay.PlayLastRecording();
            }
        }
    }
}

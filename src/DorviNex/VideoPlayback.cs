/*
 * Playback button that is shown only when recording is enabled for the level, and that asks
 * RecordManager to replay the last recording.
 */
using FensaTra;
using UnityEngine;
using UnityEngine.UI;

namespace DorviNex
{
    public class VideoPlayback : MonoBehaviour
    {
        public Button playbackBtn;

        // Use this for initialization
        void Start()
        {
            if (playbackBtn != null)
            {
                playbackBtn.onClick.AddListener(OnPlayBack);
            }
        }

        void OnEnable()
        {
            // OnEnable runs before Start on the first enable, so visibility is set even before the
            // listener is attached.
            playbackBtn.gameObject.SetActive(Singleton<RecordManager>.Instance.enableRecordInLevel);
        }

        void OnPlayBack()
        {
            Singleton<RecordManager>.Instance.ReplayLastRecord();
        }

    }
}

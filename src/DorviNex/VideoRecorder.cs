/*
 * Recording controls whose two buttons start hidden. The start button appears once RecordManager
 * raises readyForRecording, and it is interactable only when a recording is available. Starting
 * and stopping switch the level's recording flag and swap which button is visible.
 */
using FensaTra;
using UnityEngine;
using UnityEngine.UI;

namespace DorviNex
{
    public class VideoRecorder : MonoBehaviour
    {
        public Button recStartBtn;
        public Button recStopBtn;

        void Awake()
        {
            recStartBtn.gameObject.SetActive(false);
            recStopBtn.gameObject.SetActive(false);
        }

        void Start()
        {
            recStartBtn.onClick.AddListener(OnStartRec);
            recStopBtn.onClick.AddListener(OnStopRec);
            Singleton<RecordManager>.Instance.readyForRecording += OnReadyForRecording;
        }

        void OnReadyForRecording(bool enabled)
        {
            recStartBtn.gameObject.SetActive(true);
            // The button is shown in every case; availability only decides whether it can be
            // pressed.
            recStartBtn.interactable = Singleton<RecordManager>.Instance.IsRecordAvailable();
        }

        void OnStartRec()
        {
            Singleton<DCManager>.Instance.HitVideoRecorder();
            Singleton<RecordManager>.Instance.StartRecord();
            Singleton<RecordManager>.Instance.StopRecord();
            Singleton<RecordManager>.Instance.enableRecordInLevel = true;
            recStartBtn.gameObject.SetActive(false);
            recStopBtn.gameObject.SetActive(true);
        }

        void OnStopRec()
        {
            Singleton<RecordManager>.Instance.enableRecordInLevel = false;
            recStartBtn.gameObject.SetActive(true);
            recStopBtn.gameObject.SetActive(false);
        }
    }
}

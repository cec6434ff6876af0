/*
 * Runs a callback once, or repeatedly, after a delay in seconds using MonoBehaviour Invoke.
 * CreateTimer adds a Timer to a shared object named TimerHelper, creating that object if it is not
 * found, and fills in the settings. Unity then calls Start, which schedules the calls; Stop
 * cancels every pending invoke on this component.
 */
using UnityEngine;

public class Timer : MonoBehaviour
{
    public delegate void TimerCallback();

    //参数
    public float interval;
    public bool repeat;
    public TimerCallback callback;
    public string name = string.Empty;

    public static Timer CreateTimer(float interval, TimerCallback callback, bool repeat = false, string name = "")
    {
        GameObject helper = GameObject.Find("TimerHelper");
        if (helper == null)
        {
            helper = new GameObject("TimerHelper");
        }
        Timer timer = helper.AddComponent<Timer>();
        timer.interval = interval;
        timer.callback = callback;
        timer.repeat = repeat;
        timer.name = name;

        return timer;
    }

    public void Start()
    {
        if (repeat)
        {
            // Invoke finds the method by its name string, so renaming onTimerComplete stops the
            // timer from firing.
            InvokeRepeating("onTimerComplete", interval, interval);
        }
        else
        {
            Invoke("onTimerComplete", interval);
        }
    }

    public void Stop()
    {
        CancelInvoke();
    }

    private void onTimerComplete()
    {
        if (callback != null)
        {
            callback();
        }
    }
}

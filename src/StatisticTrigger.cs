/*
 * Reports enable and disable events of its GameObject to ServerStatistics. The disable report
 * carries how long the object stayed enabled.
 */
using System;
using UnityEngine;

public class StatisticTrigger : MonoBehaviour
{
    public string action;
    public string message;
    public bool enableOnStart;
    public bool sendCloseWithTimeOnDisable;
    private float timer;
    void OnEnable()
    {
        timer = Time.realtimeSinceStartup;
        if (enableOnStart)
        {
            ServerStatistics.Instance.AddStatistic(action + "_enable", message);
        }
    }

    void OnDisable()
    {
        // timer switches here from start time to elapsed seconds. For example, enabled at 12.5 s
        // and disabled at 20 s sends "7.5", formatted with the current culture.
        timer = Time.realtimeSinceStartup - timer;
        if (sendCloseWithTimeOnDisable)
        {
            // Errors while sending are only logged, so disabling the object goes on regardless.
            try
            {
                ServerStatistics.Instance.AddStatistic(action + "_disable", timer.ToString());
            }
            catch (Exception exc)
            {
                Debug.Log(exc.ToString());
                Debug.Log("WARNING AFTER TRY");
            }

        }
    }
}

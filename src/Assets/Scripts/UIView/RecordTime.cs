/*
 * Accumulates play time: while a game is playing, Update adds unscaled frame time and, once 10
 * seconds have built up, adds 10 to the total and saves it through DBManager. The RecordTimeChang
 * event zeroes the total (true) or saves it with the pending fraction (false).
 */
using UnityEngine;

public class RecordTime : MonoBehaviour
{
    private int interval = 10;

    private float totaltime;
    private float savetime;

    void Awake()
    {
        totaltime = DBManager.GetGameTime();
        EventCenter.AddListener<bool>(GameEvent.RecordTimeChang, OnRecordTimeChang);
    }

    void OnRecordTimeChang(bool play)
    {
        if (play)
        {
            Restart();
        }
        else
        {
            OnStop();
        }
    }

    void Restart()
    {
        savetime = 0;
        totaltime = 0;
        DBManager.SetGameTime((int)totaltime);
    }


    void OnStop()
    {
        totaltime += savetime;
        DBManager.SetGameTime((int)totaltime);
    }

    void Update()
    {
        if (DataManager.userData.Playing())
        {
            float deltatime = Time.unscaledDeltaTime;
            // Frames longer than one second are dropped, so a pause or hitch adds nothing.
            if (deltatime <= 1)
            {
                savetime += deltatime;
            }

            // E.g. savetime 10.3 becomes 0.3 and the total gains 10; the stored value is the total
            // truncated to int.
            if (savetime >= interval)
            {
                savetime -= interval;
                totaltime += interval;
                DBManager.SetGameTime((int)totaltime);
            }
        }
    }
}

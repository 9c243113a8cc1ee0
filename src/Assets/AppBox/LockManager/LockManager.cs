/*
 * Keeps named timed locks that block a repeated action until a duration has passed. TryLock checks
 * IsLock and sets the lock only when none is active. IsLock returns the remaining time and removes
 * an expired entry when it is queried, so locks end lazily rather than on a timer. Unlocked
 * LockInfo objects go to a cache list, and Lock reuses them.
 */
using UnityEngine;
using System.Collections.Generic;

public class LockManager
{
    static Dictionary<string, LockInfo> lockMap = new Dictionary<string, LockInfo>();
    static List<LockInfo> cacheList = new List<LockInfo>();

    public static bool TryLock(string lockName, float duration, bool isUnScaletime = false)
    {
        if (IsLock(lockName) <= 0)
        {
            Lock(lockName, duration, isUnScaletime);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns 0 when the name is unknown or expired. The remaining time is rounded up to validNum
    /// decimals: 0.123 seconds with validNum 2 gives ceil(12.3)/100 = 0.13.
    /// </summary>
    public static float IsLock(string lockName, int validNum = 2)
    {
        float remain = 0;
        if (lockMap.ContainsKey(lockName))
        {
            LockInfo info = lockMap[lockName];
            // Scaled Time.time stops while the time scale is 0, but unscaled locks keep counting
            // down then.
            float now = info.isUnScaletime ? Time.unscaledTime : Time.time;
            if (now >= info.endtime)
            {
                UnLock(lockName);
            }
            else
            {
                remain = info.endtime - now;
                float scale = Mathf.Pow(10, validNum);
                remain = Mathf.Ceil(remain * scale) / scale;
                if (remain <= 0)
                {
                    remain = 0;
                }
                if (remain == 0)
                {
                    UnLock(lockName);
                }
            }
        }
        return remain;
    }

    /// <summary>
    /// Calling this on an active lock replaces its end time rather than adding to it.
    /// </summary>
    public static void Lock(string lockName, float duration, bool isUnScaletime = false)
    {
        if (!lockMap.ContainsKey(lockName))
        {
            lockMap.Add(lockName, GetLock());
        }
        lockMap[lockName].lockName = lockName;
        lockMap[lockName].isUnScaletime = isUnScaletime;
        lockMap[lockName].endtime = isUnScaletime ? Time.unscaledTime + duration : Time.time + duration;
    }

    /// <summary>
    /// Has no effect when the name has no entry; use Lock to start a new lock.
    /// </summary>
    public static void AddTime(string lockName, float duration)
    {
        if (lockMap.ContainsKey(lockName))
        {
            lockMap[lockName].endtime += duration;
        }
    }

    public static void UnLock(string lockName)
    {
        if (lockMap.ContainsKey(lockName))
        {
            PutLock(lockMap[lockName]);
            lockMap.Remove(lockName);
        }
    }

    /// <summary>
    /// Reused objects are reset before they are handed out, so no stale name or end time carries
    /// over.
    /// </summary>
    static LockInfo GetLock()
    {
        LockInfo info = null;
        if (cacheList.Count > 0)
        {
            info = cacheList[0];
            ClearLock(info);
            cacheList.RemoveAt(0);
        }
        else
        {
            info = new LockInfo();
        }
        return info;
    }

    static void PutLock(LockInfo info)
    {
        cacheList.Add(info);
    }

    static void ClearLock(LockInfo info)
    {
        info.lockName = "";
        info.endtime = 0;
        info.isUnScaletime = false;
    }
}

public class LockInfo
{
    public string lockName;
    public float endtime;
    public bool isUnScaletime;
}

/*
 * Schedules callbacks by tweening a throwaway float from 0 to 1 over the delay and firing the
 * callback on completion. The static overload can follow Time.timeScale. The instance overload
 * always passes false, so it always runs on unscaled time.
 */
using System;
using DG.Tweening;

/// <summary>
/// 延时调用
/// </summary>
public class TweenerManager : MonoSingleton<TweenerManager>
{
    /// <summary>
    /// 延迟执行 isTimeScale:是否受游戏速度影响
    /// </summary>
    public static Tweener DelayDo(float delay, TweenCallback callback, bool isTimeScale = true)
    {
        float t = 0;
        return DOTween.To(() => t, x => t = x, 1f, delay).SetUpdate(!isTimeScale).OnComplete(callback);
    }

    public Tweener DelayDo(float delay, Action callback)
    {
        return DelayDo(delay, new TweenCallback(callback), false);
    }
}

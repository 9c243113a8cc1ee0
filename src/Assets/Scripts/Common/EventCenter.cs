/*
 * A static hub that keeps one combined delegate per GameEvent, so senders and listeners never
 * reference each other. The add and remove overloads all go through two private helpers, and the
 * Broadcast overloads invoke the stored delegate only when it has exactly the Action shape they
 * ask for.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 事件中心 按GameEvent注册、移除、广播
/// </summary>
public static class EventCenter
{
    private static Dictionary<GameEvent, Delegate> eventTable = new Dictionary<GameEvent, Delegate>();

    private static void OnListenerAdding(GameEvent eventType, Delegate callBack)
    {
        eventTable.TryGetValue(eventType, out Delegate d);
        // The first listener fixes the event's delegate type. For example, once an Action<int> is
        // registered, adding a plain Action for the same event throws here.
        if (d != null && d.GetType() != callBack.GetType())
        {
            throw new Exception(string.Format("尝试为事件{0}添加不同类型的委托,当前委托类型为{1},要添加的委托类型为{2}", eventType, d.GetType(), callBack.GetType()));
        }
        // Delegate.Combine treats a null d as empty, so the first listener simply becomes the
        // stored delegate.
        eventTable[eventType] = Delegate.Combine(d, callBack);
    }

    private static void OnListenerRemoving(GameEvent eventType, Delegate callBack)
    {
        if (eventTable.TryGetValue(eventType, out Delegate d))
        {
            d = Delegate.Remove(d, callBack);
            // Removing the last listener yields null, and dropping the key lets a later listener
            // of another type register without the throw above.
            if (d == null)
                eventTable.Remove(eventType);
            else
                eventTable[eventType] = d;
        }
    }

    public static void AddListener(GameEvent eventType, Action callBack)
    {
        OnListenerAdding(eventType, callBack);
    }
    public static void AddListener<T>(GameEvent eventType, Action<T> callBack)
    {
        OnListenerAdding(eventType, callBack);
    }
    public static void AddListener<T1, T2>(GameEvent eventType, Action<T1, T2> callBack)
    {
        OnListenerAdding(eventType, callBack);
    }

    public static void RemoveListener(GameEvent eventType, Action callBack)
    {
        OnListenerRemoving(eventType, callBack);
    }
    public static void RemoveListener<T>(GameEvent eventType, Action<T> callBack)
    {
        OnListenerRemoving(eventType, callBack);
    }
    public static void RemoveListener<T1, T2>(GameEvent eventType, Action<T1, T2> callBack)
    {
        OnListenerRemoving(eventType, callBack);
    }

    public static void Broadcast(GameEvent eventType)
    {
        // If the overload doesn't match the stored type, the cast gives null and the call does
        // nothing rather than throw.
        if (eventTable.TryGetValue(eventType, out Delegate d))
        {
            (d as Action)?.Invoke();
        }
    }
    public static void Broadcast<T>(GameEvent eventType, T arg)
    {
        if (eventTable.TryGetValue(eventType, out Delegate d))
        {
            (d as Action<T>)?.Invoke(arg);
        }
    }
    public static void Broadcast<T1, T2>(GameEvent eventType, T1 arg1, T2 arg2)
    {
        if (eventTable.TryGetValue(eventType, out Delegate d))
        {
            (d as Action<T1, T2>)?.Invoke(arg1, arg2);
        }
    }
}

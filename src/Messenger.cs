/*
 * Global event bus: listeners subscribe to an event name with a callback of zero, one or two
 * arguments, and a broadcast calls every listener of that name at once, in the order they were
 * added. Broadcasting an event nobody listens to, or removing a listener that was never added,
 * does nothing.
 */
using System;
using System.Collections.Generic;

public static class Messenger
{
    private static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    private static void Add(string eventType, Delegate handler)
    {
        Delegate current;
        eventTable.TryGetValue(eventType, out current);
        eventTable[eventType] = Delegate.Combine(current, handler);
    }

    private static void Remove(string eventType, Delegate handler)
    {
        Delegate current;
        if (!eventTable.TryGetValue(eventType, out current))
        {
            return;
        }

        current = Delegate.Remove(current, handler);
        if (current == null)
        {
            eventTable.Remove(eventType);
        }
        else
        {
            eventTable[eventType] = current;
        }
    }

    private static T Get<T>(string eventType) where T : class
    {
        Delegate current;
        eventTable.TryGetValue(eventType, out current);
        return current as T;
    }

    public static void AddListener(string eventType, Callback handler) { Add(eventType, handler); }
    public static void AddListener<T>(string eventType, Callback<T> handler) { Add(eventType, handler); }
    public static void AddListener<T, U>(string eventType, Callback<T, U> handler) { Add(eventType, handler); }

    public static void RemoveListener(string eventType, Callback handler) { Remove(eventType, handler); }
    public static void RemoveListener<T>(string eventType, Callback<T> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U>(string eventType, Callback<T, U> handler) { Remove(eventType, handler); }

    public static void Broadcast(string eventType)
    {
        Callback callback = Get<Callback>(eventType);
        if (callback != null)
        {
            callback();
        }
    }

    public static void Broadcast<T>(string eventType, T arg1)
    {
        Callback<T> callback = Get<Callback<T>>(eventType);
        if (callback != null)
        {
            callback(arg1);
        }
    }

    public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
    {
        Callback<T, U> callback = Get<Callback<T, U>>(eventType);
        if (callback != null)
        {
            callback(arg1, arg2);
        }
    }
}

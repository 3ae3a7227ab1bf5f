// Stand-in for the Messenger event table (global Messenger, Callback delegates); not the maker's code.
using System;
using System.Collections.Generic;

public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);

public static class Messenger
{
    // Listeners by event name; they stay across scene loads.
    public static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    public static void AddListener(string eventType, Callback handler) { Add(eventType, handler); }
    public static void AddListener<T>(string eventType, Callback<T> handler) { Add(eventType, handler); }
    public static void AddListener<T, U>(string eventType, Callback<T, U> handler) { Add(eventType, handler); }
    public static void AddListener<T, U, V>(string eventType, Callback<T, U, V> handler) { Add(eventType, handler); }

    public static void RemoveListener(string eventType, Callback handler) { Remove(eventType, handler); }
    public static void RemoveListener<T>(string eventType, Callback<T> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U>(string eventType, Callback<T, U> handler) { Remove(eventType, handler); }

    public static void Broadcast(string eventType) { Get<Callback>(eventType)?.Invoke(); }
    public static void Broadcast<T>(string eventType, T arg1) { Get<Callback<T>>(eventType)?.Invoke(arg1); }
    public static void Broadcast<T, U>(string eventType, T arg1, U arg2) { Get<Callback<T, U>>(eventType)?.Invoke(arg1, arg2); }
    public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3) { Get<Callback<T, U, V>>(eventType)?.Invoke(arg1, arg2, arg3); }

    static void Add(string eventType, Delegate handler)
    {
        Delegate d;
        // A signature mismatch throws InvalidOperationException here, where Messenger throws its
        // own ListenerException, so a catch written for that type will not see it.
        if (eventTable.TryGetValue(eventType, out d) && d != null && d.GetType() != handler.GetType())
            throw new InvalidOperationException(string.Format("Messenger: listener for \"{0}\" has signature {1}, the event's listeners have {2}",
                eventType, handler.GetType().Name, d.GetType().Name));
        eventTable[eventType] = Delegate.Combine(d, handler);
    }

    static void Remove(string eventType, Delegate handler)
    {
        Delegate d;
        // An event name with no listeners is ignored quietly here, while Messenger throws a
        // ListenerException for it.
        if (!eventTable.TryGetValue(eventType, out d)) return;
        if (d != null && d.GetType() != handler.GetType())
            throw new InvalidOperationException(string.Format("Messenger: cannot remove a {1} listener from \"{0}\" whose listeners are {2}",
                eventType, handler.GetType().Name, d.GetType().Name));
        d = Delegate.Remove(d, handler);
        if (d == null) eventTable.Remove(eventType);
        else eventTable[eventType] = d;
    }

    static T Get<T>(string eventType) where T : Delegate
    {
        Delegate d;
        if (!eventTable.TryGetValue(eventType, out d) || d == null) return null;
        T t = d as T;
        // A mismatch throws InvalidOperationException here, where Messenger throws its own
        // BroadcastException.
        if (t == null)
            throw new InvalidOperationException(string.Format("Messenger: broadcast of \"{0}\" as {1}, but its listeners are {2}",
                eventType, typeof(T).Name, d.GetType().Name));
        return t;
    }
}

/*
 * Keeps one combined delegate per event name in a static dictionary shared by the whole program.
 * The AddListener overloads combine a handler into it. The RemoveListener overloads take a handler
 * out and drop the name once none are left. The DispatchEvent overloads look the delegate up and
 * call it only when its stored type matches the Action type their own arguments imply; otherwise
 * nothing is called.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Event bus: listeners are added, removed and called by event name.
/// </summary>
public static class Messenger
{
    static Dictionary<string, Delegate> m_events = new Dictionary<string, Delegate>();

    static void Add(string eventType, Delegate handler)
    {
        Delegate current;
        // For a new name current stays null, and Delegate.Combine(null, handler) returns handler
        // itself. A handler added twice is called twice on each dispatch.
        m_events.TryGetValue(eventType, out current);
        // Combine throws ArgumentException when the types differ, e.g. AddListener<int> and then
        // AddListener<string> on one name.
        m_events[eventType] = Delegate.Combine(current, handler);
    }

    static void Remove(string eventType, Delegate handler)
    {
        Delegate current;
        if (m_events.TryGetValue(eventType, out current))
        {
            current = Delegate.Remove(current, handler);
            // Null means the last handler is gone, so the key is removed rather than kept with a
            // null value.
            if (current == null)
            {
                m_events.Remove(eventType);
            }
            else
            {
                m_events[eventType] = current;
            }
        }
    }

    static T Get<T>(string eventType) where T : class
    {
        Delegate current;
        m_events.TryGetValue(eventType, out current);
        // "as" gives null both for an unknown name and for a listener of other parameter types, so
        // a mismatched dispatch does nothing.
        return current as T;
    }

    public static void AddListener(string eventType, Action handler) { Add(eventType, handler); }
    public static void AddListener<T>(string eventType, Action<T> handler) { Add(eventType, handler); }
    public static void AddListener<T, U>(string eventType, Action<T, U> handler) { Add(eventType, handler); }
    public static void AddListener<T, U, V>(string eventType, Action<T, U, V> handler) { Add(eventType, handler); }

    public static void RemoveListener(string eventType, Action handler) { Remove(eventType, handler); }
    public static void RemoveListener<T>(string eventType, Action<T> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U>(string eventType, Action<T, U> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U, V>(string eventType, Action<T, U, V> handler) { Remove(eventType, handler); }

    public static void DispatchEvent(string eventType)
    {
        var handler = Get<Action>(eventType);
        // Handlers run at once, in the order they were added; an exception in one stops the rest.
        if (handler != null) handler();
    }
    public static void DispatchEvent<T>(string eventType, T arg1)
    {
        var handler = Get<Action<T>>(eventType);
        if (handler != null) handler(arg1);
    }
    public static void DispatchEvent<T, U>(string eventType, T arg1, U arg2)
    {
        var handler = Get<Action<T, U>>(eventType);
        if (handler != null) handler(arg1, arg2);
    }
    public static void DispatchEvent<T, U, V>(string eventType, T arg1, U arg2, V arg3)
    {
        var handler = Get<Action<T, U, V>>(eventType);
        if (handler != null) handler(arg1, arg2, arg3);
    }
}

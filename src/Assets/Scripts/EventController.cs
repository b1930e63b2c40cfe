/*
 * Keeps one multicast delegate per event type in a static dictionary, so listeners outlive scene
 * loads until they are removed. Add and Remove combine the listener into that delegate or strip it
 * out. Broadcast casts the delegate to the shape it is called with and invokes it. All listeners
 * of one event must share a signature, because Delegate.Combine throws on mismatched types and the
 * casts throw when the broadcast type differs.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 功能：事件中心，按事件类型添加、移除和广播监听
/// </summary>
public static class EventController
{
    private static readonly Dictionary<EventType, Delegate> listeners = new Dictionary<EventType, Delegate>();

    public static void AddListener(EventType eventType, Action listener)
    {
        Add(eventType, listener);
    }

    public static void AddListener<T>(EventType eventType, Action<T> listener)
    {
        Add(eventType, listener);
    }

    public static void RemoveListener(EventType eventType, Action listener)
    {
        Remove(eventType, listener);
    }

    public static void RemoveListener<T>(EventType eventType, Action<T> listener)
    {
        Remove(eventType, listener);
    }

    /// <summary>
    /// 按添加顺序调用该事件的所有监听
    /// </summary>
    public static void Broadcast(EventType eventType)
    {
        // For an event nobody subscribed to, listener stays null and the null-conditional call
        // does nothing.
        listeners.TryGetValue(eventType, out var listener);
        ((Action)listener)?.Invoke();
    }

    /// <summary>
    /// 按添加顺序带参数调用该事件的所有监听
    /// </summary>
    public static void Broadcast<T>(EventType eventType, T arg)
    {
        listeners.TryGetValue(eventType, out var listener);
        ((Action<T>)listener)?.Invoke(arg);
    }

    private static void Add(EventType eventType, Delegate listener)
    {
        listeners.TryGetValue(eventType, out var current);
        // Combining with a null current delegate returns the listener itself.
        listeners[eventType] = Delegate.Combine(current, listener);
    }

    private static void Remove(EventType eventType, Delegate listener)
    {
        listeners.TryGetValue(eventType, out var current);
        // Removing the last listener stores null, which Broadcast treats like no entry. If the
        // same listener was added twice, one call removes only its last occurrence.
        listeners[eventType] = Delegate.Remove(current, listener);
    }
}

/*
 * Registers a callback on a Unity EventTrigger for one event type, reusing the trigger's existing
 * entry for that type when there is one and creating a new entry otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// EventTriggerにイベントを追加するためのクラス
/// </summary>
public static class EventTriggerUtility
{
    /// <summary>
    /// EventTriggerにイベントを追加する
    /// </summary>
    /// <param name="eventTrigger"></param>
    /// <param name="action"></param>
    /// <param name="type"></param>
    public static void Attach(EventTrigger eventTrigger, Action<BaseEventData> action, EventTriggerType type)
    {
        // Only the first entry with this type is reused; calling twice with the same action adds
        // two listeners.
        var entry = eventTrigger.triggers.Find(x => x.eventID == type);

        if (entry == null)
        {
            entry = new EventTrigger.Entry();
            entry.eventID = type;
            entry.callback.AddListener(x => { action.Invoke(x); });
            eventTrigger.triggers.Add(entry);
        }
        else
        {
            entry.callback.AddListener(x => { action.Invoke(x); });
        }
    }

}

/*
 * Publish–subscribe hub keyed by E_EventType. Each name maps to one wrapper holding a multicast
 * delegate: EventInfo<T> for handlers that take a payload, EventInfo for handlers that take none.
 * The first AddEventListener for a name creates the wrapper and so fixes its payload type. Later
 * adds, removes and triggers for that name must use the same form; otherwise the as-cast yields
 * null and the member access throws NullReferenceException.
 */
using System.Collections.Generic;
using UnityEngine.Events;

public abstract class EventInfoBase { }
public class EventInfo<T> : EventInfoBase
{
    public UnityAction<T> actions;

    public EventInfo(UnityAction<T> action)
    {
        actions += action;
    }
}

public class EventInfo : EventInfoBase
{
    public UnityAction actions;

    public EventInfo(UnityAction action)
    {
        actions += action;
    }
}

public class EventCenter : BaseManager<EventCenter>
{
    private Dictionary<E_EventType, EventInfoBase> eventDic = new Dictionary<E_EventType, EventInfoBase>();

    private EventCenter() { }
    public void EventTrigger<T>(E_EventType eventName, T info)
    {
        // Triggering a name that no one has registered does nothing. Once every handler is
        // removed, the wrapper stays with a null delegate, and ?. skips it too.
        if (eventDic.ContainsKey(eventName))
        {
            (eventDic[eventName] as EventInfo<T>).actions?.Invoke(info);
        }
    }

    public void EventTrigger(E_EventType eventName)
    {
        if (eventDic.ContainsKey(eventName))
        {
            (eventDic[eventName] as EventInfo).actions?.Invoke();
        }
    }

    public void AddEventListener<T>(E_EventType eventName, UnityAction<T> func)
    {
        // Adding the same handler twice makes it run twice per trigger; each remove takes away one
        // copy.
        if (eventDic.ContainsKey(eventName))
        {
            (eventDic[eventName] as EventInfo<T>).actions += func;
        }
        else
        {
            eventDic.Add(eventName, new EventInfo<T>(func));
        }
    }

    public void AddEventListener(E_EventType eventName, UnityAction func)
    {
        if (eventDic.ContainsKey(eventName))
        {
            (eventDic[eventName] as EventInfo).actions += func;
        }
        else
        {
            eventDic.Add(eventName, new EventInfo(func));
        }
    }

    public void RemoveEventListener<T>(E_EventType eventName, UnityAction<T> func)
    {
        if (eventDic.ContainsKey(eventName))
        {
            (eventDic[eventName] as EventInfo<T>).actions -= func;
        }
    }

    public void RemoveEventListener(E_EventType eventName, UnityAction func)
    {
        if (eventDic.ContainsKey(eventName))
        {
            (eventDic[eventName] as EventInfo).actions -= func;
        }
    }

    public void Clear()
    {
        eventDic.Clear();
    }

    /// <summary>
    /// Removes the wrapper and all handlers for this name, so the next add can choose a different
    /// payload type.
    /// </summary>
    public void Clear(E_EventType eventName)
    {
        if (eventDic.ContainsKey(eventName))
        {
            eventDic.Remove(eventName);
        }
    }
} 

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

/// <summary>
/// 事件类型 每个事件名对应一种参数形式（见各处的Add/Trigger）
/// </summary>
public enum E_EventType
{
    // 测试用：MonsterTest
    E_Test,
    E_Monster_Dead,
    // 场景异步加载进度 float
    E_SceneLoadChange,
    // 输入 float / KeyCode / int
    E_Input_Horizontal,
    E_Input_Vertical,
    E_Keyboard_Down,
    E_Keyboard_Up,
    E_Keyboard,
    E_Mouse_Down,
    E_Mouse_Up,
    E_Mouse,
    // 拾取物 PickThingObject
    E_Pick_Thing,
    // 最终门钥匙不足 int
    E_Final_Door_Logic,
    // 钥匙、技能书等重要交互 int
    E_Important_Interactable,
}

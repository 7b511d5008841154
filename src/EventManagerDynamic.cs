using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A dynamic UnityEvent class that has an identifier. 
/// </summary>
[System.Serializable]
public class MyDynamicUnityEvent : UnityEvent<EventPayload>
{
    public string eventName;
    /// <summary>
    /// Lists the runtime listeners so they can be printed; it stays in step only through the
    /// Dynamic add and remove methods.
    /// </summary>
    private List<UnityAction<EventPayload>> allListeners; //Keep track of all Listeners

    public MyDynamicUnityEvent()
    {
        allListeners = new List<UnityAction<EventPayload>>();
    }

    public void AddDynamicListener(UnityAction<EventPayload> action)
    {
        base.AddListener(action);
        allListeners.Add(action);
    }

    public void RemoveDynamicListener(UnityAction<EventPayload> action)
    {
        base.RemoveListener(action);
        allListeners.Remove(action);
    }

    public List<UnityAction<EventPayload>> GetAllListeners()
    {
        // Returns the live list, not a copy.
        return allListeners;
    }
}

[System.Serializable]
public class EventPayload
{
    private object payload;

    public EventPayload(object data)
    {
        payload = data;
    }

    /// <summary>
    /// The cast must match the stored type exactly, so an int payload read as float fails. On
    /// failure this returns default(T), such as 0 or null, unless throwException is true.
    /// </summary>
    public T GetPayloadData<T>(bool throwException = false)
    {
        try
        {
            return (T)payload;
        }
        catch (System.Exception e)
        {
            if (throwException)
            {
                throw e;
            }
            else
            {
                Debug.Log("Could not cast to type");
            }
            return default(T);
        }
    }
}

/// <summary>
/// A dynamic event manager that works with strings. Uses C# dictionary to store the events, along with string identifiers.
/// </summary>
public class EventManagerDynamic : MonoBehaviour
{
    [SerializeField]
    private bool debugMode;

    [SerializeField]
    public List<string> eventList = new List<string>(); //List to fill the dictionary in awake, assigns events to all strings

    private Dictionary<string, MyDynamicUnityEvent> eventDictionary = new Dictionary<string, MyDynamicUnityEvent>();

    void Awake()
    {
        // The dictionary made by the field initializer is kept, so listeners added before this
        // manager's Awake stay. Duplicate and empty names in eventList are skipped by
        // CreateEventFromString.
        foreach (string i in eventList)
        {
            CreateEventFromString(i);
        }
    }

    /// <summary>
    /// Creates an event from a string representation.
    /// </summary>
    /// <param name="eventName"></param>
    public void CreateEventFromString(string eventName)
    {
        // Empty names are ignored, and a null name throws here.
        if(eventName.Length > 0)
        {
            MyDynamicUnityEvent result = null;
            eventDictionary.TryGetValue(eventName, out result);
            if (result != null)
            {
                Debug.Log("Warning, Event with name: \"" + eventName + "\" already exists... ignoring creation.");
            }
            else
            {
                MyDynamicUnityEvent newEvent = new MyDynamicUnityEvent();
                eventDictionary.Add(eventName, newEvent);
                newEvent.eventName = eventName; //Assignment for easier removal/search later on
            }
        }
    }

    /// <summary>
    /// Add listener with the eventname. This will allow the event to be triggered later on.
    /// </summary>
    /// <param name="eventName"></param>
    /// <param name="action"></param>
    public void AddListener(string eventName, UnityAction<EventPayload> action) //Custom addlistener that we use the same way we would use the events
    {
        MyDynamicUnityEvent result = null;
        eventDictionary.TryGetValue(eventName, out result);
        // Listening to an unknown name creates the event, unlike Trigger, which only logs an
        // error.
        if (result == null) // if for some reason we dont find an event we will just create a new event in the dictionary
        {
            Debug.Log("Warning, Event with name: \"" + eventName + "\" not found... creating new event");
            CreateEventFromString(eventName);
            // For an empty name, creation was skipped and result stays null; the catch below logs
            // that case.
            eventDictionary.TryGetValue(eventName, out result);
        }
            
        try
        {
            result.AddDynamicListener(action);
        }
        catch (System.Exception e) /*Will occur if name not found*/
        {
            Debug.LogError("Event not found! " + e);
        }        
    }

    /// <summary>
    /// Remove listener with the eventname.
    /// </summary>
    /// <param name="eventName"></param>
    /// <param name="action"></param>
    public void RemoveListener(string eventName, UnityAction<EventPayload> action)
    {
        MyDynamicUnityEvent result = null;
        eventDictionary.TryGetValue(eventName, out result);
        // Removing from an unknown event does nothing.
        if (result != null)
        {
            try
            {
                result.RemoveDynamicListener(action);
            }
            catch (System.Exception e)
            {
                Debug.LogError("Event not found! " + e);
            }
        }
    }

    /// <summary>
    /// Triggers an event. This process is done in sequential steps
    /// </summary>
    /// <param name="name"></param>
    public void Trigger(string name, EventPayload payload)
    {
        MyDynamicUnityEvent result = null;
        eventDictionary.TryGetValue(name, out result);
        if (result != null)
        {
            // An exception from any listener is caught and logged here, so it never reaches the
            // caller.
            try
            {
                result.Invoke(payload);
                if (debugMode)
                {
                    Debug.Log("Invoking Event: " + name);
                    PrintListener(result);
                }                    
            }
            catch (System.Exception e)
            {
                Debug.LogError("Event not found! " + e);
            }
        }
        else
        {
            Debug.LogError("Event: \"" + name + "\" not found! ");
        }
    }

    public void Trigger<T>(string name, T param)
    {
        MyDynamicUnityEvent result = null;
        // Listeners must read this back with GetPayloadData<T> using the same T.
        EventPayload payload = new EventPayload(param);
        eventDictionary.TryGetValue(name, out result);
        if (result != null)
        {
            try
            {
                result.Invoke(payload);
                if (debugMode)
                {
                    Debug.Log("Invoking Event: " + name);
                    PrintListener(result);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Event not found! " + e);
            }
        }
        else
        {
            Debug.LogError("Event: \"" + name + "\" not found! ");
        }
    }

    public void Trigger(string name)
    {
        MyDynamicUnityEvent result = null;
        // Listeners get a payload wrapping null; reading it as a value type returns default.
        EventPayload payload = new EventPayload(null);
        eventDictionary.TryGetValue(name, out result);
        if (result != null)
        {
            try
            {
                result.Invoke(payload);
                if (debugMode)
                {
                    Debug.Log("Invoking Event: " + name);
                    PrintListener(result);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Event not found! " + e);
            }
        }
        else
        {
            Debug.LogError("Event: \"" + name + "\" not found! ");
        }
    }

    /// <summary>
    /// Get an Event
    /// </summary>
    /// <param name="eventName"></param>
    /// <returns></returns>
    public MyDynamicUnityEvent GetEvent(string eventName)
    {
        MyDynamicUnityEvent result = null;
        // Returns null for unknown names and creates no event.
        eventDictionary.TryGetValue(eventName, out result);
        return result;
    }

    /// <summary>
    /// Not implemented.
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    public System.Enum CreateEnum(List<string> list)
    {
        return null;
    }

    private void PrintListener(MyDynamicUnityEvent ev)
    {
        // Only listeners added through AddDynamicListener are listed; persistent listeners set in
        // the inspector are not shown.
        foreach (UnityAction<EventPayload> i in ev.GetAllListeners())
        {
            Debug.Log("Executing " + (i.Target ?? i.Method.DeclaringType).ToString());
        }
    }    
}

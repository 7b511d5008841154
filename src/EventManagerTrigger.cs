using UnityEngine;

/// <summary>
/// Used to trigger events from the event manager for greater control over custom event manager scripts
/// </summary>
public class EventManagerTrigger : MonoBehaviour
{
    [SerializeField]
    [HideInInspector]
    public EventManagerDynamic currentEventManager;
    [SerializeField]
    [HideInInspector]
    public int eventManagerChoiceIndex;
    [SerializeField]
    [HideInInspector]
    public int eventChoiceIndex;
    [SerializeField]
    [HideInInspector]
    public string eventToTrigger;

    /// <summary>
    /// currentEventManager must be assigned before any TriggerEvent call, since none of these
    /// methods check it for null.
    /// </summary>
    public void TriggerEvent()
    {
        currentEventManager.Trigger(eventToTrigger);
    }

    public void TriggerEvent<T>(T param)
    {
        // Listeners must read the value with GetPayloadData<T> using this same T.
        currentEventManager.Trigger<T>(eventToTrigger, param);
    }

    public void TriggerEvent(EventPayload payload)
    {
        currentEventManager.Trigger(eventToTrigger, payload);
    }
}

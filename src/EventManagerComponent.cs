using UnityEngine;

/// <summary>
/// Base class that interacts with the event manager. Derive to create logic on your custom component.
/// Class contains all necessary methods to interact with event manager.
/// </summary>
public class EventManagerComponent : MonoBehaviour
{
    /// <summary>
    /// Indexes and name are filled in through hidden inspector fields; only eventManager and
    /// eventName are used at runtime.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public int eventManagerIndex;
    [SerializeField]
    [HideInInspector]
    public int eventIndex;
    [SerializeField]
    [HideInInspector]
    public EventManagerDynamic eventManager;
    [SerializeField]
    [HideInInspector]
    public string eventName;
    [SerializeField]
    public MyDynamicUnityEvent actionsToTrigger;
    [SerializeField]
    private bool removeListenerOnDisabled;
    public bool startDisabled;
    private bool wasDisabledAlready;

    private void TriggerActions(EventPayload payload)
    {
        actionsToTrigger.Invoke(payload);        
    }

    protected virtual void Awake()
    {
        // TriggerFunction is registered on actionsToTrigger (by OnEnable when
        // removeListenerOnDisabled is set), so every payload from the manager reaches both the
        // inspector actions and the override.
        if (!removeListenerOnDisabled)
            actionsToTrigger.AddListener(TriggerFunction);
        // With no manager assigned, this component never hears eventName and only direct calls to
        // actionsToTrigger reach it.
        if(eventManager != null)
            eventManager.AddListener(eventName, TriggerActions);
    }

    protected virtual void Start()
    {
        // OnDisable sets wasDisabledAlready, so an object already disabled before Start is not
        // hidden again here.
        if(!wasDisabledAlready && startDisabled)
        {
            gameObject.SetActive(false);
        }            
    }

    protected virtual void OnEnable()
    {
        if (removeListenerOnDisabled)
        {
            actionsToTrigger.AddListener(TriggerFunction);
        }        
    }

    protected virtual void OnDisable()
    {
        wasDisabledAlready = true;
        if (removeListenerOnDisabled)
        {
            actionsToTrigger.RemoveListener(TriggerFunction);
        }
    }

    protected virtual void OnDestroy()
    {
        if (eventManager != null)
            eventManager.RemoveListener(eventName, TriggerActions);
    }

    /// <summary>
    /// Main function trigger. This function will be triggered whenever the custom event manager triggers the event.
    /// </summary>
    /// <param name="payload"></param>
    virtual public void TriggerFunction(EventPayload payload)
    {
        // Overrides that skip the base call leave startDisabled set.
        startDisabled = false;
    }
}

/*
 * Shows or hides a UI panel through its CanvasGroup when events arrive. Interactability and
 * raycast blocking always switch together. When includeAlpha is set, alpha also moves between zero
 * and a remembered value. A bool payload picks the state, inverted by inverseToggle, while a null
 * or unreadable payload flips the state tracked in initialState.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class OnEventToggleCanvasGroup : EventManagerComponent
{
    float originalAlpha;

    CanvasGroup canvasGroup;

    public bool inverseToggle;

    public bool initialState = true;

    public bool includeAlpha = true;

    protected override void Awake()
    {
        base.Awake();
        canvasGroup = GetComponent<CanvasGroup>();
        
        originalAlpha = canvasGroup.alpha;

        if(includeAlpha)
        {
            // A group that starts below full alpha counts as hidden, and showing it later restores
            // alpha 1; for example, starting at 0.4 gives initialState false and originalAlpha 1.
            if (Mathf.Approximately(originalAlpha, 1))
            {
                initialState = true;
            } else
            {
                initialState = false;
                originalAlpha = 1;
            }
        }
    }

    public override void TriggerFunction(EventPayload payload)
    {
        base.TriggerFunction(payload);

        if (payload == null)
        {
            Toggle();
            return;
        }

        bool enable;
        try
        {
            enable = payload.GetPayloadData<bool>(true);
        }
        catch
        {
            Toggle();
            return;
        }

        if (inverseToggle)
        {
            enable = !enable;
        }

        if (enable)
        {
            if(includeAlpha)
            {
                canvasGroup.alpha = originalAlpha;
            }

            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
            initialState = true;
        }
        else
        {
            if(includeAlpha)
            {
                canvasGroup.alpha = 0;
            }

            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
            initialState = false;
        }
    }

    /// <summary>
    /// Chooses the direction from initialState rather than reading the CanvasGroup, so that flag
    /// must match what was last applied.
    /// </summary>
    public void Toggle()
    {
        if (initialState)
        {
            if (includeAlpha)
            {
                canvasGroup.alpha = 0;
            }
            
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        }
        else
        {
            if (includeAlpha)
            {
                canvasGroup.alpha = originalAlpha;
            }

            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
        }

        initialState = !initialState;
    }

    public void Toggle(bool enabled)
    {
        // Wraps the bool in a payload so it takes the event path, including the inverseToggle
        // inversion.
        TriggerFunction(new EventPayload(enabled));
    }
}

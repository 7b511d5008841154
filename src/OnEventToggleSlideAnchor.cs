/*
 * Slides a RectTransform's anchors between those captured on wake and targetAnchor, reversing
 * direction on each event whatever the payload holds.
 */
using UnityEngine;

public class OnEventToggleSlideAnchor : EventManagerComponent
{
    RectTransform rTransform;

    Vector4 startAnchor;

    public Vector4 targetAnchor;

    public float animTime = .5f;

    bool targetPosReached;

    protected override void Awake()
    {
        base.Awake();

        rTransform = GetComponent<RectTransform>();

        // Packs anchorMin into x and y and anchorMax into z and w, the layout passed to
        // SmoothTransform alongside targetAnchor.
        startAnchor = new Vector4(rTransform.anchorMin.x, rTransform.anchorMin.y,
                                  rTransform.anchorMax.x, rTransform.anchorMax.y);
    }

    public override void TriggerFunction(EventPayload payload)
    {
        base.TriggerFunction(payload);

        if(!targetPosReached)
        {
            StartCoroutine(UIHelperFunctions.SmoothTransform(rTransform, startAnchor, targetAnchor , animTime, false));
            // The flag flips as soon as the slide starts, so a second event mid-slide starts the
            // return from targetAnchor.
            targetPosReached = true;
        } else
        {
            StartCoroutine(UIHelperFunctions.SmoothTransform(rTransform, targetAnchor, startAnchor, animTime, false));
            targetPosReached = false;
        }
    }

    public void Toggle()
    {
        TriggerFunction(null);
    }
}

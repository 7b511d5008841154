/*
 * Slides a RectTransform's anchored position between its value on wake and targetAnchorPosition,
 * reversing on each event whatever the payload holds. With hideWhenReached, the Canvas on the same
 * object is switched off at one end of the slide. Normally that end is the target; with
 * invertHiding it is the start. The Canvas is switched back on as soon as a slide away from that
 * end begins.
 */
using UnityEngine;

public class OnEventToggleSlideAnchorPosition : EventManagerComponent
{
    RectTransform rTransform;

    Vector2 startAnchor;

    public Vector2 targetAnchorPosition;

    public float animTime = .5f;

    bool targetPosReached;


    [Header("Display Options")]

    public bool hideWhenReached;

    public bool invertHiding;

    Canvas cv;

    protected override void Awake()
    {
        base.Awake();

        rTransform = GetComponent<RectTransform>();

        startAnchor = rTransform.anchoredPosition;

        // Stays null when this object has no Canvas, and every use checks for that.
        cv = GetComponent<Canvas>();
    }

    public override void TriggerFunction(EventPayload payload)
    {
        base.TriggerFunction(payload);

        // Toggle from start anchor, to target anchor
        if (!targetPosReached)
        {
            if(hideWhenReached && invertHiding)
            {
                if(cv != null)
                {
                    cv.enabled = true;
                }
            }

            StartCoroutine(UIHelperFunctions.SmoothTransform(rTransform, startAnchor, targetAnchorPosition, animTime, false,
                () =>
                {
                    if (hideWhenReached && !invertHiding)
                    {
                        if (cv != null)
                        {
                            cv.enabled = false;
                        }
                    }

                }));

            // Flips immediately, so a second event before the slide finishes starts the return
            // slide from targetAnchorPosition.
            targetPosReached = true;
        }
        // Toggle from target anchor, to start anchor
        else
        {
            if (hideWhenReached && !invertHiding)
            {
                if (cv != null)
                {
                    cv.enabled = true;
                }
            }

            StartCoroutine(UIHelperFunctions.SmoothTransform(rTransform, targetAnchorPosition, startAnchor, animTime, false,
                () =>
                {
                    if(hideWhenReached && invertHiding)
                    {
                        if(cv != null)
                        {
                            cv.enabled = false;
                        }
                    }

                }));

            targetPosReached = false;
        }
    }

    public void Toggle()
    {
        TriggerFunction(null);
    }
}

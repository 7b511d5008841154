using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A class providing utility methods for UI animations, including smooth size changes, transformations, and fading effects.
/// </summary>
public class UIHelperFunctions
{
    /// <summary>
    /// Smoothly changes the size of a RectTransform over a specified time.
    /// </summary>
    /// <param name="rect">The RectTransform to resize.</param>
    /// <param name="start">The initial size.</param>
    /// <param name="target">The target size.</param>
    /// <param name="time">The duration of the animation in seconds.</param>
    /// <returns>An enumerator for coroutine execution.</returns>
    public static IEnumerator SmoothExtend(RectTransform rect, Vector2 start, Vector2 target, float time)
    {
        float currentTime = 0.0f;
        // If time is zero or negative the loop never runs, so nothing is assigned, no destroy
        // happens and the coroutine simply ends.
        while (currentTime < time)
        {
            // The first frame always draws the start size, because currentTime is still zero when
            // SmoothStep runs; the final frame jumps to target instead of interpolating.
            rect.sizeDelta = new Vector2(Mathf.SmoothStep(start.x, target.x, currentTime/time), Mathf.SmoothStep(start.y, target.y, currentTime/time));
            currentTime += Time.deltaTime;
            if (currentTime >= time)
            {
                rect.sizeDelta = target;
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Smoothly transforms the anchored position of a RectTransform over a specified time.
    /// </summary>
    /// <param name="rect">The RectTransform to transform.</param>
    /// <param name="start">The starting anchored position.</param>
    /// <param name="target">The target anchored position.</param>
    /// <param name="time">The duration of the animation in seconds.</param>
    /// <param name="destroyOnFinish">If true, destroys the GameObject after the animation completes.</param>
    /// <param name="callback">An optional callback to execute after the animation completes.</param>
    /// <returns>An enumerator for coroutine execution.</returns>
    public static IEnumerator SmoothTransform(RectTransform rect, Vector2 start, Vector2 target, float time, bool destroyOnFinish = false, Action callback = null)
    {
        float currentTime = 0.0f;
        while (currentTime < time)
        {
            // SmoothStep clamps its fraction to 0..1, so a long frame that overshoots time cannot
            // push the position past target before the snap below.
            rect.anchoredPosition = new Vector2(Mathf.SmoothStep(start.x, target.x, currentTime/time), Mathf.SmoothStep(start.y, target.y, currentTime/time));
            // Time.deltaTime is scaled time, so with timeScale at 0 the animation never advances
            // and never finishes.
            currentTime += Time.deltaTime;
            if (currentTime >= time)
            {
                // The exact target is written before destroying, so the callback sees the final
                // position even when the object is about to go.
                rect.anchoredPosition = target;
                if (destroyOnFinish)
                {
                    // Destroy is deferred to the end of the frame, so rect and its GameObject are
                    // still valid when the callback runs right after.
                    GameObject.Destroy(rect.gameObject);
                }
                if (callback != null)
                {
                    // The callback runs only when the animation reaches its end; it never runs if
                    // time is zero or less, or if the coroutine is stopped early.
                    callback();
                }
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Smoothly transforms the anchor positions of a RectTransform over a specified time.
    /// </summary>
    /// <param name="rect">The RectTransform to transform.</param>
    /// <param name="startAnchor">The starting anchor positions (Vector4: min x,y and max x,y).</param>
    /// <param name="targetAnchor">The target anchor positions (Vector4: min x,y and max x,y).</param>
    /// <param name="time">The duration of the animation in seconds.</param>
    /// <param name="destroyOnFinish">If true, destroys the GameObject after the animation completes.</param>
    /// <returns>An enumerator for coroutine execution.</returns>
    public static IEnumerator SmoothTransform(RectTransform rect, Vector4 startAnchor, Vector4 targetAnchor, float time, bool destroyOnFinish = false)
    {
        float currentTime = 0.0f;
        while (currentTime < time)
        {
            rect.anchorMin = new Vector2(Mathf.SmoothStep(startAnchor.x, targetAnchor.x, currentTime/time), Mathf.SmoothStep(startAnchor.y, targetAnchor.y, currentTime/time));
            rect.anchorMax = new Vector2(Mathf.SmoothStep(startAnchor.z, targetAnchor.z, currentTime/time), Mathf.SmoothStep(startAnchor.w, targetAnchor.w, currentTime/time));
            // Pinning the anchored position to zero every frame keeps the rect placed only by its
            // anchors, so any offset set before the call is discarded and not restored at the end.
            rect.anchoredPosition = new Vector2(0.0f, 0.0f);

            currentTime += Time.deltaTime;
            if (currentTime >= time)
            {
                // Only the anchors are snapped here; the anchored position keeps the zero set on
                // the previous frame.
                rect.anchorMin = new Vector2(targetAnchor.x, targetAnchor.y);
                rect.anchorMax = new Vector2(targetAnchor.z, targetAnchor.w);
                if (destroyOnFinish)
                {
                    GameObject.Destroy(rect.gameObject);
                }
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Smoothly fades a CanvasGroup's alpha over a specified time.
    /// </summary>
    /// <param name="cgroup">The CanvasGroup to fade.</param>
    /// <param name="start">The initial alpha value (0.0 to 1.0).</param>
    /// <param name="end">The target alpha value (0.0 to 1.0).</param>
    /// <param name="time">The duration of the fade in seconds.</param>
    /// <param name="destroyOnFinish">If true, destroys the GameObject after the fade completes.</param>
    /// <returns>An enumerator for coroutine execution.</returns>
    public static IEnumerator SmoothFade(CanvasGroup cgroup, float start, float end, float time, bool destroyOnFinish = false)
    {
        float currentTime = 0.0f;
        while (currentTime < time)
        {
            // Example with start 0, end 1, time 0.5: at currentTime 0.25 the fraction is 0.5 and
            // alpha is 0.5, since SmoothStep is symmetric around the midpoint.
            cgroup.alpha = Mathf.SmoothStep(start, end, currentTime/time);
            currentTime += Time.deltaTime;
            if (currentTime >= time)
            {
                cgroup.alpha = end;
                if (destroyOnFinish)
                {
                    GameObject.Destroy(cgroup.gameObject);
                }
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Smoothly fades a CanvasGroup's alpha and optionally toggles its interactable and raycast-blocking states.
    /// </summary>
    /// <param name="cgroup">The CanvasGroup to fade.</param>
    /// <param name="start">The initial alpha value (0.0 to 1.0).</param>
    /// <param name="end">The target alpha value (0.0 to 1.0).</param>
    /// <param name="time">The duration of the fade in seconds.</param>
    /// <param name="toggleInteractable">If true, sets interactable and blocksRaycasts to true at the end.</param>
    /// <param name="destroyOnFinish">If true, destroys the GameObject after the fade completes.</param>
    /// <returns>An enumerator for coroutine execution.</returns>
    public static IEnumerator SmoothFade(CanvasGroup cgroup, float start, float end, float time, bool toggleInteractable, bool destroyOnFinish = false)
    {
        // Unlike the overload without toggleInteractable, this one changes interactable and
        // blocksRaycasts only at the end, never while fading.
        float currentTime = 0.0f;
        while (currentTime < time)
        {
            cgroup.alpha = Mathf.SmoothStep(start, end, currentTime/time);
            currentTime += Time.deltaTime;
            if (currentTime >= time)
            {
                cgroup.alpha = end;
                // The flag is assigned directly, so passing false switches interaction and raycast
                // blocking off at the end rather than leaving them unchanged.
                cgroup.interactable = toggleInteractable;
                cgroup.blocksRaycasts = toggleInteractable;
                if (destroyOnFinish)
                {
                    GameObject.Destroy(cgroup.gameObject);
                }
                yield break;
            }
            yield return null;
        }
    }
}

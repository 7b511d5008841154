/*
 * Polls touches every frame and raises UnityEvents for one- and two-finger begin, move and end,
 * plus tap, hold and all-lifted. The touch count and array are static, so all instances share
 * them. A single touch that begins over UI, or while a UI object is selected, sets isOverUI and
 * silences the per-count events until every finger lifts.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// A potential central hub of logic for all player interactions with the screen.
/// </summary>
namespace DorriVia
{
    public class InputController : MonoBehaviour
    {
        public UnityEvent beginSingleTouch;
        public UnityEvent beginMultiTouch;
        public UnityEvent moveSingleTouch;
        public UnityEvent moveMultiTouch;
        public UnityEvent singleTouchEnded;
        public UnityEvent multiTouchEnded;
        public UnityEvent singleTouchHold;
        public UnityEvent singleTap;
        public UnityEvent allLifted;

        /// <summary>
        /// Static, so with several instances each Update overwrites the count that the multi-touch
        /// end check reads.
        /// </summary>
        static int numberOfTouches;
        private static Touch[] touches;
        Vector2 touchStart;
        float currentTapTime = 0;
        /// <summary>
        /// Times are in seconds; tapMaxViewportDistance is in viewport units, where 1 spans the
        /// screen.
        /// </summary>
        float touchHoldTime = 1.0f;
        float tapTime = 0.25f;
        float tapMaxViewportDistance = 0.01f;
        float touchHoldDeltaTime = 0.0f;

        /// <summary>
        /// Set in Start from a tenth of each screen side: on 1920 by 1080 that is the length of
        /// (192, 108), about 220 pixels.
        /// </summary>
        float touchHoldDelta;
        bool isOverUI = false;

        void Start()
        {
            float deltaX = Screen.width / 10f;
            float deltaY = Screen.height / 10f;
            touchHoldDelta = new Vector2(deltaX, deltaY).magnitude;
        }

        void Update()
        {
            CheckTouches();
        }

        void CheckTouches()
        {
            if (Input.touchCount > 0)
            {
                // Uses the array stored last frame: if it held several fingers and one had ended,
                // fire multiTouchEnded and skip the rest, even over UI.
                if (numberOfTouches > 1)
                {
                    foreach (Touch t in touches)
                    {
                        if (t.phase == TouchPhase.Ended)
                        {
                            //one or multiple touches were removed, consider it as completly removed
                            multiTouchEnded.Invoke();
                            numberOfTouches = Input.touchCount;
                            touches = Input.touches;
                            return;
                        }
                    }
                }

                numberOfTouches = Input.touchCount;
                touches = Input.touches;

                if (!isOverUI)
                {
                    switch (numberOfTouches)
                    {
                        case 1:
                            if (touches[0].phase == TouchPhase.Began)
                            {
                                if (EventSystem.current.currentSelectedGameObject != null || IsPointerOverUI() == true)
                                {
                                    //over ui element or we just send our mouse out and its still active
                                    isOverUI = true;
                                    break;
                                }
                                else
                                {
                                    isOverUI = false;
                                }

                                beginSingleTouch.Invoke();
                                touchStart = Camera.main.ScreenToViewportPoint(touches[0].position);
                            }
                            else if (touches[0].phase == TouchPhase.Moved)
                            {
                                moveSingleTouch.Invoke();
                            }
                            else if (touches[0].phase == TouchPhase.Ended)
                            {
                                singleTouchEnded.Invoke();
                                Vector2 touchEnd = Camera.main.ScreenToViewportPoint(touches[0].position);
                                // currentTapTime grows only on single-touch frames and resets only
                                // when all fingers lift; the ending frame's delta is added after
                                // this test.
                                if (currentTapTime < tapTime && Vector2.Distance(touchEnd, touchStart) < tapMaxViewportDistance)
                                {
                                    singleTap.Invoke();
                                }
                            }

                            // Hold time builds in any single-touch phase while per-frame movement
                            // stays under touchHoldDelta; a larger move adds nothing but does not
                            // reset it.
                            if (touches[0].deltaPosition.magnitude < touchHoldDelta)
                            {
                                touchHoldDeltaTime = touchHoldDeltaTime + Time.deltaTime;
                                // The timer restarts on firing, so a steady press fires
                                // singleTouchHold about once per second.
                                if (touchHoldDeltaTime >= touchHoldTime)
                                {
                                    singleTouchHold.Invoke();
                                    touchHoldDeltaTime = 0.0f;
                                }
                            }
                            currentTapTime = currentTapTime + Time.deltaTime;

                            break;
                        case 2:
                            // Only the first two touches are read; any other phase mix, Stationary
                            // included, counts as a move.
                            if (touches[0].phase == TouchPhase.Began || touches[1].phase == TouchPhase.Began)
                            {
                                beginMultiTouch.Invoke();
                            }
                            else
                            {
                                moveMultiTouch.Invoke();
                            }

                            break;
                        default:
                            // Three or more fingers fire nothing and restart the hold timer.
                            touchHoldDeltaTime = 0.0f;
                            break;
                    }
                }

            }
            else
            {
                // Runs on every frame without touches, so allLifted fires each such frame; the
                // stored touch array is left as it was.
                numberOfTouches = 0;
                touchHoldDeltaTime = 0.0f;
                allLifted.Invoke();
                isOverUI = false;
                currentTapTime = 0.0f;
            }
        }

        /// <summary>
        /// Null before the first touch and shared by all instances.
        /// </summary>
        public Touch[] GetTouches()
        {
            return touches;
        }

        public bool IsPointerOverUI()
        {
            //referencing the EventSystem component 
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            //creating a list to store the result of raycast
            System.Collections.Generic.List<RaycastResult> result = new System.Collections.Generic.List<RaycastResult>();

            //Do the raycast simulation
            EventSystem.current.RaycastAll(eventData, result);

            // A hit from any raycaster the EventSystem knows counts.
            return result.Count > 0;
        }
    }
}

/*
 * Moves, drags and rotates the picked view object from touch input. A picked object outside edit
 * mode follows the centre of the view each frame at holdDistance, resting on any surface found
 * there. In edit mode, a touch that begins on the object drags it across surfaces. Any other swipe
 * while an object is picked turns it about the vertical axis. Selecting turns off the object's
 * gravity and physics while keeping its collider on, and release restores them; for 0.1 s after a
 * pick, justPicked blocks release and drag moves. Objects from "NewObjectLoaded" are picked only
 * once a floor exists, and the follow and selection box run only while a floor exists and the
 * controller is enabled.
 */
using DorriVia.OBJ;
using UnityEngine;

namespace DorriVia.AR
{
    public class ARObjectController : MonoBehaviour
    {
        [HideInInspector] public bool controllerEnabled;
        public LayerMask layerMask;

        private ViewObject pickedObject;
        /// <summary>
        /// Half the model's height from modelInfo.unitySize, used as the distance from its pivot to
        /// its bottom.
        /// </summary>
        private float pickedObjectYExtent;

        private bool objectEditMode;
        /// <summary>
        /// True for 0.1 s after a pick; ReleaseObject and drag moves do nothing meanwhile.
        /// </summary>
        private bool justPicked;

        private float currentFloorHeight;
        /// <summary>
        /// Horizontal plane the drag ray is cast against; it is set at the touched point on the
        /// object and moved by MoveTouchPlaneToRealPlane.
        /// </summary>
        private Plane touchObjectPlane;
        /// <summary>
        /// Height of the touched point above the object's pivot.
        /// </summary>
        private float touchObjectPlaneYOffset;
        /// <summary>
        /// Surface height under the touch when a drag began; it is set to -1000 once the touch
        /// plane has been moved onto a surface during a drag.
        /// </summary>
        private float touchBeginPlaneHeight;
        /// <summary>
        /// This and the next field carry the last object and target positions between
        /// SmoothFollowPoint calls.
        /// </summary>
        private Vector3 lastPosition;
        private Vector3 lastCameraPointPos;
        private Vector2 touchBeginPos;
        private Vector2 touchBeginViewPort;

        /// <summary>
        /// True while a drag is under way; false means swipes rotate.
        /// </summary>
        private bool panMode;
        private float originalYRotation;

        /// <summary>
        /// Objects float a quarter of their half height above surfaces: a half height of 0.5 gives
        /// 0.125.
        /// </summary>
        private float YExtentMultiplier = 4f;
        /// <summary>
        /// Distance from the camera at which a held object is kept, and the range within which
        /// surfaces under the view centre are sought.
        /// </summary>
        private float holdDistance = 3f;
        /// <summary>
        /// Offset from the touched point to the object's pivot, which keeps the grabbed spot under
        /// the finger while dragging.
        /// </summary>
        private Vector3 transformOffset = Vector3.zero;
        private Coroutine waitForFloorRoutine;
        private Coroutine justPickedRoutine;

        private void Awake()
        {
            ARReferences.root.inputController.beginSingleTouch.AddListener(OnBeginSingleTouch);
            ARReferences.root.inputController.moveSingleTouch.AddListener(OnMoveSingleTouch);
            ARReferences.root.inputController.singleTap.AddListener(OnSingleTap);

            ARReferences.root.arEventManager.AddListener("NewObjectLoaded", OnNewObjectLoaded);
        }

        private void Update()
        {
            if (ARReferences.root.arManager.floorFound && controllerEnabled)
            {
                UpdatePickedObject();
                UpdateSelectionBoxPosition();
            }
        }

        public void PickNewObject(ViewObject viewObject)
        {
            // Only the latest pick waits for the floor.
            if (waitForFloorRoutine != null)
                StopCoroutine(waitForFloorRoutine);
            // The object is shown and selected without edit mode, so it then follows the view.
            waitForFloorRoutine = StartCoroutine(WaitForFloor(() =>
            {
                viewObject.gameObject.SetActive(true);
                viewObject.ToggleVisibility(true);
                SelectObject(viewObject, false);
            }));
        }

        /// <summary>
        /// Delay the gravity temporarily
        /// </summary>
        public System.Collections.IEnumerator DelayGravity(float timeInSec)
        {
            var rb = ARModule.currentViewObject?.GetComponentInChildren<Rigidbody>();

            // Gravity is changed only if it was on; afterwards it comes back only if nothing is
            // held, since a held object keeps gravity off.
            if (rb != null && rb.useGravity)
            {
                rb.useGravity = false;

                yield return new WaitForSeconds(timeInSec);

                if (pickedObject == null)
                {
                    rb.useGravity = true;
                }
            }
        }

        public void SelectObject(ViewObject obj, bool editMode)
        {
            // Any held object is released first, even within 0.1 s of the last pick.
            if (pickedObject != null)
            {
                // Cleared so that ReleaseObject does not skip the current object.
                justPicked = false;
                ReleaseObject();
            }

            obj.gameObject.SetActive(true);

            try
            {
                Vector3 bounds = obj.modelInfo.unitySize;

                pickedObject = obj;
                ViewObjectHelper.ToggleCollisionAndGravity(pickedObject, false);
                // The collider is turned back on after the toggle above, so raycasts can still hit
                // the object while gravity stays off.
                pickedObject.GetComponent<Collider>().enabled = true;
                pickedObjectYExtent = bounds.y / 2f;

                justPicked = true;
                if (justPickedRoutine != null)
                    StopCoroutine(justPickedRoutine);
                // Restarted so the 0.1 s window counts from this pick.
                justPickedRoutine = StartCoroutine(JustPicked());

                objectEditMode = editMode;

                SetupSelectionBox(bounds);
                ToggleSelectionBox(true);

                if (objectEditMode)
                {
                    // Raised by the floating offset when selected for editing.
                    pickedObject.transform.position = new Vector3(pickedObject.transform.position.x,
                                                                  pickedObject.transform.position.y + GetObjectFloatingOffset(),
                                                                  pickedObject.transform.position.z);
                }
            }
            catch (System.Exception e)
            {
                Debug.Log("Picked Object not valid! " + e);
            }
        }

        public void ReleaseObject()
        {
            // A release within 0.1 s of a pick is ignored.
            if (pickedObject != null && !justPicked)
            {
                ViewObjectHelper.ToggleCollisionAndGravity(pickedObject, true);

                pickedObject = null;
                objectEditMode = false;

                ToggleSelectionBox(false);
            }
        }

        /// <summary>
        /// A more general approach of releasing the object
        /// </summary>
        public void PickUpObject()
        {
            // Leaving edit mode makes UpdatePickedObject carry the object in front of the camera
            // again; this is skipped within 0.1 s of a pick.
            if (!justPicked)
                objectEditMode = false;
        }

        private System.Collections.IEnumerator WaitForFloor(System.Action callback)
        {
            yield return new WaitUntil(() => ARReferences.root.arManager.floorFound == true);
            // The callback is dropped if AR support is no longer reported once a floor is found.
            if (ARReferences.root.arSetup.arSupport)
                callback.Invoke();
        }

        private void OnNewObjectLoaded(EventPayload payload)
        {
            ViewObject _viewObj = payload.GetPayloadData<ViewObject>();

            if (_viewObj != null)
                PickNewObject(_viewObj);
        }

        private void OnBeginSingleTouch()
        {
            if (controllerEnabled)
            {
                Vector2 currentTouchPos = ARReferences.root.inputController.GetTouches()[0].position;
                touchBeginPos = currentTouchPos;
                // Kept in viewport space for the raycasts in SetTransformOffset and the surface
                // check below.
                touchBeginViewPort = ARReferences.root.arCamera.ScreenToViewportPoint(touchBeginPos);

                if (pickedObject != null)
                {
                    // Rotation base for swipes; UpdateObjectRotation adds to this angle.
                    originalYRotation = pickedObject.transform.localRotation.eulerAngles.y;
                }

                LayerMask viewObjectMask = 1 << LayerMask.NameToLayer("ViewObject");

                GameObject touchedObject = RaycastHelper.GetTouchedObject(currentTouchPos, viewObjectMask, ARReferences.root.arCamera);

                // A touch on the object in edit mode starts a drag; anything else makes later
                // swipes rotate.
                if (touchedObject != null && objectEditMode)
                {
                    panMode = true;
                    SetTransformOffset();

                    bool success;
                    // Looks for a surface under the touch within 8 units; if there is none, the
                    // surface below the object's pivot or the AR floor is used.
                    Vector3 groundPoint = RaycastHelper.GetPointOnObject(touchBeginViewPort, out success, layerMask, ARReferences.root.arCamera, 8f);

                    if (success)
                    {
                        currentFloorHeight = groundPoint.y;
                        touchBeginPlaneHeight = groundPoint.y;
                    }
                    else
                    {
                        currentFloorHeight = GetFloorHeightFromCurrentObjectPosition();
                        touchBeginPlaneHeight = currentFloorHeight;
                    }
                }
                else
                {
                    panMode = false;

                    //Set transform offset to zero if object orientation and not touched
                    if (touchedObject != null && pickedObject == null && !objectEditMode)
                    {
                        // A touch on an object while nothing is held selects it straight into edit
                        // mode.
                        SelectObject(touchedObject.GetComponentInChildren<ViewObject>(), true);
                        transformOffset = Vector3.zero;
                    }
                }
            }
        }

        private void OnSingleTap()
        {
            ReleaseObject();
        }

        /// <summary>
        /// Called when you do a swipe gesture
        /// </summary>
        private void OnMoveSingleTouch()
        {
            if (controllerEnabled)
            {
                if (pickedObject != null)
                {
                    Vector2 currentTouchPos = ARReferences.root.inputController.GetTouches()[0].position;
                    Vector2 currentTouchViewport = ARReferences.root.arCamera.ScreenToViewportPoint(currentTouchPos);

                    if (!panMode)
                    {
                        UpdateObjectRotation();
                    }
                    else if (panMode)
                    {
                        Vector3 planePointHit;
                        // First lifts the touch plane to any surface under the finger within 8
                        // units.
                        bool colliderTouched = MoveTouchPlaneToRealPlane(currentTouchViewport, 8f, out planePointHit);

                        Ray ray = ARReferences.root.arCamera.ViewportPointToRay(currentTouchViewport);
                        float hitDistanceToCamera = 0f;
                        bool planeHit = touchObjectPlane.Raycast(ray, out hitDistanceToCamera);

                        // When the ray misses the touch plane but a surface was found, the plane
                        // is put on that surface. The begin height is set to -1000 so that later
                        // lifts in MoveTouchPlaneToRealPlane are only 0.01.
                        if (colliderTouched && !planeHit)
                        {
                            touchObjectPlane.SetNormalAndPosition(Vector3.up, planePointHit);
                            planeHit = touchObjectPlane.Raycast(ray, out hitDistanceToCamera);

                            touchBeginPlaneHeight = -1000f;
                        }

                        if (planeHit)
                        {
                            Vector3 lookedAtPoint = ray.GetPoint(hitDistanceToCamera);
                            Vector3 lookedAtDirection = lookedAtPoint - ARReferences.root.arCamera.ViewportToWorldPoint(currentTouchViewport);
                            // Angle between the camera-to-hit direction and the horizontal.
                            float angleToPlane = Vector3.Angle(lookedAtDirection, Vector3.ProjectOnPlane(lookedAtDirection, Vector3.up));

                            // Hits 8 units or more away, or with the ray within 1.5 degrees of
                            // horizontal, are ignored.
                            if (hitDistanceToCamera < 8f && angleToPlane > 1.5f)
                            {
                                // The object is set on the surface straight below the touch-plane
                                // hit, shifted by the grab offset; nothing moves within 0.1 s of a
                                // pick.
                                if (Physics.Raycast(lookedAtPoint, Vector3.down, out RaycastHit hit, Mathf.Infinity, layerMask) && !justPicked)
                                {
                                    if (colliderTouched)
                                    {
                                        currentFloorHeight = planePointHit.y;
                                    }

                                    pickedObject.transform.position = new Vector3(hit.point.x + transformOffset.x,
                                                                                   GetObjectFloorYPosition(currentFloorHeight, true),
                                                                                   hit.point.z + transformOffset.z);
                                }
                            }
                        }
                    }
                }
            }
        }

        private System.Collections.IEnumerator JustPicked()
        {
            yield return new WaitForSeconds(0.1f);
            justPicked = false;
        }

        /// <summary>
        /// Update the LOS
        /// </summary>
        private void UpdatePickedObject()
        {
            if (pickedObject != null && !objectEditMode)
            {
                // World point at the view centre, holdDistance in front of the camera.
                Vector3 screenCenter = ARReferences.root.arCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, holdDistance));
                Vector3 rayPoint = RaycastHelper.GetPointOnObject(new Vector2(0.5f, 0.5f), out bool success, layerMask, ARReferences.root.arCamera, holdDistance);

                Vector3 resultPoint;

                // When a surface lies under the view centre within holdDistance, the object sits
                // on it, floating.
                if (success)
                    resultPoint = new Vector3(rayPoint.x, GetObjectFloorYPosition(rayPoint.y, true), rayPoint.z);
                else
                {
                    // In the air, the object's bottom is kept no lower than the floor. Example:
                    // floor -1.4, half height 0.5 and centre -1.2 give a bottom of -1.7, so the
                    // centre moves to -0.9 and then 0.125 is added, giving -0.775.
                    if (screenCenter.y - pickedObjectYExtent < ARReferences.root.arManager.lowestPoint)
                        screenCenter = new Vector3(screenCenter.x, ARReferences.root.arManager.lowestPoint + pickedObjectYExtent, screenCenter.z);

                    resultPoint = new Vector3(screenCenter.x, screenCenter.y + GetObjectFloatingOffset(), screenCenter.z);
                }

                SmoothFollowPoint(pickedObject.gameObject, resultPoint, ref lastPosition, ref lastCameraPointPos, 5f);
            }
        }

        /// <summary>
        /// Follows a moving point; the two ref arguments carry last call's object and point
        /// positions and are updated here.
        /// </summary>
        private void SmoothFollowPoint(GameObject obj, Vector3 pointToFollow, ref Vector3 lastObjectPos, ref Vector3 lastPointPosition, float speed = 5f)
        {
            float delta = Time.deltaTime * speed;
            Vector3 pointVelocity = (pointToFollow - lastPointPosition) / delta;
            Vector3 objDeltaPos = lastObjectPos - lastPointPosition + pointVelocity;
            // For a still target the velocity is zero and the gap shrinks by exp(-delta) each
            // call: at 0.02 s per frame and speed 5, delta is 0.1 and about 90.5% of the gap
            // remains.
            obj.transform.position = pointToFollow - pointVelocity + objDeltaPos * Mathf.Exp(-delta);
            lastObjectPos = obj.transform.position;
            lastPointPosition = pointToFollow;
        }

        /// <summary>
        /// if you have a child object it makes it seem jumping because we are following model object pivot instead of collider center
        /// - this is my sollution
        /// </summary>
        private void SetTransformOffset()
        {
            LayerMask viewObjectMask = 1 << LayerMask.NameToLayer("ViewObject");
            // Unlimited distance, unlike the 8-unit surface checks.
            Vector3 colliderObjHit = RaycastHelper.GetPointOnObject(touchBeginViewPort, out bool success, viewObjectMask, ARReferences.root.arCamera, Mathf.Infinity);

            // On a miss, the plane, its offset and transformOffset keep their previous values.
            if (success)
            {
                touchObjectPlane = new Plane(Vector3.up, colliderObjHit);
                touchObjectPlaneYOffset = colliderObjHit.y - pickedObject.transform.position.y;

                transformOffset = pickedObject.transform.position - colliderObjHit;
            }
        }

        private void UpdateObjectRotation()
        {
            Vector2 currentTouchPos = ARReferences.root.inputController.GetTouches()[0].position;
            // Swipe as a fraction of screen width; one full width turns the object 540 degrees.
            // Example: a 270-pixel leftward swipe on a 1080-pixel width gives 0.25 and adds 135
            // degrees.
            float swipeDistance = (touchBeginPos.x - currentTouchPos.x) / Screen.currentResolution.width;
            Vector3 rotation = pickedObject.transform.localRotation.eulerAngles;
            rotation[1] = originalYRotation + (360f * swipeDistance * 1.5f);

            pickedObject.transform.localRotation = Quaternion.Euler(rotation);
        }

        /// <summary>
        /// Move Plane up and down when we touch the picked object
        /// </summary>
        /// <param name="viewPortTouchPoint">Touch Coordinate at ViewPort Space</param>
        /// <param name="checkingDistance">How far we check from the camera</param>
        private bool MoveTouchPlaneToRealPlane(Vector2 viewPortTouchPoint, float checkingDistance, out Vector3 touchedPos)
        {
            touchedPos = RaycastHelper.GetPointOnObject(viewPortTouchPoint, out bool success, layerMask, ARReferences.root.arCamera, checkingDistance);

            if (success)
            {
                Vector3 newPos = touchedPos;
                // If the surface is more than 0.05 from the drag's starting height, the plane goes
                // 0.01 above it; otherwise it is raised to where the touched spot sits on a
                // floating object. Example: start 0, surface 0.02, offset 0.1, half height 0.5 and
                // float 0.125 give a plane at 0.745, while a surface at 0.8 gives 0.81.
                newPos[1] += Mathf.Abs(touchedPos.y - touchBeginPlaneHeight) > 0.05f ? 0.01f : touchObjectPlaneYOffset + pickedObjectYExtent + GetObjectFloatingOffset();

                touchObjectPlane.SetNormalAndPosition(Vector3.up, newPos);
                return true;
            }

            return false;
        }

        private void SetupSelectionBox(Vector3 size)
        {
            ARReferences.root.selectionBox.SetBoxSize(size);
        }

        private void ToggleSelectionBox(bool visible)
        {
            ARReferences.root.selectionBox.ToggleBoxVisibility(visible);
        }

        private void UpdateSelectionBoxPosition()
        {
            if (pickedObject != null)
            {
                Vector3 localPosOrigin = pickedObject.transform.TransformPoint(Vector3.zero);
                // The ray starts at the object's bottom, half its height below the pivot; with
                // nothing below, the box stays where it was.
                localPosOrigin[1] -= pickedObjectYExtent;

                if (Physics.Raycast(localPosOrigin, Vector3.down, out RaycastHit hit, Mathf.Infinity, layerMask))
                {
                    ARReferences.root.selectionBox.transform.position = hit.point;
                    ARReferences.root.selectionBox.transform.localRotation = pickedObject.transform.rotation;
                }
            }
        }

        private float GetObjectFloorYPosition(float floorHeight, bool floating)
        {
            // Pivot height for an object resting on floorHeight: a floor at -1 and a half height
            // of 0.5 give -0.5, or -0.375 when floating.
            if (floating)
                return floorHeight + pickedObjectYExtent + GetObjectFloatingOffset();
            return floorHeight + pickedObjectYExtent;
        }

        private float GetObjectFloatingOffset()
        {
            return pickedObjectYExtent / YExtentMultiplier;
        }

        private float GetFloorHeightFromCurrentObjectPosition()
        {
            // If nothing is below, the height is the AR floor's.
            if (Physics.Raycast(pickedObject.transform.position, Vector3.down, out RaycastHit hit, Mathf.Infinity, layerMask))
                return hit.point.y;
            return ARReferences.root.arManager.lowestPoint;
        }
    }
}

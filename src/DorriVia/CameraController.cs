/*
 * Orbit camera driven by input events. A single-touch drag rotates the camera handle, and a pinch
 * or the scroll wheel moves a desired-position object along its local z axis. Each frame,
 * CameraFollow places the real camera at that desired position unless geometry lies between it and
 * the handle. LookToViewObject frames a model and sets the zoom limits from the model's size.
 * Awake subscribes to BasicsApp.root.inputController, so the root must already be set by then.
 */
using UnityEngine;
using DorriVia.Utils;

namespace DorriVia
{
    public class CameraController : MonoBehaviour
    { 
        public LayerMask layerMask;
        public bool controllable = true;

        public float floorHeight = 0.05f;

        public GameObject cameraHandle;
        public GameObject desiredCameraPosition;
        public GameObject mainCamera;

        Vector2 mouseStartPos;
        
        Vector2 lastMousePos;

        float originalXRotation;
        float originalYRotation;

        float originalDistance;
        float touchZoomDistance;
        float originalZoom;

        bool wasMultiTouch;

        /// <summary>
        /// The size of the model being viewed, taken from LookToViewObject. The height limits in
        /// UpdateCameraHeight are based on it.
        /// </summary>
        Vector3 currentModelSize = Vector3.one;

        float cameraHeightSpeedFactor = 0.25f;

        /// <summary>
        /// Allowed range for the desired position's local z. x is the farthest value and y is the
        /// closest. LookToViewObject replaces the default range of -10 to 0.
        /// </summary>
        Vector2 scrollLimits = new Vector2(-10f, 0f);

        bool scrollUpdating;
        float scrollVelocity;
        float oldScrollVelocity;

        void Awake()
        {
            BasicsApp.root.inputController.beginSingleTouch.AddListener(OnBeginSingleTouch);
            BasicsApp.root.inputController.moveSingleTouch.AddListener(OnMoveSingleTouch);

            BasicsApp.root.inputController.beginMultiTouch.AddListener(OnBeginMultiTouch);
            BasicsApp.root.inputController.moveMultiTouch.AddListener(OnMoveMultiTouch);
        }

        /// <summary>
        /// Does nothing until the desired position, handle and camera references are set and
        /// control is enabled. Zoom is applied before the follow step, so the camera uses this
        /// frame's zoom.
        /// </summary>
        void Update()
        {
            if (desiredCameraPosition && controllable && cameraHandle != null && mainCamera != null)
            {
                UpdateScrollWheel();
                CameraFollow();
            }
        }

        void OnBeginSingleTouch()
        {
            if (controllable)
            {
                mouseStartPos = Input.mousePosition;

                // The start angles are stored so each drag step is computed from the start of the
                // gesture rather than added up frame by frame.
                originalXRotation = cameraHandle.transform.localRotation.eulerAngles.x;
                originalYRotation = cameraHandle.transform.localRotation.eulerAngles.y;

                // eulerAngles.x is reported in 0..360, so a pitch of 350 becomes -10 here. This
                // keeps it in the same range as the ±85 clamp in OnMoveSingleTouch.
                if (originalXRotation < 0)
                {
                    originalXRotation += 360;
                }
                else if (originalXRotation > 90)
                {
                    originalXRotation -= 360;
                }
            }
        }

        void OnMoveSingleTouch()
        {

            if (controllable)
            {
                // The first single-touch move after a pinch restarts the drag from here, so the
                // rotation does not jump back to the angles from before the pinch.
                if (wasMultiTouch)
                {
                    OnBeginSingleTouch();
                    wasMultiTouch = false;
                }

                Vector2 mousePos = Input.mousePosition;

                // The offsets are fractions of the screen resolution. Dragging right gives a
                // negative diffX, and dragging up gives a negative diffY.
                float diffX = (mouseStartPos.x - mousePos.x) / Screen.currentResolution.width;
                float diffY = (mouseStartPos.y - mousePos.y) / Screen.currentResolution.height;

                Vector3 newRot = cameraHandle.transform.localRotation.eulerAngles;
                // A full screen height of drag changes pitch by 180 degrees, and a full width
                // changes yaw by 720 degrees. For example, dragging right by half the width adds
                // 360 * 0.5 * 2 = 360 degrees of yaw.
                newRot[0] = originalXRotation + 360 * diffY /2;
                newRot[1] = originalYRotation + 360 * -diffX * 2;
              
                // When the pitch hits ±85, the start point moves to the current mouse y and the
                // base angle becomes the clamped angle. Dragging back then responds at once
                // instead of first undoing the overshoot.
                if(newRot[0] < -85 || newRot[0] > 85)
                {
                    newRot[0] = Mathf.Clamp(newRot[0], -85f, 85f);
                    mouseStartPos.y = mousePos.y;
                    originalXRotation = newRot[0];
                }

                cameraHandle.transform.localRotation = Quaternion.Euler( newRot );
            }
        }

        void OnBeginMultiTouch()
        {
            Vector2 startFirst, startSecond;
            // Needs at least two touches from GetTouches. The start distance between them and the
            // start zoom become the base for OnMoveMultiTouch.
            startFirst = BasicsApp.root.inputController.GetTouches()[0].position;
            startSecond = BasicsApp.root.inputController.GetTouches()[1].position;
            touchZoomDistance = Mathf.Abs((startSecond - startFirst).magnitude);
            originalZoom = desiredCameraPosition.transform.localPosition.z;
            wasMultiTouch = true;
        }

        void OnMoveMultiTouch()
        {
            if (controllable)
            {
                Vector2 newFirst, newSecond;
                newFirst = BasicsApp.root.inputController.GetTouches()[0].position;
                newSecond = BasicsApp.root.inputController.GetTouches()[1].position;

                float newZoom = Mathf.Abs((newSecond - newFirst).magnitude);
                // The start distance divided by the current distance scales the start zoom. For
                // example, fingers moving from 200 to 400 pixels apart give a stretch of 0.5, so z
                // goes from -4 to -2 and the camera comes closer before the clamp.
                float stretch = touchZoomDistance / newZoom;

                Vector3 zoom = desiredCameraPosition.transform.localPosition;
                zoom[2] = originalZoom * stretch;
                zoom[2] = Mathf.Clamp(zoom[2], scrollLimits.x, scrollLimits.y);
                desiredCameraPosition.transform.localPosition =  zoom;
            }
        }

        void UpdateScrollWheel()
        {
            if (controllable)
            {
                Vector3 temp = desiredCameraPosition.transform.localPosition;

                // Wheel input is ignored while the pointer is over UI, so scrolling a panel does
                // not zoom.
                if (Input.mouseScrollDelta.magnitude > 0 && !BasicsApp.root.inputController.IsPointerOverUI())
                {
                    scrollUpdating = true;

                    if (Input.mouseScrollDelta.y > 0)
                    {
                        if (scrollVelocity < 0)
                        {
                            scrollVelocity = 0;
                        }
                        // The step is deltaTime times the handle-to-camera distance times 10, so
                        // zooming is faster when the camera is far away. For example, 0.016 * 5 *
                        // 10 = 0.8 units this frame. Positive wheel y moves z toward 0, which is
                        // closer.
                        scrollVelocity = Time.deltaTime * Vector3.Distance(cameraHandle.transform.position, mainCamera.transform.position) * 10;
                    }
                    else if (Input.mouseScrollDelta.y < 0)
                    {
                        if (scrollVelocity > 0)
                        {
                            scrollVelocity = 0;
                        }
                        scrollVelocity = -Time.deltaTime * Vector3.Distance(cameraHandle.transform.position, mainCamera.transform.position) * 10;
                    }
                }

                temp[2] += scrollVelocity;
                temp[2] = Mathf.Clamp(temp[2], scrollLimits.x, scrollLimits.y);
                desiredCameraPosition.transform.localPosition = temp;
            }

            if (!(Input.mouseScrollDelta.magnitude > 0))
            {
                if (scrollUpdating)
                {
                    // Needed for better scroll wheel smoothness. Otherwise the update is too fast and too irregular 
                    if (scrollVelocity > 0 || scrollVelocity < 0)
                    {
                        scrollVelocity -= oldScrollVelocity * 0.05f * Time.deltaTime;
                    }

                    if (Mathf.Abs(scrollVelocity) < 0.06f)
                    {
                        scrollVelocity = 0;
                        scrollUpdating = false;
                    }
                }

                scrollVelocity = 0;
            }
            else
            {
                // The last velocity used while the wheel is still moving is stored for the decay
                // branch.
                oldScrollVelocity = scrollVelocity;
            }
        }

        /// <summary>
        /// While the right mouse button is held, vertical mouse movement since the last frame
        /// raises or lowers the handle. lastMousePos is updated every call, even without the
        /// button.
        /// </summary>
        void UpdateCameraHeight()
        {
            if (controllable)
            {
                if (Input.GetMouseButton(1))
                {
                    float yMouseAxis = lastMousePos.y - Input.mousePosition.y;
                    Vector3 temp = cameraHandle.transform.localPosition;
                    temp[1] += yMouseAxis * Time.deltaTime * cameraHeightSpeedFactor;
                    // The height is kept between the floor plus a tenth of the model height and
                    // 1.5 times the model height. For a model 2 units tall and a floor of 0.05,
                    // that range is 0.25 to 3.
                    temp[1] = Mathf.Clamp(temp[1], floorHeight + currentModelSize.y / 10, currentModelSize.y * 1.5f);
                    cameraHandle.transform.localPosition = temp;
                }

                lastMousePos = Input.mousePosition;
            }
        }

        public void LookToViewObject(OBJ.ViewObject viewObject, Vector3 positionOffset, Vector3 rotationOffset, bool heightOffset = false, float distance = 2.0f)
        {
            if (viewObject != null)
            {
                // Returns early when the new model's unitySize equals the stored size, so framing
                // and limits are left unchanged.
                if (currentModelSize.Equals(viewObject.modelInfo.unitySize)) return;
                currentModelSize = viewObject.modelInfo.unitySize;

                CameraUtility.LookAtObject(cameraHandle, desiredCameraPosition, viewObject.gameObject, viewObject.modelInfo, positionOffset, rotationOffset, heightOffset, distance);

                Vector3 size = viewObject.modelInfo.unitySize;
                float distanceScale = Mathf.Max(new float[] { size.x, size.y, size.z });

                // The zoom limit goes out to ten times the model's largest dimension. For example,
                // a size of (1, 2, 0.5) allows z from -20 to 0.
                scrollLimits = new Vector2(-distanceScale * 10, 0f);
            }
        }

        void CameraFollow()
        {
            RaycastHit hit;
            // The ray goes from the handle toward the desired position and stops at that distance.
            // It only hits colliders in layerMask.
            Physics.Raycast(cameraHandle.transform.position, desiredCameraPosition.transform.position - cameraHandle.transform.position, out hit, Vector3.Distance(desiredCameraPosition.transform.position, cameraHandle.transform.position), layerMask);

            if (hit.collider == null)
            {
                mainCamera.transform.position = desiredCameraPosition.transform.position;
                mainCamera.transform.rotation = desiredCameraPosition.transform.rotation;
            }
            else
            {
                // When the ray is blocked, the camera moves to the hit point and turns toward the
                // handle, so the blocking collider does not cover the view.
                mainCamera.transform.position = hit.point;
                mainCamera.transform.LookAt(cameraHandle.transform);
            }
        }
    }
}

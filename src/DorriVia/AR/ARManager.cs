/*
 * Tracks the AR floor height and moves the shared floor plane to it, using plane reports from
 * "PlaneUpdate" events and ambient light from "LightEstimationUpdate". FindNewFloor starts a
 * search: it parks the floor at the 1000 sentinel and restarts the session, and the next
 * qualifying plane reported becomes the floor and sets floorFound. In occlusion mode the floor
 * drops to the lowest plane seen, and other planes stay visible and solid. Leaving that mode moves
 * the floor to the nearest plane under the current view object. Low-light warnings are raised only
 * while no floor has been found.
 */
using System.Collections;
using UnityEngine;

namespace DorriVia.AR
{
    public class ARManager : MonoBehaviour
    {
        /// <summary>
        /// Floor height in world units; 1000 means no floor has been found yet.
        /// </summary>
        [HideInInspector] public float lowestPoint { get; private set; } = 1000;
        [HideInInspector] public bool floorSearching;
        [HideInInspector] public bool floorFound;
        /// <summary>
        /// Last warning state sent or queued, so each change is reported once.
        /// </summary>
        private bool lightWarningState;

        private bool planeOcclusionMode;
        /// <summary>
        /// When false, PlaneCheck ignores every plane report.
        /// </summary>
        private bool planeCheckEnabled = true;

        private GameObject floorPlane => ARReferences.root.floorPlane;

        // Start is called before the first frame update
        private void Start()
        {
            ARReferences.root.arEventManager.AddListener("PlaneUpdate", PlaneCheck);
            ARReferences.root.arEventManager.AddListener("LightEstimationUpdate", payload => UpdateLightEstimation(payload.GetPayloadData<float>()));
        }

        public void DisablePlaneChecking()
        {
            planeCheckEnabled = false;
        }

        public void EnablePlaneChecking()
        {
            planeCheckEnabled = true;
        }

        public void EnableOcclusionMode()
        {
            planeOcclusionMode = true;
            // This can only lower the floor, because the search starts from the current
            // lowestPoint.
            lowestPoint = GetLowestFloorHeight();
            floorPlane.transform.position = new Vector3(0f, lowestPoint, 0f);
            // Gravity on the current view object is paused for half a second while the floor moves
            // under it.
            StartCoroutine(ARReferences.root.playerController.DelayGravity(0.5f));
            ARReferences.root.arWrapper.TogglePlanes(planeOcclusionMode);
        }

        public void DisableOcclusionMode()
        {
            planeOcclusionMode = false;
            lowestPoint = GetCurrentObjectFloorHeight();
            floorPlane.transform.position = new Vector3(0f, lowestPoint, 0f);
            ARReferences.root.arWrapper.TogglePlanes(planeOcclusionMode);
        }

        public void FindNewFloor(bool forceReset = false)
        {
            // Runs when a reset is forced or no floor exists yet. Otherwise the existing floor is
            // announced again and any low-light warning is cleared.
            if(forceReset || (!forceReset && !floorFound))
            {
                floorSearching = true;
                floorPlane.transform.position = new Vector3(0, 1000, 0);
                lowestPoint = 1000f;

                ARReferences.root.arWrapper.RestartSession();

                // Cleared so that PlaneCheck takes the next plane outside the 0.25 band as the
                // floor.
                floorFound = false;
            }
            else if (!forceReset && floorFound)
            {
                ARReferences.root.arEventManager.Trigger("NewFloorFound");
                ARReferences.root.arEventManager.Trigger("LowLightWarning", false);
            }
        }

        /// <summary>
        /// Event callback from AR Planes (Used for checking the lowest floor around the location)
        /// </summary>
        private void PlaneCheck(EventPayload payload)
        {
            if (planeCheckEnabled)
            {
                GameObject hitPlane = payload.GetPayloadData<GameObject>();
                // Planes within 0.25 of the floor count as the floor itself. Example: with the
                // floor at -1.2, a plane at -1.1 gives 0.1, so that plane's renderers and
                // colliders are switched off.
                float difference = Mathf.Abs(floorPlane.transform.position.y - hitPlane.transform.localPosition.y);

                // Taken from the plane's root, so the whole preview copy is switched on or off
                // together.
                Renderer[] renderer = hitPlane.transform.root.GetComponentsInChildren<Renderer>();
                Collider[] collider = hitPlane.transform.root.GetComponentsInChildren<Collider>();

                if (difference < 0.25f)
                {
                    foreach (Renderer rend in renderer)
                    {
                        rend.enabled = false;
                    }

                    foreach (Collider col in collider)
                    {
                        col.enabled = false;
                    }
                }
                else if (lowestPoint > hitPlane.transform.localPosition.y && planeOcclusionMode || !floorFound)
                {
                    floorPlane.transform.position = new Vector3(0, hitPlane.transform.localPosition.y, 0);
                    lowestPoint = hitPlane.transform.localPosition.y;

                    floorFound = true;

                    floorPlane.SetActive(true);
                    floorSearching = false;

                    ARReferences.root.arEventManager.Trigger("NewFloorFound");

                    foreach (Renderer rend in renderer)
                    {
                        rend.enabled = false;
                    }

                    foreach (Collider col in collider)
                    {
                        col.enabled = false;
                    }
                }
                else
                {
                    // A plane that is neither the floor nor a new floor shows and collides only in
                    // occlusion mode.
                    foreach (Renderer rend in renderer)
                    {
                        rend.enabled = planeOcclusionMode;
                    }

                    foreach (Collider col in collider)
                    {
                        col.enabled = planeOcclusionMode;
                    }
                }
            }
        }

        /// <summary>
        /// Find the next floor around the current object position
        /// </summary>
        /// <returns>Return the floor height; 1000f = no floor found</returns>
        private float GetCurrentObjectFloorHeight()
        {
            // Falls back to the current floor when no plane qualifies.
            float foundHeight = lowestPoint;
            float objectYPos = -1000f;
            float objectSize = 0f;

            if(ARModule.currentViewObject != null)
            {
                objectYPos = ARModule.currentViewObject.gameObject.transform.position.y;
                objectSize = ARModule.currentViewObject.modelInfo.unitySize.y / 2f;
            }

            // Planes must lie at or below the point 90% of the way from the object's centre down
            // to its bottom. Example: an object at y 0 with size.y 1 has a half size of 0.5,
            // giving a limit of -0.45, so planes at -0.5 and -1.2 yield -0.5. With no object the
            // limit is -1000.
            float highestYObjectPos = objectYPos - (objectSize * 0.9f);
            float currentSmallestPlaneDistance = 1000f;

            foreach (GameObject plane in ARReferences.root.arWrapper.allPlanes)
            {
                if (plane != null)
                {
                    if (plane.transform.localPosition.y <= highestYObjectPos)
                    {
                        float planeDistance = Mathf.Abs(highestYObjectPos - plane.transform.localPosition.y);
                        if (planeDistance < currentSmallestPlaneDistance)
                        {
                            currentSmallestPlaneDistance = planeDistance;
                            foundHeight = plane.transform.localPosition.y;
                        }
                    }
                }
            }

            return foundHeight;
        }

        /// <summary>
        /// Find the lowest floor around the location
        /// </summary>
        /// <returns>Return the floor height; 1000f = no floor found</returns>
        private float GetLowestFloorHeight()
        {
            float foundHeight = lowestPoint;

            foreach (GameObject plane in ARReferences.root.arWrapper.allPlanes)
            {
                if (plane != null)
                {
                    if (plane.transform.localPosition.y < foundHeight)
                    {
                        foundHeight = plane.transform.localPosition.y;
                    }
                }
            }

            return foundHeight;
        }

        private void UpdateLightEstimation(float ambientIntensity)
        {
            if (!floorFound)
            {
                // 250 is the threshold in both directions; an intensity of exactly 250 changes
                // nothing.
                if (ambientIntensity < 250f && !lightWarningState)
                {
                    StartCoroutine(InvokeLightWarning(true));
                    lightWarningState = true;
                }
                else if (ambientIntensity > 250f && lightWarningState)
                {
                    StartCoroutine(InvokeLightWarning(false));
                    lightWarningState = false;
                }
            }
        }

        private IEnumerator InvokeLightWarning(bool state)
        {
            // After the half-second wait the event is sent only if the flag still holds this
            // state, so a warning reversed during the wait is dropped.
            yield return new WaitForSeconds(0.5f);

            if(state == lightWarningState)
                ARReferences.root.arEventManager.Trigger("LowLightWarning", state);
        }
    }
}

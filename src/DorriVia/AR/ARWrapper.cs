/*
 * Connects the ARCore session and plane events to the AR event manager. Start subscribes to
 * ARCoreSetup's static plane events and records every created plane in allPlanes, and each frame
 * forwards the light estimate. Public methods restart the session, switch plane finding, and show
 * or hide the known planes.
 */
using System.Collections.Generic;
using UnityEngine;

using GoogleARCore;

namespace DorriVia.AR
{
    public class ARWrapper : MonoBehaviour
    {
        public GameObject arCoreSessionObj;

        public GameObject arKitPlanePreview;
        public GameObject arCorePlanePreview;

        public List<GameObject> allPlanes {get;set;}
        public Material occlusionMaterial;
        public Material shadowMaterial;
        public Material planeVisualizer;
        public Material floorPlaneVisualizer;
        
        float lightEstimate;

        ARCoreSession session;

        void Start()
        {
            ARCoreSetup.planeCreatedEvent += InvokePlaneCreatedEvent;
            ARCoreSetup.planeUpdatedEvent += InvokePlaneUpdatedEvent;

            session = arCoreSessionObj.GetComponent<ARCoreSession>();

            allPlanes = new List<GameObject>();
        }
        
        void Update()
        {
            UpdateLightEstimation();
        }

        void UpdateLightEstimation()
        {
            // PixelIntensity is read from the current frame and sent on every Update under
            // "LightEstimationUpdate" as a float payload.
            lightEstimate = Frame.LightEstimate.PixelIntensity;
            
            ARReferences.root.arEventManager.Trigger("LightEstimationUpdate", lightEstimate);
        }
        
        
        #region Arcore
        public void RestartSession()
        {
            if(session != null)
            {
                StartCoroutine(ResetSession(() => 
                {
                    if(ARReferences.root.arSetup.arSupport)
                    foreach(var plane in allPlanes)
                    {
                    }
                }));
            }
        }

        /// <summary>
        /// Re-enables the session component and waits one frame before invoking the callback.
        /// </summary>
        System.Collections.IEnumerator ResetSession(System.Action callback)
        {       
            session.enabled = true;
            yield return null;
            callback();
        }

        /// <summary>
        /// The plane-finding mode becomes Horizontal or Disabled, and then the session's OnEnable
        /// or OnDisable is called directly instead of changing the component's enabled flag.
        /// </summary>
        public void TogglePlaneFinding (bool enabled)
        {
            if(enabled)
            {
                session.SessionConfig.PlaneFindingMode = DetectedPlaneFindingMode.Horizontal;
                session.OnEnable ();
            }
            else
            {
                session.SessionConfig.PlaneFindingMode = DetectedPlaneFindingMode.Disabled;
                session.OnDisable ();
            }
        }

        public void TogglePlanes (bool enabled)
        {
            foreach(var plane in allPlanes)
            {
                if(plane != null)
                {
                    // Works on the plane's whole root hierarchy, so every renderer and collider
                    // under the same root is switched, not just those on the plane object.
                    var renderers = plane.transform.root.GetComponentsInChildren<Renderer>();

                    foreach(var renderer in renderers)
                    {
                        renderer.enabled = enabled;
                    }

                    var colliders = plane.transform.root.GetComponentsInChildren<Collider>();

                    foreach(var col in colliders)
                    {
                        col.enabled = enabled;
                    }
                }
            }

            // Destroyed planes compare equal to null in Unity; they are skipped in the loop and
            // then pruned here.
            allPlanes.RemoveAll (p => p == null);
        }

        private void InvokePlaneUpdatedEvent(GameObject plane)
        {
            // Both handlers need an UpdatePreviewPlane among the children of the plane's parent,
            // and a plane with no parent throws here. Meshes are refreshed before listeners are
            // notified.
            plane.transform.parent.GetComponentInChildren<UpdatePreviewPlane>().UpdateCollider();
            ARReferences.root.arEventManager.Trigger("PlaneUpdate", plane);
        }

        private void InvokePlaneCreatedEvent(GameObject plane)
        {
            plane.transform.parent.GetComponentInChildren<UpdatePreviewPlane>().UpdateCollider();
            // Only the created event adds to allPlanes, so each plane is listed once as long as
            // creation fires once per plane.
            allPlanes.Add(plane);
            ARReferences.root.arEventManager.Trigger("PlaneCreated", plane);
        }
        #endregion

    }
}

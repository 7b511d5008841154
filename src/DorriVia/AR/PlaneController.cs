/*
 * Groups detected planes into height layers and fades planes depending on which layer the camera's
 * centre ray is on. AddNewPlane, driven by the "PlaneCreated" event, files each new plane's root
 * under the first layer within 0.1 of its local height, or under a new layer. CheckPlaneHit runs
 * every frame while AR is supported and switches the current layer. LeaveCurrentLayer releases the
 * planes of the layer being left. currentPlaneLayer is the state these paths share.
 */
using UnityEngine;

namespace DorriVia.AR
{
    public class PlaneController : MonoBehaviour
    {
        /// <summary>
        /// Null when no layer is current; the first layer created becomes current, and it is
        /// cleared whenever the centre ray misses or hits the floor.
        /// </summary>
        PlaneLayer currentPlaneLayer;
        System.Collections.Generic.List<PlaneLayer> allLayers = new System.Collections.Generic.List<PlaneLayer>();

        void Start()
        {
            ARReferences.root.arEventManager.AddListener("PlaneCreated", AddNewPlane);
        }

        private void Update()
        {
            if(ARReferences.root.arCamera != null && ARReferences.root.arSetup.arSupport)
                CheckPlaneHit();
        }

        private void AddNewPlane(global::EventPayload payload)
        {
            var plane = payload.GetPayloadData<GameObject>(false);

            plane.transform.root.GetComponentInChildren<PlaneFade>().StartFade(false);

            foreach (var layer in allLayers)
            {
                // Layers are checked in creation order and the first match wins, even if a later
                // layer is closer. For example, with layers at 0.0 and 0.15, a plane at 0.08 joins
                // the 0.0 layer.
                if(layer.CompareHeight(plane.transform.localPosition.y))
                {
                    // Layers store the plane's root GameObject. Heights here come from local y,
                    // while CheckPlaneHit compares them with the world-space hit point.
                    layer.GetAllPlanes().Add(plane.transform.root.gameObject);
                    
                    return;
                }
            }

            PlaneLayer newLayer = new PlaneLayer(plane.transform.localPosition.y);
            allLayers.Add(newLayer);
            newLayer.GetAllPlanes().Add(plane.transform.root.gameObject);

            if(currentPlaneLayer == null)
            {
                currentPlaneLayer = newLayer;
            }
        }

        void CheckPlaneHit()
        {
            var ray = ARReferences.root.arCamera.ViewportPointToRay(new Vector3(0.5f,0.5f,0));
            RaycastHit hit;
            
            // Casts 100 units from the viewport centre against the Default layer only, so objects
            // on the "3DUI" layer are not hit.
            if(Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("Default")))
            {
                if(hit.collider != null)
                {
                    // Hitting "Floor", or hitting nothing, leaves the current layer, so the next
                    // plane hit counts as a switch.
                    if(hit.collider.gameObject.name.Equals("Floor") == false)
                    {
                        // If the hit is on a plane but no other layer matches its height, the
                        // current layer stays as it is.
                        foreach (var layer in allLayers)
                        {
                            // Hitting the current layer changes nothing. For example, with the
                            // current layer at 0.0 and a hit at y 0.72 near a layer at 0.75, that
                            // layer's planes fade in and start listening, and then the old layer
                            // is left.
                            if(layer != currentPlaneLayer)
                            {
                                if(layer.CompareHeight(hit.point.y))
                                {                                
                                    layer.GetAllPlanes().RemoveAll (item => item == null);
                                    
                                    foreach(var plane in layer.GetAllPlanes())
                                    {
                                        if(plane != null)
                                        {
                                            var fader = plane.transform.root.GetComponentInChildren<PlaneFade>();
                                            fader.StartFade(true);
                                            fader.AddListener();
                                        }
                                    }
    
                                    // Runs before the reassignment so that the listeners are
                                    // removed from the old layer's planes, not from the new ones.
                                    LeaveCurrentLayer();
                                    currentPlaneLayer = layer;
                                    
                                    break;
                                }   
                            }
                        }
                    }
                    else
                    {
                        LeaveCurrentLayer();
                    }
                }
                else
                {
                    LeaveCurrentLayer();
                }
            }
            else
            {
                LeaveCurrentLayer();
            }
        }

        /// <summary>
        /// The planes of the layer left stop listening for updates, so they fade out 4 s later.
        /// </summary>
        void LeaveCurrentLayer()
        {
            if(currentPlaneLayer != null)
            {
                foreach(var plane in currentPlaneLayer.GetAllPlanes())
                {
                    if(plane != null)
                    {
                        var fader = plane.transform.root.GetComponentInChildren<PlaneFade>();
                        fader.RemoveListener();
                    }
                }
            }

            currentPlaneLayer = null;
        }
    }

    /// <summary>
    /// A height bucket with one reference height, fixed at creation, and the plane roots filed
    /// under it; adding planes never moves the height.
    /// </summary>
    class PlaneLayer
    {
        System.Collections.Generic.List<GameObject> allPlanes;
        float layerHeight;
        float bufferHeight = 0.1f;

        public PlaneLayer(float height)
        {
            allPlanes = new System.Collections.Generic.List<GameObject>();
            layerHeight = height;
        }

        public bool CompareHeight(float value)
        {
            // The test is strictly less than 0.1, so a value exactly 0.1 away falls outside the
            // layer.
            if(Mathf.Abs(layerHeight - value) < bufferHeight)
            {
                return true;
            }

            return false;
        }

        public System.Collections.Generic.List<GameObject> GetAllPlanes()
        {
            // Returns the live list, so callers' Add and RemoveAll change the layer itself.
            return allPlanes;
        }
    }
}

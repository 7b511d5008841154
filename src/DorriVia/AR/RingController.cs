/*
 * Drives a ring of 3D UI buttons. Awake moves the hierarchy to the "3DUI" layer. Init caches
 * renderers and colliders, subscribes to single touches, hides the pan button and deactivates
 * everything. Each touch raycasts the 3DUI layer and passes hits to the RingButton on the hit
 * object's parent. Update turns the buttons to the camera's heading. ToggleActive uses the cached
 * arrays, so Init must run before it.
 */
using UnityEngine;
using System.Collections;
using DorriVia.OBJ;

namespace DorriVia.AR
{
    public class RingController : MonoBehaviour 
    {
        Renderer[] renderers;
        BoxCollider[] colliders;

        public GameObject buttons;
        public GameObject buttonsRotator;

        public RingButton dropButton;
        public RingButton panButton;


        void Awake()
        {
            ObjUtility.ChangeLayerRecursive(gameObject, "3DUI");
        }
        
        public void Init()
        {
            // Inactive children are included so that ToggleActive can later re-enable renderers
            // and colliders that start hidden.
            colliders = GetComponentsInChildren<BoxCollider>(true);
            renderers = GetComponentsInChildren<Renderer>(true);

            ARReferences.root.inputController.beginSingleTouch.AddListener (OnBeginSingleTouch);

            ToggleButtonVisibility(panButton, false);
            ToggleActive(false);
            
            StartCoroutine(RotateButtons());
        }

        void Update()
        {
            if(ARReferences.root.arCamera != null && ARReferences.root.arSetup.arSupport)
                FollowCameraRotation();
        }

        void OnBeginSingleTouch()
        {
            if(ARReferences.root.arCamera != null)
            {
                Vector2 position = ARReferences.root.inputController.GetTouches()[0].position;

                // Only the first touch is tested. The RingButton is looked up on the hit object's
                // parent, so a button's collider must sit on a child of the button.
                var hitObject = RaycastHelper.GetTouchedObject(position, (1 << LayerMask.NameToLayer ("3DUI")), ARReferences.root.arCamera, 1000f, "GroundControl");
                
                if(hitObject != null)
                {
                    var parent = hitObject.transform.parent;

                    if(parent != null)
                    {
                        var ringButton = parent.GetComponent<RingButton>();

                        if(ringButton != null)
                        {
                            ringButton.OnHit();
                        }
                    }
                }
            }
        }

        void FollowCameraRotation()
        {
            // Only the yaw comes from the camera, and the buttons keep their own pitch and roll.
            // For example, a camera at (30, 90, 0) and buttons at (0, 10, 0) leave the buttons at
            // (0, 90, 0).
            var camEuler = buttons.transform.rotation.eulerAngles;
            camEuler[1] = ARReferences.root.arCamera.transform.rotation.eulerAngles.y;

            buttons.transform.rotation = Quaternion.Euler (camEuler);
        }

        public void ToggleActive(bool enabled)
        {
            foreach(var renderer in renderers)
            {
                renderer.enabled = enabled;
            }

            foreach(var col in colliders)
            {
                col.enabled = enabled;
            }
        }

        public void ToggleButtonVisibility(RingButton btn, bool enabled)
        {
            btn.ToggleVisibility(enabled);
            StartCoroutine(RotateButtons());
        }

        IEnumerator RotateButtons()
        {
            // The one-frame wait lets activation changes made just before, such as
            // ToggleVisibility, show up in the collider query.
            yield return null;
            int activeButtons = 0;
            Collider[] _colliders = buttonsRotator.transform.GetComponentsInChildren<Collider>(false);

            foreach(var col in _colliders)
            {
                if(col.gameObject.activeInHierarchy)
                {
                    activeButtons ++;
                }
            }
        
            Vector3 newRotation = buttonsRotator.transform.localRotation.eulerAngles;
            // Counts colliders, not buttons. An even count sets the rotator's yaw to 14 degrees
            // and an odd count sets it to 0; for example, two active colliders give 14 and one
            // gives 0.
            if(activeButtons % 2 == 0)
            {
                newRotation[1] = 14f;
            }
            else
            {
                newRotation[1] = 0f;
            }

            buttonsRotator.transform.localRotation = Quaternion.Euler(newRotation);        
        }
    }
}

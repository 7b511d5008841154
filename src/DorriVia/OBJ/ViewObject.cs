/*
 * Manages a placed model. On wake it moves itself and every child to the "ViewObject" layer. It
 * applies rotation changes and announces them as a "ModelUpdated" event, re-applies model info
 * when such an event arrives, and switches all child renderers and colliders on or off together.
 */
using UnityEngine;

namespace DorriVia.OBJ
{
    // Use this script whenever turning on or off a visible mesh
    public class ViewObject : MonoBehaviour
    {
        public float scaleFactor { get; private set; } = 1;

        public ModelInfo modelInfo;

        /// <summary>
        /// True once the object has been hidden; it starts false, so a fresh object counts as
        /// shown.
        /// </summary>
        bool hidden;

        private void Awake()
        {
            ObjUtility.ChangeLayerRecursive(gameObject, "ViewObject");
        }

        public void RotateViewObject(Vector3 rotationOffset)
        {
            transform.Rotate(rotationOffset);
            // Stores the resulting world rotation in the model info, because ApplyModelInfo
            // rebuilds rotation from these Euler angles.
            modelInfo.Rotation = transform.rotation.eulerAngles;

            BasicsApp.root.appEventManager.Trigger<ViewObject>("ModelUpdated", this);
        }

        public void OnModelUpdated(EventPayload payload)
        {           
            var vo = payload.GetPayloadData<ViewObject>(false);

            if (vo != null)
            {
                // The payload object's model info is applied to this object, so the sender need
                // not be the receiver.
                ObjUtility.ApplyModelInfo(gameObject, vo.modelInfo);

                // Needs a BoxCollider. The factor is the diagonal of its bounds, wherever the object
                // stands: for example, extents of (1,1,1) give 1.732 x 2, which is about 3.46.
                scaleFactor = GetComponent<BoxCollider>().bounds.extents.magnitude * 2;
            }
        }

        /// <summary>
        /// Passing hidden as the target state shows a hidden object and hides a shown one.
        /// </summary>
        public void ToggleVisibility() => ToggleVisibility(hidden);

        public void ToggleVisibility(bool state, bool forceToggle = false, bool includeGravity = false)
        {
            // Acts only when the requested state differs from the current one, unless forceToggle
            // is set; for example, state true on a shown object does nothing.
            if ((state && hidden) || (!state && !hidden) || forceToggle)
            {
                Renderer[] rs = GetComponentsInChildren<Renderer>();
                Rigidbody rb = GetComponentInChildren<Rigidbody>();
                Collider[] cs = GetComponentsInChildren<Collider>();

                foreach (Renderer r in rs)
                {
                    r.enabled = state;
                }

                foreach (Collider c in cs)
                {
                    c.enabled = state;
                }

                if (rb != null && includeGravity)
                {
                    rb.useGravity = state;
                }

                hidden = !state;
            }
        }
    }
}

using Newtonsoft.Json;
using UnityEngine;

namespace DorriVia.OBJ
{
    public class ObjUtility
    {
        /// <summary>
        /// Wraps the imported model in a pivot at its bounds centre, lets saved model info override
        /// the measured values, and returns the ViewObject added to that pivot.
        /// </summary>
        public static ViewObject SetupGameObject(GameObject parentObj, ModelInfo modelInfo = null, bool recalculateNormals = true, bool addCollider = true, bool sizeCheck = false)
        {
            GameObject pivot = null;

            // The bounds below are read in world space, so the model is moved to the origin first
            // to make the measured Center relative to it.
            parentObj.transform.position = Vector3.zero;

            // Populate ModelInfo for new model
            ModelInfo mi;
            Bounds rendererBounds = GetRendererBounds(parentObj);
            mi = CreateDefaultModelInfo();
            mi.Center = rendererBounds.center; // bounds are in world space
            mi.Size = rendererBounds.size;
            // The measured size is taken as millimetres; for example, a size of 2000 x 500 x 1000
            // gives a unitySize of 2 x 0.5 x 1.
            mi.unitySize = rendererBounds.size * .001f;

            // Replace new model info with imported model info
            if (modelInfo != null)
            {
                // An empty or missing Scale keeps the default "mm".
                if (!string.IsNullOrEmpty(modelInfo.Scale))
                {
                    mi.Scale = modelInfo.Scale;
                }

                // modelInfoRaw must be set, as it is when the info is built from JSON bytes. A
                // Center or Size missing from the JSON keeps the measured bounds.
                if (modelInfo.modelInfoRaw.Center != null)
                {
                    mi.Center = modelInfo.Center;
                }

                if (modelInfo.modelInfoRaw.Size != null)
                {
                    mi.Size = modelInfo.Size;
                }

                // Rotation is always copied, so saved info without a rotation shows the model
                // unrotated.
                mi.Rotation = modelInfo.Rotation;
            }

            if (sizeCheck)
            {
                Debug.Log("Model Magnitude: " + mi.unitySize.magnitude);
                // CheckSize may switch the unit to "cm" or "m" when the model would be under 0.2
                // units across.
                CheckSize(mi, .2f);
            }

            pivot = CreateCenterPivot(parentObj, mi);

            ViewObject vo = pivot.AddComponent<ViewObject>();
            vo.modelInfo = mi;

            if (recalculateNormals)
            {
                RecalculateNormals(pivot);
            }

            if (addCollider)
            {
                var bc = pivot.AddComponent<BoxCollider>();
                // The size is in model units on the pivot, so the pivot's unit scale makes the
                // collider match: 2000 mm x 0.001 gives 2 units.
                bc.size = mi.Size;

                var rb = pivot.AddComponent<Rigidbody>();
                // Gravity is off and rotation is frozen so that physics does not move the model on
                // its own.
                rb.useGravity = false;
                rb.freezeRotation = true;
            }

            ApplyModelInfo(pivot, mi);
            PlaceObjOnFloor(pivot, mi);

            return vo;
        }

        /// <summary>
        /// With the parent at the origin and a centre C, the model ends up at -C under a pivot at
        /// the origin. For example, a centre of (0,1,0) puts the model at (0,-1,0), so it turns
        /// about its middle.
        /// </summary>
        public static GameObject CreateCenterPivot(GameObject parentObj, ModelInfo modelInfo = null)
        {
            GameObject pivot = new GameObject();
            var parentPos = parentObj.transform.position;
            /* Because positioning can be changed directly in the modelInfo.Center we allow this to exists for later.
            Basically we have the bounds of the mesh, but with the center position we calculate the new local
            positions of each object.
            */
            Vector3 pivotCenter;
            if (modelInfo == null)
            {
                pivotCenter = GetRendererBounds(parentObj).center;
            }
            else
            {
                pivotCenter = modelInfo.Center;
            }
            pivot.transform.position = pivotCenter;
            parentObj.transform.SetParent(pivot.transform,true);
            pivot.transform.position = parentPos;
            return pivot;
        }

        /// <summary>
        /// Merges the world bounds of all renderers, inactive ones included. With no renderers it
        /// logs an error and returns zero-size bounds at the origin.
        /// </summary>
        public static Bounds GetRendererBounds(GameObject parentObj)
        {
            var rs = parentObj.GetComponentsInChildren<Renderer>(true);

            var bounds = new Bounds();
            if (rs.Length > 0)
            {
                bounds = rs[0].bounds;

                for (int i = 1; i < rs.Length; i++)
                {
                    bounds.Encapsulate(rs[i].bounds);
                }
            }
            else
            {
                Debug.LogError("No Renderers found in " + parentObj.name);
            }

            return bounds;
        }

        /// <summary>
        /// Size one with "mm" gives a unitySize of 0.001 on each axis.
        /// </summary>
        public static ModelInfo CreateDefaultModelInfo()
        {
            return new ModelInfo()
            {
                Center = Vector3.zero,
                Scale = "mm",
                Rotation = Vector3.zero,
                Size = Vector3.one,
                unitySize = Vector3.one * .001f
            };
        }

        /// <summary>
        /// Every renderer under the object must have a MeshFilter. Reading .mesh gives each
        /// renderer its own mesh instance, so shared meshes are left as they were.
        /// </summary>
        public static void RecalculateNormals(GameObject parentObj)
        {
            Renderer[] rs = parentObj.GetComponentsInChildren<Renderer>(true);

            foreach (Renderer r in rs)
            {
                r.GetComponent<MeshFilter>().mesh.RecalculateNormals();
                r.GetComponent<MeshFilter>().mesh.RecalculateTangents();
            }
        }

        /// <summary>
        /// The object must be a pivot whose first child is the model.
        /// </summary>
        public static void ApplyModelInfo(GameObject parentObj, ModelInfo modelInfo)
        {
            var o = parentObj.transform.position;

            // Reset parents scale & rotation
            parentObj.transform.localScale = Vector3.one;
            // The pivot is reset first so that the reparenting below stores plain local offsets,
            // free of the old scale and rotation.
            parentObj.transform.rotation = Quaternion.identity;

            // Want to use reference to the pivot object so that we can move the child out then back in again. Apparently moving the parent again messes with DetachChildren()
            GameObject childObj = parentObj.transform.GetChild(0).gameObject;

            // Detatch the child model, reposition the pivot, move the model back as child of pivot
            parentObj.transform.DetachChildren();
            // The model sits at zero and the pivot at Center, so the model's local position
            // becomes -Center. For example, a Center of (0,500,0) mm, scaled by 0.001, leaves the
            // model 0.5 units below the pivot.
            childObj.transform.position = Vector3.zero;
            parentObj.transform.position = modelInfo.Center;
            childObj.transform.SetParent(parentObj.transform,true);

            // Apply scale and rotation to pivot
            parentObj.transform.localScale = ModelInfo.GetScaleFromUnit(modelInfo.Scale) * Vector3.one;
            parentObj.transform.rotation = Quaternion.Euler(modelInfo.Rotation);
            parentObj.transform.position = o;
            PlaceObjOnFloor(parentObj, modelInfo);
        }

        /// <summary>
        /// Sets x and z to zero and lifts the pivot by half the model's height. For example, a
        /// unitySize.y of 0.5 gives y = 0.25, which assumes the pivot is at the model's middle.
        /// </summary>
        public static void PlaceObjOnFloor(GameObject parentObj, ModelInfo modelInfo, float floorHeight = 0f)
        {
            var p = Vector3.zero;
            p[1] += modelInfo.unitySize.y/2 + floorHeight;
            parentObj.transform.position = p;
        }

        /// <summary>
        /// yExtent is the full height, and the pivot is placed at half of it above floorHeight with
        /// x and z at zero.
        /// </summary>
        public static void PlaceObjOnFloor(GameObject parentObj, float yExtent, float floorHeight = 0f)
        {
            var p = Vector3.zero;
            p[1] += yExtent / 2 + floorHeight;
            parentObj.transform.position = p;
        }

        /// <summary>
        /// Includes obj itself. Inactive children are not changed.
        /// </summary>
        public static void ChangeLayerRecursive(GameObject obj, string changeToLayer)
        {
            int layer = LayerMask.NameToLayer(changeToLayer);
            Transform[] objectsToChange = obj.GetComponentsInChildren<Transform>();

            foreach (Transform o in objectsToChange)
            {
                o.gameObject.layer = layer;
            }
        }


        /// <summary>
        /// Each step is tested after the Scale setter recomputes unitySize. For example, a
        /// magnitude of 100 mm gives 0.1, then 1.0 in cm, so the unit stays "cm"; a magnitude of 10
        /// gives 0.1 in cm and ends as "m".
        /// </summary>
        private static void CheckSize(ModelInfo modelInfo, float minMagnitude)
        {
            if (modelInfo.unitySize.magnitude < minMagnitude)
            {
                modelInfo.Scale = "cm";
            }

            if (modelInfo.unitySize.magnitude < minMagnitude)
            {
                modelInfo.Scale = "m";
            }
        }
    }
}

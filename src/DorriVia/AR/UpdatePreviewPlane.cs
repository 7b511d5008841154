/*
 * Copies this object's MeshFilter mesh into the child MeshCollider and into every MeshFilter under
 * it, this one included, whenever UpdateCollider is called.
 */
using UnityEngine;

namespace DorriVia.AR
{
    public class UpdatePreviewPlane : MonoBehaviour
    {
        MeshCollider _collider;
        MeshFilter[] otherPlanes;
        
        void Start()
        {
            _collider = GetComponentInChildren<MeshCollider>();
            otherPlanes = transform.GetComponentsInChildren<MeshFilter>();
        }
        
        public void UpdateCollider()
        {
            Mesh _mesh = GetComponent<MeshFilter>()?.mesh;

            // Nothing is updated, not even the preview meshes, if no MeshCollider was found in
            // Start.
            if(_collider != null)
            {
                // Clearing sharedMesh first makes the collider take the mesh again even when the
                // same mesh object is reassigned.
                _collider.sharedMesh = null;
                _collider.sharedMesh = _mesh;

                UpdateMesh(_mesh);
            }
        }

        void UpdateMesh(Mesh newMesh)
        {
            foreach(var plane in otherPlanes)
            {
                plane.sharedMesh = null;
                plane.sharedMesh = newMesh;
            }
        }
    }
}

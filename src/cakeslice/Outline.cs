/*
 * Marks a renderer for outlining. While enabled, it registers itself with the OutlineEffect on
 * each camera listed in Camera.allCameras at that moment, and it unregisters on disable. Because
 * of ExecuteInEditMode this also happens in the editor. A camera added later is not told about an
 * outline that is already enabled.
 */
using UnityEngine;
using System.Linq;

namespace cakeslice
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Renderer))]
    public class Outline : MonoBehaviour
    {
        public int color;        public bool eraseRenderer;
        public Renderer Renderer { get; private set; }

        void Awake()
        {
            Renderer = GetComponent<Renderer>();
        }

        void OnEnable()
        {
            foreach (var outlineEffect in Camera.allCameras.AsEnumerable().Select(c => c.GetComponent<OutlineEffect>()).Where(e => e != null))
                outlineEffect.AddOutline(this);
        }

        void OnDisable()
        {
            foreach (var outlineEffect in Camera.allCameras.AsEnumerable().Select(c => c.GetComponent<OutlineEffect>()).Where(e => e != null))
                outlineEffect.RemoveOutline(this);
        }
    }
}

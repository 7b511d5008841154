/*
 * Sizes and shows a sprite frame, scaling the given x and z by 1.18; for example, size (1, 2, 0.5)
 * gives 1.18 by 0.59.
 */
using UnityEngine;

namespace DorriVia.AR
{
    public class SelectionBox : MonoBehaviour
    {
        [SerializeField]
        SpriteRenderer spriteRenderer;

        public void SetBoxSize(Vector3 size)
        {
            if(spriteRenderer != null)
            {
                spriteRenderer.size = new Vector2(size.x * 1.18f, size.z *  1.18f);
            }
        }

        public void ToggleBoxVisibility(bool visible)
        {
            spriteRenderer.enabled = visible;
        }
    }
}

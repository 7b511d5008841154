/*
 * Switches a view object's gravity, collider and physics control together: enabled means gravity
 * on, non-kinematic and colliding.
 */
using UnityEngine;
using DorriVia.OBJ;

namespace DorriVia.AR
{
    public class ViewObjectHelper : MonoBehaviour
    {
        public static void ToggleCollisionAndGravity(ViewObject viewObject, bool isEnabled)
        {
            try
            {
                viewObject.GetComponent<Rigidbody>().useGravity = isEnabled;
                viewObject.GetComponent<Rigidbody>().isKinematic = !isEnabled;
                viewObject.GetComponent<Collider>().enabled = isEnabled;
            }
            catch(System.NullReferenceException e)
            {
                // A NullReferenceException, such as from a missing component, is logged and the
                // later steps are skipped, while earlier ones stay applied.
                Debug.Log(e);
            }
        }
    }
}

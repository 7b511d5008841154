/*
 * Empty component with no members or behaviour of its own.
 */
using UnityEngine;

namespace DorriVia.AR
{
    public class ARKitSetup : MonoBehaviour
    {
    }
}

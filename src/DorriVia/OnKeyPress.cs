/*
 * Empty component class with no fields or behaviour.
 */
using UnityEngine;

namespace DorriVia
{
    public class OnKeyPress : MonoBehaviour
    {

    }
}

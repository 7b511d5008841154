/*
 * Empty component class with no fields or behaviour.
 */
using UnityEngine;

public class FadeInOut : MonoBehaviour
{
}

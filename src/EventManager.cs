/*
 * Declares an empty MonoBehaviour with no members or event handlers.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine;

public class EventManager : MonoBehaviour
{
}

/*
 * EventManagerComponent subclass that adds nothing to its base.
 */
using UnityEngine;

public class OnEventAction : EventManagerComponent
{
    
}

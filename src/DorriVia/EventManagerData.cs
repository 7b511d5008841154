/*
 * ScriptableObject asset holding event names and a name-to-event dictionary; it has no methods of
 * its own.
 */
using System.Collections.Generic;
using UnityEngine;
using DorriVia;

namespace DorriVia
{
    public class EventManagerData : ScriptableObject
    {
        public List<string> eventList = new List<string>();
        public Dictionary<string, MyDynamicUnityEvent> eventDictionary = new Dictionary<string, MyDynamicUnityEvent>();
    }
}

/*
 * Copies a Unity vector's three components into plain public float fields, giving a simple
 * serializable form for JSON.
 */
using System;
using UnityEngine;

namespace DorriVia.OBJ.JSON
{
    [Serializable] // Includes embedded Vector3JSON class for serialization ONLY
    public class Vector3
    {
        public float z;
        public float y;
        public float x;

        public Vector3(UnityEngine.Vector3 v3)
        {
            z = v3.z;
            y = v3.y;
            x = v3.x;
        }
    }
}

/*
 * Bundles raw model byte arrays, a string-keyed dictionary of texture bytes and the model's
 * ModelInfo.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorriVia.OBJ
{
    public class ObjPackage
    {
        public byte[] objBytes;
        public byte[] mtlBytes;

        public Dictionary<string, byte[]> textures;

        public ModelInfo modelInfo;

        public ObjPackage()
        {
            textures = new Dictionary<string, byte[]>();
        }
    }
}

using Newtonsoft.Json;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using UnityEngine;
using System.IO;

namespace DorriVia.OBJ
{
     /// <summary>
     /// The runtime form. Its Size and Scale setters keep unitySize equal to Size times the unit
     /// multiplier, and it is saved through ModelInfoJSON.
     /// </summary>
     [Serializable]
     public class ModelInfo
     {
        string _scale;
        Vector3 _size;

        // SET PROPERTY FOR SIZE
        // Automatically update unitySize on either size or scale change
        public Vector3 Size
        {
            get { return _size; }
            set
            {
                _size = value;
                // While Scale is unset, unitySize keeps its earlier value.
                if (Scale?.Length > 0)
                {
                    unitySize = Size * GetScaleFromUnit(Scale);
                }
            }
        }


        [JsonIgnore]
        public Vector3 unitySize;


        public Vector3 Rotation;

        [JsonIgnore]
        public ModelInfoJSON modelInfoRaw;

        // SET PROPERTY FOR SCALE
        // Automatically update unitySize on either size or scale change
        public string Scale
        {
            get { return _scale; }
            set
            {
                _scale = value;
                // A null Scale, as from JSON without one, gives the unknown unit's -1.
                unitySize = Size * GetScaleFromUnit(Scale);
            }
        }

        public Vector3 Center;
        public ModelInfo()
        {
        }
        /// <summary>
        /// Expects UTF-8 JSON. It also fills this.modelInfoRaw, which SetupGameObject reads.
        /// </summary>
        public ModelInfo(byte[] bytes)
        {
            var json = System.Text.Encoding.UTF8.GetString(bytes); 
            ModelInfo mi = GetModelInfoFromJSON(json);

            // Size is assigned while Scale is still null, so the Scale assignment is what computes
            // unitySize.
            Size = mi.Size;
            Rotation = mi.Rotation;
            Scale = mi.Scale;
            Center = mi.Center;

            unitySize = Size * GetScaleFromUnit(Scale);
        }

        // Returns JSON serialized ModelInfo
        public byte[] GetJSONBytes()
        {
            string jsonString = JsonConvert.SerializeObject(new ModelInfoJSON(this));
            // The BOM flag only affects GetPreamble, so these bytes carry no BOM.
            return new UTF8Encoding(true).GetBytes(jsonString);
        }

        public string GetJSON()
        {

            return JsonConvert.SerializeObject(new ModelInfoJSON(this));
        }
        /// <summary>
        /// Parses twice. The raw form keeps absent vectors as null, so a missing field can be told
        /// apart from a zero one.
        /// </summary>
        public ModelInfo GetModelInfoFromJSON(string jsonString)
        {
            modelInfoRaw = JsonConvert.DeserializeObject<ModelInfoJSON>(jsonString);

            ModelInfo mi = JsonConvert.DeserializeObject<ModelInfo>(jsonString);

            mi.modelInfoRaw = modelInfoRaw;

            return mi;
        }

        // Returns C# serialized ModelInfo
        public byte[] GetModelInfoBytes()
        {
            BinaryFormatter binFormatter = new BinaryFormatter();
            var x = new MemoryStream();

            binFormatter.Serialize(x, this);
            x.Close();

            return x.ToArray();
        }

        /// <summary>
        /// Returns the multiplier to Unity units (metres). Unit names are case-sensitive, and any
        /// other string, or null, returns -1.
        /// </summary>
        public static float GetScaleFromUnit(string unit)
        {
            float scaleMultiplier = default;

            if ("m".Equals(unit))
            {
                scaleMultiplier = 1;
            }
            else if ("cm".Equals(unit))
            {
                scaleMultiplier = .01f;
            }
            else if ("mm".Equals(unit))
            {
                scaleMultiplier = .001f;
            }
            else
            {
                scaleMultiplier = -1;
            }

            return scaleMultiplier;
        }
}

     /* JSON version for serialization */

     // dillema - better calculations or more simple serialization
     // middle ground: class ModelInfo with property methods (for Size & Scale) for calculating unitySize
     // convert JSON to ModelInfo after deserialization

    [Serializable] // Includes embedded Vector3JSON class for serialization ONLY
     public class ModelInfoJSON
     {
        /// <summary>
        /// Absent fields deserialize as null, which SetupGameObject checks for Center and Size.
        /// </summary>
        public JSON.Vector3 Size;
        public JSON.Vector3 Rotation;
        public string Scale;
        public JSON.Vector3 Center;

        public ModelInfoJSON()
        {

        }

        public ModelInfoJSON(ModelInfo mi)
        {
            Size = new JSON.Vector3(mi.Size);
            Rotation = new JSON.Vector3(mi.Rotation);
            Scale = mi.Scale;
            Center = new JSON.Vector3(mi.Center);
        }
     }
}

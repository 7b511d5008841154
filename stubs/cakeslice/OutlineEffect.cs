// Stand-in for the cakeslice OutlineEffect image effect: keeps its outlines and line colour, draws nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace cakeslice
{
    public class OutlineEffect : MonoBehaviour
    {
        [NonSerialized] public readonly List<Outline> outlines = new List<Outline>();
        public Color lineColor0 = Color.red;

        public void AddOutline(Outline outline)
        {
            if (!outlines.Contains(outline)) outlines.Add(outline);
        }

        public void RemoveOutline(Outline outline) => outlines.Remove(outline);

        public void UpdateMaterialsPublicProperties() { }
    }
}

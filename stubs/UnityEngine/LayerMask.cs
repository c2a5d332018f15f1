// Stands in for Unity's UnityEngine.LayerMask: a mask of layers (an int), and layer names to numbers. Unity's built-in layers, and the project's own layers
// (which Unity reads from the project's tag manager, not in this tree) numbered from 8 in the order they are first asked for.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly List<string> s_Layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };

        /// <summary>The mask's bits, one a layer.</summary>
        private int m_Mask;

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            int index = s_Layers.IndexOf(layerName);
            if (index < 0 && s_Layers.Count < 32)
            {
                s_Layers.Add(layerName);
                index = s_Layers.Count - 1;
            }
            return index;
        }
    }
}

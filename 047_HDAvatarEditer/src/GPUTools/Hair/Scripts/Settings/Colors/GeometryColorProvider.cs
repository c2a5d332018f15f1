using GPUTools.Hair.Scripts.Geometry.Create;
using UnityEngine;

namespace GPUTools.Hair.Scripts.Settings.Colors
{
    /// <summary>
    /// Colours painted on the creator's geometry: strand x, vertex y of sizeY.
    /// </summary>
    public class GeometryColorProvider : IColorProvider
    {
        public Color GetColor(HairSettings settings, int x, int y, int sizeY)
        {
            var creator = (HairGeometryCreator)settings.StandsSettings.Provider;
            var index = x * sizeY + y;
            foreach (var group in creator.Geomery.List)
            {
                if (index < group.Colors.Count)
                    return group.Colors[index];
                index -= group.Colors.Count;
            }
            return Color.white;
        }
    }
}

using System.Collections.Generic;

namespace GPUTools.Hair.Scripts.Geometry.Create
{
    /// <summary>
    /// The creator's strand groups and the one being edited.
    /// </summary>
    [System.Serializable]
    public class CreatorGeometry
    {
        public List<GeometryGroupData> List = new List<GeometryGroupData>();
        public int SelectedIndex;
    }
}

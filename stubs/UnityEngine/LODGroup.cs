// Stands in for Unity's UnityEngine.LODGroup: the levels of detail of an object, kept as set (no level is switched, nothing is drawn).
namespace UnityEngine
{
    public class LODGroup : Component
    {
        private LOD[] m_LODs = new LOD[0];

        public int lodCount
        {
            get { return m_LODs.Length; }
        }

        public LOD[] GetLODs()
        {
            return (LOD[])m_LODs.Clone();
        }

        public void SetLODs(LOD[] lods)
        {
            m_LODs = (LOD[])lods.Clone();
        }
    }
}

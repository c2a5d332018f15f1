// Stands in for Unity's UnityEngine.MeshFilter: holds the mesh of its GameObject. As in Unity, reading mesh gives this
// filter its own copy of a shared mesh the first time (or a new mesh when there is none).
using System;

namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        private Mesh m_Mesh;

        /// <summary>The copy this filter made or was given as its own (a clone of the filter makes its own).</summary>
        [NonSerialized]
        private Mesh m_Owned;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null || !ReferenceEquals(m_Mesh, m_Owned))
                {
                    Mesh copy = m_Mesh == null ? new Mesh() : (Mesh)m_Mesh.CloneObject();
                    copy.name = m_Mesh == null ? string.Empty : m_Mesh.name + " Instance";
                    m_Mesh = m_Owned = copy;
                }
                return m_Mesh;
            }
            set { m_Mesh = m_Owned = value; }
        }
    }
}

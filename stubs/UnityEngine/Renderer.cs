// Stands in for Unity's UnityEngine.Renderer: what a renderer keeps (materials, flags, order) and its world bounds;
// nothing is drawn. As in Unity, reading material(s) gives this renderer its own copies the first time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];

        /// <summary>The copies this renderer made for itself (a clone of the renderer makes its own).</summary>
        [NonSerialized]
        private List<Material> m_Owned = new List<Material>();

        public bool enabled { get; set; } = true;

        public bool receiveShadows { get; set; } = true;

        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;

        public int sortingOrder { get; set; }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
            }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    sharedMaterials = new[] { value };
                }
                else
                {
                    m_Materials[0] = value;
                }
            }
        }

        public Material material
        {
            get { return m_Materials.Length > 0 ? Instance(0) : null; }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    Instance(i);
                }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        private Material Instance(int i)
        {
            if (m_Materials[i] != null && !m_Owned.Contains(m_Materials[i]))
            {
                m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                m_Owned.Add(m_Materials[i]);
            }
            return m_Materials[i];
        }

        public Matrix4x4 localToWorldMatrix
        {
            get { return transform.localToWorldMatrix; }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get { return transform.worldToLocalMatrix; }
        }

        /// <summary>The mesh whose bounds this renderer covers, if any.</summary>
        internal virtual Mesh BoundsMesh
        {
            get { return null; }
        }

        /// <summary>The world-space box around the mesh's bounds (a point at the position when there is no mesh).</summary>
        public Bounds bounds
        {
            get
            {
                Mesh mesh = BoundsMesh;
                if (mesh == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Matrix4x4 m = localToWorldMatrix;
                Bounds local = mesh.bounds;
                Bounds world = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    world.Encapsulate(m.MultiplyPoint3x4(corner));
                }
                return world;
            }
        }
    }
}

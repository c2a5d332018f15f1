// Stands in for Unity's UnityEngine.Mesh: the vertex arrays, sub-mesh index lists and blend shapes the scripts build and
// read back; bounds, normals and tangents are computed for real (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector4[] m_Tangents = new Vector4[0];
        private Color[] m_Colors = new Color[0];
        private Vector2[][] m_UVs = { new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0] };
        private List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
        private List<BlendShape> m_BlendShapes = new List<BlendShape>();
        private BoneWeight[] m_BoneWeights = new BoneWeight[0];
        private Matrix4x4[] m_Bindposes = new Matrix4x4[0];

        private sealed class BlendShape
        {
            public string name;
            public float weight;
            public Vector3[] vertices;
            public Vector3[] normals;
            public Vector3[] tangents;
        }

        public Mesh()
        {
            name = string.Empty;
        }

        public bool isReadable
        {
            // Always true in this stub; in Unity it is false for a mesh imported without
            // Read/Write enabled.
            get { return true; }
        }

        public int vertexCount
        {
            get { return m_Vertices.Length; }
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = Copy(value); }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])m_Normals.Clone(); }
            set { m_Normals = Copy(value); }
        }

        public Vector4[] tangents
        {
            get { return (Vector4[])m_Tangents.Clone(); }
            set { m_Tangents = Copy(value); }
        }

        public Color[] colors
        {
            get { return (Color[])m_Colors.Clone(); }
            set { m_Colors = Copy(value); }
        }

        public Color32[] colors32
        {
            get { return Array.ConvertAll(m_Colors, c => (Color32)c); }
            set { m_Colors = value == null ? new Color[0] : Array.ConvertAll(value, c => (Color)c); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_UVs[0].Clone(); }
            set { m_UVs[0] = Copy(value); }
        }

        public Vector2[] uv2
        {
            get { return (Vector2[])m_UVs[1].Clone(); }
            set { m_UVs[1] = Copy(value); }
        }

        public Vector2[] uv3
        {
            get { return (Vector2[])m_UVs[2].Clone(); }
            set { m_UVs[2] = Copy(value); }
        }

        public Vector2[] uv4
        {
            get { return (Vector2[])m_UVs[3].Clone(); }
            set { m_UVs[3] = Copy(value); }
        }

        public BoneWeight[] boneWeights
        {
            get { return (BoneWeight[])m_BoneWeights.Clone(); }
            set { m_BoneWeights = Copy(value); }
        }

        public Matrix4x4[] bindposes
        {
            get { return (Matrix4x4[])m_Bindposes.Clone(); }
            set { m_Bindposes = Copy(value); }
        }

        public Bounds bounds { get; set; }

        public Rendering.IndexFormat indexFormat { get; set; }

        private static T[] Copy<T>(T[] value)
        {
            return value == null ? new T[0] : (T[])value.Clone();
        }

        public void SetVertices(List<Vector3> inVertices)
        {
            m_Vertices = inVertices.ToArray();
        }

        public void GetVertices(List<Vector3> vertices)
        {
            vertices.Clear();
            vertices.AddRange(m_Vertices);
        }

        public void SetNormals(List<Vector3> inNormals)
        {
            m_Normals = inNormals.ToArray();
        }

        public void GetNormals(List<Vector3> normals)
        {
            normals.Clear();
            normals.AddRange(m_Normals);
        }

        public void SetTangents(List<Vector4> inTangents)
        {
            m_Tangents = inTangents.ToArray();
        }

        public void GetTangents(List<Vector4> tangents)
        {
            tangents.Clear();
            tangents.AddRange(m_Tangents);
        }

        public void SetColors(List<Color32> inColors)
        {
            colors32 = inColors.ToArray();
        }

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            m_UVs[channel] = uvs.ToArray();
        }

        /// <summary>Every sub-mesh's triangles, one after another; setting makes a single sub-mesh.</summary>
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] sub in m_SubMeshes)
                {
                    all.AddRange(sub);
                }
                return all.ToArray();
            }
            set
            {
                // No index is checked against the vertex count here, unlike Unity, which refuses
                // triangles that reference vertices past the end with an error.
                m_SubMeshes = new List<int[]> { Copy(value) };
            }
        }

        public int subMeshCount
        {
            get { return m_SubMeshes.Count; }
            set
            {
                while (m_SubMeshes.Count > Math.Max(value, 0))
                {
                    m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
                }
                while (m_SubMeshes.Count < value)
                {
                    m_SubMeshes.Add(new int[0]);
                }
            }
        }

        public int[] GetTriangles(int submesh)
        {
            return (int[])m_SubMeshes[submesh].Clone();
        }

        public void GetTriangles(List<int> triangles, int submesh)
        {
            triangles.Clear();
            triangles.AddRange(m_SubMeshes[submesh]);
        }

        public int[] GetIndices(int submesh)
        {
            return GetTriangles(submesh);
        }

        public uint GetIndexCount(int submesh)
        {
            return (uint)m_SubMeshes[submesh].Length;
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            SetIndices(triangles, MeshTopology.Triangles, submesh);
        }

        public void SetTriangles(List<int> triangles, int submesh)
        {
            SetIndices(triangles.ToArray(), MeshTopology.Triangles, submesh);
        }

        /// <summary>As in Unity, a sub-mesh past subMeshCount or an index past the vertices is refused with an error.</summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Count)
            {
                Debug.LogError("Failed setting triangles. Submesh index is out of bounds.");
                return;
            }
            foreach (int index in indices)
            {
                if (index < 0 || index >= m_Vertices.Length)
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                    return;
                }
            }
            // The topology argument is not kept in this stub; Unity stores each sub-mesh's
            // topology and reports it through GetTopology.
            m_SubMeshes[submesh] = (int[])indices.Clone();
        }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Tangents = new Vector4[0];
            m_Colors = new Color[0];
            m_UVs = new[] { new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0] };
            m_SubMeshes = new List<int[]> { new int[0] };
            m_BoneWeights = new BoneWeight[0];
            bounds = new Bounds();
        }

        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes)
        {
            CombineMeshes(combine, mergeSubMeshes, true);
        }

        /// <summary>Each instance adds all its mesh's vertices (moved by its matrix when useMatrices) and its sub-mesh's triangles,
        /// as a sub-mesh of its own or all in one.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            // Only positions, normals, the first UV set and colours are combined in this stub;
            // Unity also carries tangents and the other UV sets into the result.
            List<Vector3> vertices = new List<Vector3>();
            List<Vector3> normals = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<Color> colors = new List<Color>();
            List<int[]> subMeshes = new List<int[]>();
            foreach (CombineInstance instance in combine)
            {
                Mesh mesh = instance.mesh;
                if (mesh == null)
                {
                    continue;
                }
                Matrix4x4 m = useMatrices ? instance.transform : Matrix4x4.identity;
                int offset = vertices.Count;
                foreach (Vector3 v in mesh.m_Vertices)
                {
                    vertices.Add(m.MultiplyPoint3x4(v));
                }
                foreach (Vector3 n in mesh.m_Normals)
                {
                    normals.Add(m.MultiplyVector(n).normalized);
                }
                uvs.AddRange(mesh.m_UVs[0]);
                colors.AddRange(mesh.m_Colors);
                subMeshes.Add(Array.ConvertAll(mesh.m_SubMeshes[instance.subMeshIndex], i => i + offset));
            }
            Clear();
            m_Vertices = vertices.ToArray();
            m_Normals = normals.Count == vertices.Count ? normals.ToArray() : new Vector3[0];
            m_UVs[0] = uvs.Count == vertices.Count ? uvs.ToArray() : new Vector2[0];
            m_Colors = colors.Count == vertices.Count ? colors.ToArray() : new Color[0];
            if (mergeSubMeshes)
            {
                List<int> all = new List<int>();
                subMeshes.ForEach(all.AddRange);
                subMeshes = new List<int[]> { all.ToArray() };
            }
            m_SubMeshes = subMeshes.Count > 0 ? subMeshes : new List<int[]> { new int[0] };
            RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }

        /// <summary>Each vertex's normal is the normalised sum of its triangles' (area weighted) face normals.</summary>
        public void RecalculateNormals()
        {
            Vector3[] sums = new Vector3[m_Vertices.Length];
            int[] tris = triangles;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 face = Vector3.Cross(m_Vertices[tris[i + 1]] - m_Vertices[tris[i]], m_Vertices[tris[i + 2]] - m_Vertices[tris[i]]);
                sums[tris[i]] += face;
                sums[tris[i + 1]] += face;
                sums[tris[i + 2]] += face;
            }
            m_Normals = Array.ConvertAll(sums, n => n.normalized);
        }

        /// <summary>Tangents along the first UV set's u direction, made orthogonal to the normals; w is the handedness.</summary>
        public void RecalculateTangents()
        {
            int n = m_Vertices.Length;
            if (m_UVs[0].Length != n || m_Normals.Length != n)
            {
                return;
            }
            Vector3[] tan = new Vector3[n];
            Vector3[] bitan = new Vector3[n];
            int[] tris = triangles;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                Vector3 e1 = m_Vertices[b] - m_Vertices[a];
                Vector3 e2 = m_Vertices[c] - m_Vertices[a];
                Vector2 d1 = m_UVs[0][b] - m_UVs[0][a];
                Vector2 d2 = m_UVs[0][c] - m_UVs[0][a];
                float det = d1.x * d2.y - d2.x * d1.y;
                float r = det == 0f ? 0f : 1f / det;
                Vector3 s = (e1 * d2.y - e2 * d1.y) * r;
                Vector3 t = (e2 * d1.x - e1 * d2.x) * r;
                foreach (int v in new[] { a, b, c })
                {
                    tan[v] += s;
                    bitan[v] += t;
                }
            }
            m_Tangents = new Vector4[n];
            for (int i = 0; i < n; i++)
            {
                Vector3 normal = m_Normals[i];
                Vector3 t = (tan[i] - normal * Vector3.Dot(normal, tan[i])).normalized;
                float w = Vector3.Dot(Vector3.Cross(normal, tan[i]), bitan[i]) < 0f ? -1f : 1f;
                m_Tangents[i] = new Vector4(t.x, t.y, t.z, w);
            }
        }

        public int blendShapeCount
        {
            get { return m_BlendShapes.Count; }
        }

        /// <summary>Adds a blend shape of one frame (Unity's frames of one shape are kept as one here: the scripts add one each).</summary>
        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            // Any second frame for an existing name is refused here, while Unity adds it as a
            // further frame of that shape when its weight is higher than the last one's.
            if (GetBlendShapeIndex(shapeName) >= 0)
            {
                Debug.LogError("Cannot add frame to blend shape '" + shapeName + "': a frame with that weight already exists or frames must be added in order.");
                return;
            }
            m_BlendShapes.Add(new BlendShape { name = shapeName, weight = frameWeight, vertices = Copy(deltaVertices), normals = Copy(deltaNormals), tangents = Copy(deltaTangents) });
        }

        public void ClearBlendShapes()
        {
            m_BlendShapes.Clear();
        }

        public int GetBlendShapeIndex(string blendShapeName)
        {
            return m_BlendShapes.FindIndex(s => s.name == blendShapeName);
        }

        public string GetBlendShapeName(int shapeIndex)
        {
            return m_BlendShapes[shapeIndex].name;
        }

        public float GetBlendShapeFrameWeight(int shapeIndex, int frameIndex)
        {
            // frameIndex is ignored in this stub, which keeps one frame per shape; Unity returns
            // the weight of the frame asked for.
            return m_BlendShapes[shapeIndex].weight;
        }

        /// <summary>Copies the frame's deltas into the given arrays (each may be null).</summary>
        public void GetBlendShapeFrameVertices(int shapeIndex, int frameIndex, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            // frameIndex is ignored here as well, so the one stored frame is copied whatever index
            // is passed; Unity copies the deltas of the frame asked for.
            BlendShape shape = m_BlendShapes[shapeIndex];
            CopyInto(shape.vertices, deltaVertices);
            CopyInto(shape.normals, deltaNormals);
            CopyInto(shape.tangents, deltaTangents);
        }

        private void CopyInto(Vector3[] from, Vector3[] to)
        {
            if (to == null)
            {
                return;
            }
            if (to.Length != m_Vertices.Length)
            {
                throw new ArgumentException("Size of the arrays must match the vertex count");
            }
            Array.Clear(to, 0, to.Length);
            Array.Copy(from, to, Math.Min(from.Length, to.Length));
        }

        internal override Object CloneObject()
        {
            Mesh copy = (Mesh)base.CloneObject();
            copy.m_UVs = (Vector2[][])m_UVs.Clone();
            copy.m_SubMeshes = new List<int[]>(m_SubMeshes);
            copy.m_BlendShapes = new List<BlendShape>(m_BlendShapes);
            return copy;
        }
    }
}

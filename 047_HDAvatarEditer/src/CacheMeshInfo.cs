/*
 * Holds one mesh's cached geometry and skinning data (vertices, normals, tangents, bone weights,
 * bind poses, bone names) plus its part and model names as ILoadedData of the body-part kind. The
 * array setters are private, so the Set methods are the way to fill the data: each copies the
 * given list into an array owned by this struct. Being a struct, every call changes only the
 * variable it is made on; a copy taken earlier keeps its own values, though it still shares array
 * references filled before the copy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HDAvatarEditer
{
    public struct CacheMeshInfo : ILoadedData
    {
        public int VertexCount;

        /// <summary>
        /// Hidden from the debugger so large arrays show once, through their properties.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        Vector3[] vertices;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        Vector3[] normals;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        Vector4[] tangents;

        public BoneWeight[] BoneWeights;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        Matrix4x4[] bindPoses;
        public string PartName;

        public string ModelName;
        public string[] BoneNames;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        string nameextend;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        List<ResId> relativeResIDBeardList;

        /// <summary>
        /// Read-only from outside; filled by SetVertices.
        /// </summary>
        public Vector3[] Vertices
        {
            get { return vertices; }
            private set { vertices = value; }
        }
        public Vector3[] Normals
        {
            get { return normals; }
            private set { normals = value; }
        }
        public Vector4[] Tangents
        {
            get { return tangents; }
            private set { tangents = value; }
        }
        public Matrix4x4[] BindPoses
        {
            get { return bindPoses; }
            private set { bindPoses = value; }
        }
        /// <summary>
        /// Name is backed by nameextend, not by PartName or ModelName.
        /// </summary>
        public string Name
        {
            get { return nameextend; }
            set { nameextend = value; }
        }
        /// <summary>
        /// Every instance reports the BodyPart kind.
        /// </summary>
        public MODIFIER_TYPE Type
        {
            get
            {
                return MODIFIER_TYPE.BodyPart;
            }
        }
        /// <summary>
        /// Backed by relativeResIDBeardList; the list is stored as given, not copied.
        /// </summary>
        public List<ResId> RelativeResIdList
        {
            get { return relativeResIDBeardList; }
            set { relativeResIDBeardList = value; }
        }
        public void LoadFromCharacterData(CharacterBase C)
        {
        }
        public void SaveToCharacterData(CharacterBase C)
        {
        }

        /// <summary>
        /// Always allocates a new array sized to the input and copies each vertex; an empty list
        /// gives an empty array.
        /// </summary>
        public void SetVertices(List<Vector3> Invertices)
        {
            Vertices = new Vector3[Invertices.Count];
            for (int i = 0; i < Invertices.Count; ++i)
            {
                Vertices[i] = Invertices[i];
            }
        }

        public void SetNormal(List<Vector3> InNormals)
        {
            Normals = new Vector3[InNormals.Count];
            for (int i = 0; i < InNormals.Count; ++i)
            {
                Normals[i] = InNormals[i];
            }
        }
        public void SetTangents(List<Vector4> InTangents)
        {
            Tangents = new Vector4[InTangents.Count];
            for (int i = 0; i < InTangents.Count; ++i)
            {
                Tangents[i] = InTangents[i];
            }
        }
        /// <summary>
        /// Null or empty input leaves the stored poses unchanged. With 3 poses stored, 3 new ones
        /// are written into the same array; with 4, a new array of 4 is allocated first.
        /// </summary>
        public void SetBindPoses(Matrix4x4[] InBindposes)
        {
            if (InBindposes == null || InBindposes.Length == 0) return;
            if (BindPoses == null || BindPoses.Length != InBindposes.Length)
                BindPoses = new Matrix4x4[InBindposes.Length];

            for (int i = 0; i < BindPoses.Length; ++i)
            {
                BindPoses[i] = InBindposes[i];
            }
        }
        /// <summary>
        /// Same rules as the array overload, reading from a list.
        /// </summary>
        public void SetBindPoses(List<Matrix4x4> InBindposes)
        {
            if (InBindposes == null || InBindposes.Count == 0) return;
            if (BindPoses == null || BindPoses.Length != InBindposes.Count)
                BindPoses = new Matrix4x4[InBindposes.Count];

            for (int i = 0; i < BindPoses.Length; ++i)
            {
                BindPoses[i] = InBindposes[i];
            }
        }

    }
}

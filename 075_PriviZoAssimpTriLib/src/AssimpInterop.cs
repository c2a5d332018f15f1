/*
 * Declares the assimp C entry points and scene structures as unmanaged pointers, so an imported
 * scene is read in place in native memory. aiImportFile takes aiProcess bits ORed together and
 * returns the scene, or null, after which GetErrorString gives the reason. Every pointer reached
 * from the scene stays valid only until aiReleaseImport frees it. Materials stay opaque and are
 * only handed to the aiGetMaterial* calls, which return aiReturn_SUCCESS when the key is found.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace PriviZo.AssimpTriLib
{
    /// <summary>
    /// The calls and structures of the assimp C API (cimport.h, scene.h, mesh.h, anim.h, material.h, assimp 5.2, ai_real
    /// a float) that AssetLoader reads. A structure is declared up to the last field read, in the header's order, so its
    /// fields keep the header's offsets on 64-bit targets (x86_64, arm64); the fields after it are not read.
    /// </summary>
    internal static unsafe class AssimpInterop
    {
        private const string Assimp = "assimp";

        /// <summary>
        /// Post-processing bits for aiImportFile's pFlags, combined with |.
        /// </summary>
        public const uint aiProcess_JoinIdenticalVertices = 0x2;
        public const uint aiProcess_Triangulate = 0x8;
        public const uint aiProcess_SortByPType = 0x8000;
        public const uint aiTextureType_DIFFUSE = 1;
        public const int aiReturn_SUCCESS = 0;

        [DllImport(Assimp)]
        public static extern aiScene* aiImportFile(string pFile, uint pFlags);

        [DllImport(Assimp)]
        public static extern void aiReleaseImport(aiScene* pScene);

        [DllImport(Assimp)]
        private static extern IntPtr aiGetErrorString();

        [DllImport(Assimp)]
        public static extern int aiGetMaterialColor(void* pMat, string pKey, uint type, uint index, out aiColor4D pOut);

        /// <summary>
        /// pMax holds pOut's capacity in floats on entry and the number of floats written on
        /// return.
        /// </summary>
        [DllImport(Assimp)]
        public static extern int aiGetMaterialFloatArray(void* pMat, string pKey, uint type, uint index, float* pOut, uint* pMax);

        [DllImport(Assimp)]
        public static extern int aiGetMaterialString(void* pMat, string pKey, uint type, uint index, aiString* pOut);

        /// <summary>
        /// Outputs the caller does not want, such as mapping, blend, op or mapmode, may be passed
        /// as null pointers.
        /// </summary>
        [DllImport(Assimp)]
        public static extern int aiGetMaterialTexture(void* mat, uint type, uint index, aiString* path, void* mapping, uint* uvindex,
            float* blend, void* op, void* mapmode, uint* flags);

        /// <summary>
        /// Reads the message of the last failed import from assimp's own buffer as an ANSI string.
        /// </summary>
        public static string GetErrorString()
        {
            return Marshal.PtrToStringAnsi(aiGetErrorString());
        }

        /// <summary>
        /// A length followed by a 1024-byte inline buffer; the text is never read past length, so
        /// no terminator is needed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct aiString
        {
            public uint length;
            public fixed byte data[1024];

            public override string ToString()
            {
                fixed (byte* bytes = data)
                {
                    // Decodes only the first length bytes as UTF-8, so an empty name with length 0
                    // gives an empty string.
                    return Encoding.UTF8.GetString(bytes, (int)length);
                }
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct aiVector3D
        {
            public float x, y, z;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct aiColor4D
        {
            public float r, g, b, a;
        }

        /// <summary>
        /// w comes first, as in the header, unlike Unity's x, y, z, w order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct aiQuaternion
        {
            public float w, x, y, z;
        }

        /// <summary>Row-major; the translation is the fourth column (a4, b4, c4).</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct aiMatrix4x4
        {
            public float a1, a2, a3, a4, b1, b2, b3, b4, c1, c2, c3, c4, d1, d2, d3, d4;
        }

        /// <summary>
        /// Sequential layout pads each pointer that follows a uint to 8 bytes, as the C compiler
        /// does, which keeps these offsets on 64-bit targets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct aiScene
        {
            public uint mFlags;
            public aiNode* mRootNode;
            public uint mNumMeshes;
            public aiMesh** mMeshes;
            public uint mNumMaterials;
            /// <summary>
            /// aiMaterial is not declared; each entry is only passed on to the aiGetMaterial*
            /// calls.
            /// </summary>
            public void** mMaterials;
            public uint mNumAnimations;
            public aiAnimation** mAnimations;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct aiNode
        {
            public aiString mName;
            public aiMatrix4x4 mTransformation;
            public aiNode* mParent;
            public uint mNumChildren;
            public aiNode** mChildren;
            public uint mNumMeshes;
            /// <summary>
            /// Indices into aiScene.mMeshes, not mesh pointers.
            /// </summary>
            public uint* mMeshes;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct aiFace
        {
            /// <summary>
            /// With aiProcess_Triangulate, polygons arrive as three-index faces, while points and
            /// lines keep one or two indices.
            /// </summary>
            public uint mNumIndices;
            public uint* mIndices;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct aiMesh
        {
            public uint mPrimitiveTypes;
            public uint mNumVertices;
            public uint mNumFaces;
            public aiVector3D* mVertices;
            public aiVector3D* mNormals;
            public aiVector3D* mTangents;
            public aiVector3D* mBitangents;
            /// <summary>
            /// C arrays of eight pointers each, written out as eight fields because a fixed buffer
            /// can't hold IntPtr.
            /// </summary>
            public IntPtr mColors0, mColors1, mColors2, mColors3, mColors4, mColors5, mColors6, mColors7;
            /// <summary>
            /// The first UV set is the only one typed for reading; mNumUVComponents[0] tells how
            /// many of its x, y and z are used.
            /// </summary>
            public aiVector3D* mTextureCoords0;
            public IntPtr mTextureCoords1, mTextureCoords2, mTextureCoords3, mTextureCoords4, mTextureCoords5, mTextureCoords6, mTextureCoords7;
            public fixed uint mNumUVComponents[8];
            public aiFace* mFaces;
            public uint mNumBones;
            public IntPtr mBones;
            public uint mMaterialIndex;
            public aiString mName;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct aiAnimation
        {
            public aiString mName;
            /// <summary>
            /// Both are in ticks, the unit of the keys' mTime; seconds are ticks divided by
            /// mTicksPerSecond.
            /// </summary>
            public double mDuration;
            public double mTicksPerSecond;
            public uint mNumChannels;
            public aiNodeAnim** mChannels;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct aiNodeAnim
        {
            /// <summary>
            /// Matches the mName of the aiNode that this channel animates.
            /// </summary>
            public aiString mNodeName;
            public uint mNumPositionKeys;
            public aiVectorKey* mPositionKeys;
            public uint mNumRotationKeys;
            public aiQuatKey* mRotationKeys;
            public uint mNumScalingKeys;
            public aiVectorKey* mScalingKeys;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct aiVectorKey
        {
            public double mTime;
            public aiVector3D mValue;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct aiQuatKey
        {
            public double mTime;
            public aiQuaternion mValue;
        }
    }
}

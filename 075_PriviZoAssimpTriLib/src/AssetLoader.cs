/*
 * Hands the file to assimp's import call, copies what it needs out of the native scene into Unity
 * objects, and releases the scene in every case. Materials are made first into _materials so
 * meshes can pick them by index. BuildNode then walks the node tree recursively, filling a
 * name-to-path map that LoadAnimation later uses to bind channels to transforms. Coordinates go
 * from right- to left-handed by mirroring X everywhere, animation keys included, and positions are
 * multiplied by options.Scale.
 */
using PriviZo.ExtendFileData;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using static PriviZo.AssimpTriLib.AssimpInterop;

namespace PriviZo.AssimpTriLib
{
    /// <summary>
    /// Imports a model file at run time through assimp into a new GameObject tree: one object per node of the file, a
    /// node's meshes as one mesh with a sub-mesh per material, materials made from the default Standard material of
    /// assimp.ab with the colours and textures the file names, and the file's animations as legacy clips.
    /// </summary>
    public unsafe class AssetLoader : IDisposable
    {
        private readonly List<Material> _materials = new List<Material>();

        public GameObject LoadFromFileWithTextures(string filename, AssetLoaderOptions options)
        {
            // Called before any material or texture is taken from ObjectPool.
            AssimpComponent.LoadAssetBundle();

            // Triangulation turns polygons into triangles, the only faces BuildNode keeps;
            // identical vertices are merged and meshes are split by primitive type. A null scene
            // becomes an exception with assimp's error text.
            aiScene* scene = aiImportFile(filename, aiProcess_Triangulate | aiProcess_JoinIdenticalVertices | aiProcess_SortByPType);
            if (scene == null)
            {
                throw new Exception("AssimpTriLib can't import " + filename + ": " + GetErrorString());
            }
            try
            {
                string folder = Path.GetDirectoryName(filename);
                // Cleared so list positions match this scene's material indices.
                _materials.Clear();
                for (int i = 0; i < scene->mNumMaterials; i++)
                {
                    _materials.Add(LoadMaterial(scene->mMaterials[i], folder));
                }
                // Maps node names to their paths below the root, for LoadAnimation.
                var nodes = new Dictionary<string, string>();
                GameObject root = BuildNode(scene, scene->mRootNode, null, string.Empty, nodes, options.Scale);
                // The root keeps the file's name, as the other objects keep their nodes'.
                root.name = Path.GetFileNameWithoutExtension(filename);
                // Animations are built only when the options ask for them; the first clip becomes
                // the default and plays at once.
                if (options.AutoPlayAnimations && scene->mNumAnimations > 0)
                {
                    Animation animation = root.AddComponent<Animation>();
                    for (int i = 0; i < scene->mNumAnimations; i++)
                    {
                        AnimationClip clip = LoadAnimation(scene->mAnimations[i], nodes, options.Scale);
                        animation.AddClip(clip, clip.name);
                        if (i == 0)
                        {
                            animation.clip = clip;
                        }
                    }
                    animation.Play();
                }
                return root;
            }
            finally
            {
                aiReleaseImport(scene);
            }
        }

        /// <summary>
        /// The object of one node and its children. Assimp's files are right-handed, Unity left-handed: X is mirrored
        /// (positions, normals, node transforms) and the triangles' order is reversed.
        /// </summary>
        private GameObject BuildNode(aiScene* scene, aiNode* node, Transform parent, string path, Dictionary<string, string> nodes, float scale)
        {
            GameObject go = new GameObject(node->mName.ToString());
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
                // The root keeps an empty path, its children their names, and deeper nodes their
                // ancestors' names joined with "/".
                path = path.Length == 0 ? go.name : path + "/" + go.name;
            }
            // A node named like an earlier one replaces that one's path in the map.
            nodes[go.name] = path;
            aiMatrix4x4 m = node->mTransformation;
            // Mirroring X negates each element with exactly one X index: the X parts of the Y
            // axis, the Z axis and the translation, and the Y and Z parts of the X axis. Example:
            // an identity matrix gives zero position, identity rotation and scale 1.
            Vector3 right = new Vector3(m.a1, -m.b1, -m.c1);
            Vector3 up = new Vector3(-m.a2, m.b2, m.c2);
            Vector3 forward = new Vector3(-m.a3, m.b3, m.c3);
            go.transform.localPosition = new Vector3(-m.a4, m.b4, m.c4) * scale;
            // The rotation comes only from the forward and up columns and the scale from the
            // column lengths, so shear in the matrix is not kept; translation is scaled,
            // localScale is not.
            go.transform.localRotation = Quaternion.LookRotation(forward, up);
            go.transform.localScale = new Vector3(right.magnitude, up.magnitude, forward.magnitude);

            var vertices = new List<Vector3>();
            var normals = new List<Vector3>();
            var uvs = new List<Vector2>();
            var triangles = new List<List<int>>();
            var materials = new List<Material>();
            bool hasNormals = true;
            for (int i = 0; i < node->mNumMeshes; i++)
            {
                aiMesh* mesh = scene->mMeshes[node->mMeshes[i]];
                // All meshes of a node share one vertex list: if the first mesh has 4 vertices,
                // index 0 of the second becomes 4.
                int offset = vertices.Count;
                for (int v = 0; v < mesh->mNumVertices; v++)
                {
                    aiVector3D p = mesh->mVertices[v];
                    vertices.Add(new Vector3(-p.x, p.y, p.z) * scale);
                    // Missing normals or UVs are filled with zeros so every list keeps one entry
                    // per vertex; one mesh without normals makes the whole mesh recalculate them.
                    aiVector3D n = mesh->mNormals != null ? mesh->mNormals[v] : default(aiVector3D);
                    normals.Add(new Vector3(-n.x, n.y, n.z));
                    aiVector3D uv = mesh->mTextureCoords0 != null ? mesh->mTextureCoords0[v] : default(aiVector3D);
                    uvs.Add(new Vector2(uv.x, uv.y));
                }
                hasNormals &= mesh->mNormals != null;
                var subMesh = new List<int>();
                for (int f = 0; f < mesh->mNumFaces; f++)
                {
                    aiFace face = mesh->mFaces[f];
                    // Faces other than triangles are skipped; indices are taken as 0, 2, 1 so the
                    // winding is reversed to match the mirrored X.
                    if (face.mNumIndices == 3)
                    {
                        subMesh.Add(offset + (int)face.mIndices[0]);
                        subMesh.Add(offset + (int)face.mIndices[2]);
                        subMesh.Add(offset + (int)face.mIndices[1]);
                    }
                }
                // A mesh with no triangles adds no sub-mesh or material, though its vertices stay
                // in the lists.
                if (subMesh.Count > 0)
                {
                    triangles.Add(subMesh);
                    materials.Add(_materials[(int)mesh->mMaterialIndex]);
                }
            }
            if (triangles.Count > 0)
            {
                Mesh mesh = new Mesh();
                mesh.name = go.name;
                // Over 65535 vertices do not fit the 16-bit index format, so 32-bit indices are
                // switched on before any data is set.
                if (vertices.Count > 65535)
                {
                    mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
                }
                // Vertices and the sub-mesh count are set before the triangles, which Unity checks
                // against them.
                mesh.SetVertices(vertices);
                mesh.SetUVs(0, uvs);
                mesh.subMeshCount = triangles.Count;
                for (int i = 0; i < triangles.Count; i++)
                {
                    mesh.SetTriangles(triangles[i], i);
                }
                if (hasNormals)
                {
                    mesh.SetNormals(normals);
                }
                else
                {
                    mesh.RecalculateNormals();
                }
                mesh.RecalculateBounds();
                go.AddComponent<MeshFilter>().sharedMesh = mesh;
                // Materials are in sub-mesh order, so sub-mesh i draws with material i.
                go.AddComponent<MeshRenderer>().sharedMaterials = materials.ToArray();
            }
            for (int i = 0; i < node->mNumChildren; i++)
            {
                BuildNode(scene, node->mChildren[i], go.transform, path, nodes, scale);
            }
            return go;
        }

        /// <summary>
        /// A material of the file: its name, diffuse colour, opacity and diffuse texture.
        /// </summary>
        private static Material LoadMaterial(void* source, string folder)
        {
            aiString text;
            // The name comes from "?mat.name", or is empty when the file has none.
            Material material = NewMaterial(aiGetMaterialString(source, "?mat.name", 0, 0, &text) == aiReturn_SUCCESS ? text.ToString() : string.Empty);
            aiColor4D diffuse;
            if (aiGetMaterialColor(source, "$clr.diffuse", 0, 0, out diffuse) == aiReturn_SUCCESS)
            {
                material.color = new Color(diffuse.r, diffuse.g, diffuse.b, diffuse.a);
            }
            float opacity;
            uint count = 1;
            // The opacity, when present, overrides the alpha taken from the diffuse colour; count
            // 1 asks for a single float.
            if (aiGetMaterialFloatArray(source, "$mat.opacity", 0, 0, &opacity, &count) == aiReturn_SUCCESS)
            {
                Color color = material.color;
                color.a = opacity;
                material.color = color;
            }
            if (aiGetMaterialTexture(source, aiTextureType_DIFFUSE, 0, &text, null, null, null, null, null, null) == aiReturn_SUCCESS)
            {
                // A texture path is taken relative to the model's folder; Path.Combine keeps an
                // absolute one as it is.
                material.mainTexture = LoadTexture(Path.Combine(folder, text.ToString()));
            }
            return material;
        }

        /// <summary>
        /// A legacy clip of one animation: each channel's keys as curves of its node's local position, rotation and
        /// scale, timed in seconds.
        /// </summary>
        private static AnimationClip LoadAnimation(aiAnimation* source, Dictionary<string, string> nodes, float scale)
        {
            AnimationClip clip = new AnimationClip();
            clip.name = source->mName.ToString();
            clip.legacy = true;
            // Key times are in ticks; without a rate, 25 per second is used, so a key at tick 50
            // lands at 2 seconds.
            float ticks = source->mTicksPerSecond > 0 ? (float)source->mTicksPerSecond : 25f;
            for (int c = 0; c < source->mNumChannels; c++)
            {
                aiNodeAnim* channel = source->mChannels[c];
                string path;
                // Channels whose node is not in the built tree are skipped.
                if (!nodes.TryGetValue(channel->mNodeName.ToString(), out path))
                {
                    continue;
                }
                var curves = new Dictionary<string, List<Keyframe>>();
                // Keys are gathered per property name, so each property becomes one curve.
                Action<string, double, float> add = (property, time, value) =>
                {
                    if (!curves.ContainsKey(property))
                    {
                        curves[property] = new List<Keyframe>();
                    }
                    curves[property].Add(new Keyframe((float)time / ticks, value));
                };
                for (int k = 0; k < channel->mNumPositionKeys; k++)
                {
                    aiVectorKey key = channel->mPositionKeys[k];
                    add("localPosition.x", key.mTime, -key.mValue.x * scale);
                    add("localPosition.y", key.mTime, key.mValue.y * scale);
                    add("localPosition.z", key.mTime, key.mValue.z * scale);
                }
                for (int k = 0; k < channel->mNumRotationKeys; k++)
                {
                    aiQuatKey key = channel->mRotationKeys[k];
                    add("localRotation.x", key.mTime, key.mValue.x);
                    // Mirroring X in a rotation negates its Y and Z parts.
                    add("localRotation.y", key.mTime, -key.mValue.y);
                    add("localRotation.z", key.mTime, -key.mValue.z);
                    add("localRotation.w", key.mTime, key.mValue.w);
                }
                for (int k = 0; k < channel->mNumScalingKeys; k++)
                {
                    aiVectorKey key = channel->mScalingKeys[k];
                    add("localScale.x", key.mTime, key.mValue.x);
                    add("localScale.y", key.mTime, key.mValue.y);
                    add("localScale.z", key.mTime, key.mValue.z);
                }
                foreach (KeyValuePair<string, List<Keyframe>> curve in curves)
                {
                    // The path is relative to the root, where the Animation sits; SetCurve at run
                    // time applies only to legacy clips, which clip.legacy made this one.
                    clip.SetCurve(path, typeof(Transform), curve.Key, new AnimationCurve(curve.Value.ToArray()));
                }
            }
            return clip;
        }

        private static Texture2D LoadTexture(string path)
        {
            if (File.Exists(path))
            {
                // The 2x2 size is a placeholder; LoadImage resizes the texture to the image.
                Texture2D texture = new Texture2D(2, 2);
                if (texture.LoadImage(File.ReadAllBytes(path)))
                {
                    texture.name = Path.GetFileNameWithoutExtension(path);
                    return texture;
                }
            }
            // A missing or unreadable file falls back to the pooled texture named by
            // StringDefine.NotFoundTexture.
            Debug.LogWarning("AssimpTriLib texture not loaded: " + path);
            return ObjectPool<Texture2D>.Get(StringDefine.NotFoundTexture);
        }

        private static Material NewMaterial(string name)
        {
            Material standard = ObjectPool<Material>.Get(StringDefine.StandardMaterial);
            // A copy of the pooled standard material, so each file material can be changed alone;
            // without one, a new material on the Standard shader.
            Material material = standard != null ? new Material(standard) : new Material(Shader.Find("Standard"));
            material.name = name;
            return material;
        }

        public void Dispose()
        {
            // Only the list is cleared; the materials stay on the renderers that use them.
            _materials.Clear();
        }
    }
}

using PriviZo.ExtendFileData;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace PriviZo.AssimpTriLib
{
    /// <summary>
    /// Imports a model file at run time into a new GameObject tree: one child per object of the file, one sub-mesh per
    /// material, materials made from the default Standard material of assimp.ab with the colours and textures the file
    /// names. Reads Wavefront OBJ files (with their MTL library); other formats are refused.
    /// </summary>
    public class AssetLoader : IDisposable
    {
        private class ObjGroup
        {
            public string name;
            public List<Vector3> vertices = new List<Vector3>();
            public List<Vector3> normals = new List<Vector3>();
            public List<Vector2> uvs = new List<Vector2>();
            public Dictionary<string, int> indexOfCorner = new Dictionary<string, int>();
            public List<string> materialNames = new List<string>();
            public List<List<int>> triangles = new List<List<int>>();
        }

        private readonly Dictionary<string, Material> _materials = new Dictionary<string, Material>();

        public GameObject LoadFromFileWithTextures(string filename, AssetLoaderOptions options)
        {
            string extension = Path.GetExtension(filename).ToLowerInvariant();
            if (extension != ".obj")
            {
                throw new NotSupportedException("AssimpTriLib.AssetLoader can't import " + extension + " files: " + filename);
            }

            AssimpComponent.LoadAssetBundle();

            List<Vector3> positions = new List<Vector3>();
            List<Vector3> normals = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<ObjGroup> groups = new List<ObjGroup>();
            ObjGroup group = null;
            string materialName = string.Empty;
            string folder = Path.GetDirectoryName(filename);

            foreach (string rawLine in File.ReadAllLines(filename))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line[0] == '#')
                {
                    continue;
                }
                string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                switch (parts[0])
                {
                    case "v":
                        // OBJ is right-handed, Unity left-handed: X is mirrored.
                        positions.Add(new Vector3(-ParseFloat(parts[1]), ParseFloat(parts[2]), ParseFloat(parts[3])) * options.Scale);
                        break;
                    case "vn":
                        normals.Add(new Vector3(-ParseFloat(parts[1]), ParseFloat(parts[2]), ParseFloat(parts[3])));
                        break;
                    case "vt":
                        uvs.Add(new Vector2(ParseFloat(parts[1]), parts.Length > 2 ? ParseFloat(parts[2]) : 0f));
                        break;
                    case "o":
                    case "g":
                        group = new ObjGroup { name = parts.Length > 1 ? line.Substring(parts[0].Length).Trim() : Path.GetFileNameWithoutExtension(filename) };
                        groups.Add(group);
                        break;
                    case "usemtl":
                        materialName = parts.Length > 1 ? parts[1] : string.Empty;
                        break;
                    case "mtllib":
                        LoadMaterialLibrary(Path.Combine(folder, line.Substring(parts[0].Length).Trim()));
                        break;
                    case "f":
                        if (group == null)
                        {
                            group = new ObjGroup { name = Path.GetFileNameWithoutExtension(filename) };
                            groups.Add(group);
                        }
                        int subMesh = group.materialNames.IndexOf(materialName);
                        if (subMesh < 0)
                        {
                            group.materialNames.Add(materialName);
                            group.triangles.Add(new List<int>());
                            subMesh = group.materialNames.Count - 1;
                        }
                        int[] corners = new int[parts.Length - 1];
                        for (int i = 1; i < parts.Length; i++)
                        {
                            corners[i - 1] = AddCorner(group, parts[i], positions, normals, uvs);
                        }
                        // A polygon is cut into a fan; the order is reversed because X was mirrored.
                        for (int i = 1; i + 1 < corners.Length; i++)
                        {
                            group.triangles[subMesh].Add(corners[0]);
                            group.triangles[subMesh].Add(corners[i + 1]);
                            group.triangles[subMesh].Add(corners[i]);
                        }
                        break;
                }
            }

            GameObject root = new GameObject(Path.GetFileNameWithoutExtension(filename));
            foreach (ObjGroup g in groups)
            {
                if (g.triangles.Count == 0)
                {
                    continue;
                }
                GameObject child = new GameObject(g.name);
                child.transform.SetParent(root.transform, false);
                Mesh mesh = new Mesh();
                mesh.name = g.name;
                mesh.SetVertices(g.vertices);
                mesh.SetUVs(0, g.uvs);
                mesh.subMeshCount = g.triangles.Count;
                for (int i = 0; i < g.triangles.Count; i++)
                {
                    mesh.SetTriangles(g.triangles[i], i);
                }
                if (normals.Count > 0)
                {
                    mesh.SetNormals(g.normals);
                }
                else
                {
                    mesh.RecalculateNormals();
                }
                mesh.RecalculateBounds();
                child.AddComponent<MeshFilter>().sharedMesh = mesh;
                Material[] materials = new Material[g.materialNames.Count];
                for (int i = 0; i < materials.Length; i++)
                {
                    materials[i] = GetMaterial(g.materialNames[i]);
                }
                child.AddComponent<MeshRenderer>().sharedMaterials = materials;
            }
            return root;
        }

        /// <summary>
        /// The vertex of one face corner "v/vt/vn" (1-based, or negative from the end), shared by the corners that name
        /// the same position, texture coordinate and normal.
        /// </summary>
        private static int AddCorner(ObjGroup group, string corner, List<Vector3> positions, List<Vector3> normals, List<Vector2> uvs)
        {
            string[] ids = corner.Split('/');
            int v = ToIndex(ids[0], positions.Count);
            int vt = ids.Length > 1 && ids[1].Length > 0 ? ToIndex(ids[1], uvs.Count) : -1;
            int vn = ids.Length > 2 && ids[2].Length > 0 ? ToIndex(ids[2], normals.Count) : -1;
            string key = v + "/" + vt + "/" + vn;
            int index;
            if (group.indexOfCorner.TryGetValue(key, out index))
            {
                return index;
            }
            group.vertices.Add(positions[v]);
            group.uvs.Add(vt >= 0 ? uvs[vt] : Vector2.zero);
            group.normals.Add(vn >= 0 ? normals[vn] : Vector3.zero);
            index = group.vertices.Count - 1;
            group.indexOfCorner.Add(key, index);
            return index;
        }

        private static int ToIndex(string id, int count)
        {
            int i = int.Parse(id, CultureInfo.InvariantCulture);
            return i < 0 ? count + i : i - 1;
        }

        private static float ParseFloat(string text)
        {
            return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Materials of an MTL file: diffuse colour (Kd), opacity (d) and diffuse texture (map_Kd).
        /// </summary>
        private void LoadMaterialLibrary(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogWarning("AssimpTriLib material library not found: " + path);
                return;
            }
            Material material = null;
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine.Trim();
                string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 2)
                {
                    continue;
                }
                switch (parts[0])
                {
                    case "newmtl":
                        material = NewMaterial(parts[1]);
                        _materials[parts[1]] = material;
                        break;
                    case "Kd":
                        if (material != null)
                        {
                            material.color = new Color(ParseFloat(parts[1]), ParseFloat(parts[2]), ParseFloat(parts[3]), material.color.a);
                        }
                        break;
                    case "d":
                        if (material != null)
                        {
                            Color color = material.color;
                            color.a = ParseFloat(parts[1]);
                            material.color = color;
                        }
                        break;
                    case "map_Kd":
                        if (material != null)
                        {
                            material.mainTexture = LoadTexture(Path.Combine(Path.GetDirectoryName(path), line.Substring(parts[0].Length).Trim()));
                        }
                        break;
                }
            }
        }

        private static Texture2D LoadTexture(string path)
        {
            if (File.Exists(path))
            {
                Texture2D texture = new Texture2D(2, 2);
                if (texture.LoadImage(File.ReadAllBytes(path)))
                {
                    texture.name = Path.GetFileNameWithoutExtension(path);
                    return texture;
                }
            }
            Debug.LogWarning("AssimpTriLib texture not loaded: " + path);
            return ObjectPool<Texture2D>.Get(StringDefine.NotFoundTexture);
        }

        private Material GetMaterial(string name)
        {
            Material material;
            if (!_materials.TryGetValue(name, out material))
            {
                material = NewMaterial(name);
                _materials[name] = material;
            }
            return material;
        }

        private static Material NewMaterial(string name)
        {
            Material standard = ObjectPool<Material>.Get(StringDefine.StandardMaterial);
            Material material = standard != null ? new Material(standard) : new Material(Shader.Find("Standard"));
            material.name = name;
            return material;
        }

        public void Dispose()
        {
            _materials.Clear();
        }
    }
}

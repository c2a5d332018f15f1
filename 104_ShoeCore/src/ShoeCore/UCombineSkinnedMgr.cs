/*
 * Builds merged meshes from Unity renderers and moves skinned parts onto another skeleton.
 * CombineSkins merges several skinned renderers into one renderer on a shared bone list, remapping
 * each vertex's bone indices by bone name. CombineObjsToStaticMesh merges objects into one
 * MeshRenderer through MyCombineMeshes, which concatenates vertex data and keeps one submesh per
 * source submesh, in the same order as the materials appended beside it. BindPart copies a skinned
 * renderer, finds its bones by name under another root, and bakes the current pose into the copy's
 * vertices. SkinVertex computes the skinned position, normal and tangent of a single vertex.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using ResourceManager;
using CommonUtility;

namespace ShoeCore
{
    /// <summary>
    /// Holds only static helpers, so calls share no state beyond the GameObjects and meshes passed
    /// in.
    /// </summary>
    public class UCombineSkinnedMgr
    {
        private const int COMBINE_TEXTURE_MAX = 512;
        private const string COMBINE_DIFFUSE_TEXTURE = "_MainTex";
        /// <summary>
        /// 将所有的SkinnedMeshRender网格合并成一个
        /// </summary>
        /// <param name="bipRoot"></param>
        /// <param name="skins"></param>
        public static SkinnedMeshRenderer CombineSkins(Transform bipRoot, SkinnedMeshRenderer[] skins)
        {
            //得到一个空的gameobject，我们将网格合并到这上面去
            GameObject combineResult = new GameObject("combineResult", new System.Type[] { typeof(SkinnedMeshRenderer) });
            // The result sits beside the first skin, so an empty skins array throws here before
            // anything is combined.
            combineResult.transform.parent = skins[0].transform.parent;
            List<Transform> bones = new List<Transform>();
            // GetComponentsInChildren includes bipRoot itself and, with true, inactive
            // descendants, so every transform under the root becomes a candidate bone.
            bones.AddRange(bipRoot.GetComponentsInChildren<Transform>(true));
            List<Material> combineMaterials = new List<Material>();
            List<CombineInstance> combineInstances = new List<CombineInstance>();
            int totalCount = bones.Count;
            // Maps bone name to its position in combineBones; if two transforms share a name, the
            // later one overwrites the entry, so weights resolve to the last of them.
            Hashtable boneHash = new Hashtable();
            List<Transform> combineBones = new List<Transform>();
            Matrix4x4[] bindPoses = new Matrix4x4[totalCount];
            List<BoneWeight> combineBoneWeight = new List<BoneWeight>();
            int hashCount = 0;
            foreach (var bone in bones)
            {
                combineBones.Add(bone);
                boneHash[bone.name] = hashCount;
                hashCount++;
            }
            //将目标skin上的行为捣弄过来
            for (int i = 0; i < skins.Length; i++)
            {
                // Each skin contributes one CombineInstance, its materials and one remapped weight
                // per vertex, all appended in skins order so they stay parallel.
                SkinnedMeshRenderer smr = skins[i];
                combineMaterials.AddRange(smr.materials);
                CombineInstance ci = new CombineInstance();
                ci.mesh = smr.sharedMesh;
                // Moves the mesh from the skin's space into the result object's local space, which
                // is the space the bind poses below are computed against.
                ci.transform = combineResult.transform.worldToLocalMatrix * smr.transform.localToWorldMatrix;
                combineInstances.Add(ci);
                BoneWeight[] meshWeights = smr.sharedMesh.boneWeights;
                for (int k = 0; k < meshWeights.Length; k++)
                {
                    // Bone weights are appended in skin order, so they match the combined vertices
                    // only when the combine step appends vertices in the same list order.
                    combineBoneWeight.Add(recalculateIndexes(meshWeights[k], boneHash, smr.bones));
                }
            }
            // The object was created with a SkinnedMeshRenderer, so this lookup normally succeeds
            // and AddComponent is only a fallback.
            SkinnedMeshRenderer skin = combineResult.GetComponent<SkinnedMeshRenderer>();
            if (skin == null)
                skin = combineResult.gameObject.AddComponent<SkinnedMeshRenderer>();
            skin.sharedMesh = new Mesh();
            //combine mesh
            CommonUtility.CommonUtility.MyCombineMeshes(skin.sharedMesh, combineInstances);
            //重新计算并附加骨骼和蒙皮数据
            for (int i = 0; i < combineBones.Count; i++)
                bindPoses[i] = combineBones[i].worldToLocalMatrix * skin.localToWorldMatrix;
            // Each bind pose is taken from the bone's current world pose relative to the result
            // renderer, so the bones must be posed to match the unskinned mesh when this runs.
            skin.sharedMesh.bindposes = bindPoses;
            // Bones are assigned in the same order as boneHash values, which is what makes the
            // remapped bone indices point at the right transforms.
            skin.bones = combineBones.ToArray();
            skin.sharedMesh.boneWeights = combineBoneWeight.ToArray();
            skin.sharedMesh.RecalculateBounds();
            // Materials are listed per skin in order, so submesh i of the combined mesh draws with
            // material i only if the combine keeps one submesh per source submesh.
            skin.materials = combineMaterials.ToArray();
            return skin;
        }
        /// <summary>
        /// 将所有的MeshRender静态网格合并成一个
        /// </summary>
        /// <param name="listObjs"></param>
        /// <param name="bMeshFilter"></param>
        public static GameObject CombineObjsToStaticMesh(List<GameObject> listObjs, bool bMeshFilter = false)
        {
            // The new object sits at the origin with identity transform, so world-space matrices
            // below place vertices where the source objects appear.
            GameObject combineResult = new GameObject("CombindResult");
            MeshRenderer meshRenderer = combineResult.AddComponent<MeshRenderer>();
            MeshFilter meshFilter = combineResult.AddComponent<MeshFilter>();
            List<Material> combineMaterials = new List<Material>();
            List<CombineInstance> combineInstances = new List<CombineInstance>();
            foreach (GameObject obj in listObjs)
            {
                // bMeshFilter selects the source: true reads MeshFilter and MeshRenderer, false
                // reads a SkinnedMeshRenderer and the mesh GetCurrentMesh returns for it.
                if (bMeshFilter)
                {
                    var mf = obj.GetComponent<MeshFilter>();
                    var mr = obj.GetComponent<MeshRenderer>();
                    if (mf == null || mr == null)
                    {
                        // Objects lacking either component are skipped with a log, so they add
                        // neither vertices nor materials and the two lists stay aligned.
                        Debug.LogFormat("object:{0} don't have meshfilter", obj.name);
                        continue;
                    }
                    var mesh = mf.mesh;
                    CombineInstance ci = new CombineInstance();
                    ci.mesh = mesh;
                    // Vertices are moved straight into world space, which equals the result's
                    // local space because the result is at the origin.
                    ci.transform = mr.transform.localToWorldMatrix;
                    combineInstances.Add(ci);
                    combineMaterials.AddRange(mr.materials);
                }
                else
                {
                    // No null check is done here, so every object in this branch is expected to
                    // carry a SkinnedMeshRenderer.
                    SkinnedMeshRenderer smr = obj.GetComponent<SkinnedMeshRenderer>();
                    Mesh mesh = CommonUtility.CommonUtility.GetCurrentMesh(smr);
                    CombineInstance ci = new CombineInstance();
                    ci.mesh = mesh;
                    ci.transform = smr.transform.localToWorldMatrix;
                    combineInstances.Add(ci);
                    combineMaterials.AddRange(smr.materials);
                }

            }
            Mesh resultMesh = new Mesh();
            // Uses the private MyCombineMeshes in this class, which creates one submesh per source
            // submesh so the material array below lines up.
            MyCombineMeshes(resultMesh, combineInstances);
            meshFilter.mesh = resultMesh;
            meshRenderer.materials = combineMaterials.ToArray();
            return combineResult;
        }
        /// <summary>
        /// 实验阶段
        /// </summary>
        /// <param name="TotalMesh"></param>
        /// <returns></returns>
        private static List<int> FindJointPoints(Mesh TotalMesh)
        {
            // Collects vertex indices used by more than one submesh, comparing each later
            // submesh's distinct indices against each earlier one.
            List<int> result = new List<int>();
            int submeshCount = TotalMesh.subMeshCount;
            List<List<int>> trianglesOfSubs = new List<List<int>>();
            for (int i = 0; i < submeshCount; i++)
            {
                // Distinct removes repeated indices within a submesh, since a vertex is shared by
                // many triangles of the same submesh.
                trianglesOfSubs.Add(TotalMesh.GetTriangles(i).Distinct().ToList());
            }
            for (int i = 0; i < trianglesOfSubs.Count; i++)
            {
                List<int> indsA = trianglesOfSubs[i];
                for (int j = i + 1; j < trianglesOfSubs.Count; j++)
                {
                    List<int> indsB = trianglesOfSubs[j];
                    foreach (var item in indsB)
                    {
                        // Find returns the matching element itself, or 0 when absent, which is why
                        // the check below compares against 0 rather than -1.
                        int iFind = indsA.Find(x => x == item);
                        if (iFind != 0)//0是肯定不会有顶点与之重合的，所以偷个懒不用列出所有三角形，直接判断0就行
                            result.Add(iFind);
                    }
                }
            }
            // Sorted ascending; an index shared by three or more submeshes appears once per
            // matching pair, so duplicates can remain.
            result.Sort();
            return result;
        }
        private static void TrimCombineResultsMesh(ref Mesh mesh, List<List<int>> JointMap, Matrix4x4 localToWorld)
        {
            // Vertex data is held as nullables so a vertex can be marked removed without shifting
            // the indices of the others during the scan.
            List<Vector3?> verts = mesh.vertices.Select(x => (Vector3?)x).ToList();
            List<Vector3?> normals = mesh.normals.Select(x => (Vector3?)x).ToList();
            List<Vector4?> tangents = mesh.tangents.Select(x => (Vector4?)x).ToList();
            List<int> triangles = mesh.triangles.ToList();
            List<int> removeList = new List<int>();
            foreach (var jp in JointMap)
            {
                foreach (var p in jp)
                {
                    Vector3 v = verts[p].Value;

                    // Creates a tiny sphere at each joint vertex's position as a visual marker; v
                    // is in mesh space but is used as a world position.
                    GameObject v_obj = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    v_obj.transform.localScale *= 0.005f;
                    v_obj.transform.position = v;
                    int targetIdex = -1;
                    // Every other vertex at the same position as p is marked null and recorded;
                    // targetIdex keeps the last such index found.
                    for (int j = 0; j < verts.Count; j++)
                    {
                        if (j == p || verts[j] == null)
                            continue;
                        if (VectorEqual(verts[j].Value, v))
                        {
                            targetIdex = j;
                            removeList.Add(j);//记录删除的index
                            verts[j] = null;
                            normals[j] = null;
                            tangents[j] = null;
                        }
                    }
                    // Triangles that pointed at the last coincident vertex are redirected to p, so
                    // that vertex's faces now share p's attributes.
                    if (targetIdex != -1)
                    {
                        for (int k = 0; k < triangles.Count; k++)
                        {
                            if (triangles[k] == targetIdex)
                            {
                                triangles[k] = p;
                            }
                        }
                    }
                    else
                    {
                        // Logged when no other vertex sits at p's position, meaning there was
                        // nothing to merge for this joint point.
                        Debug.Log("这里为什么会为-1");
                    }
                }
            }
            Debug.LogFormat(CommonUtility.CommonUtility.ToGreen("the Count:{0}"), removeList.Count);
            // Null entries are dropped here, compacting vertices, normals and tangents in step so
            // the three arrays keep equal lengths.
            Vector3[] resultVerts = verts.Where(x => x.HasValue).Select(x => x.Value).ToArray<Vector3>();

            mesh.triangles = triangles.ToArray();
            mesh.vertices = resultVerts;
            mesh.normals = normals.Where(x => x.HasValue).Select(x => x.Value).ToArray<Vector3>();
            mesh.tangents = tangents.Where(x => x.HasValue).Select(x => x.Value).ToArray<Vector4>();
        }

        private static bool VectorEqual(Vector3 a, Vector3 b)
        {
            // float.Epsilon is the smallest positive float, so this holds only when the distance
            // is exactly zero.
            return Vector3.Distance(a, b) < float.Epsilon;
        }

        /// <summary>
        /// Appends the mesh's attribute array when it has one entry per vertex; otherwise, for
        /// example 100 vertices with no uv2, it appends 100 copies of fill so the list index still
        /// matches the vertex index.
        /// </summary>
        private static void AddAligned<T>(List<T> list, T[] data, int vertexCount, T fill)
        {
            if (data != null && data.Length == vertexCount)
                list.AddRange(data);
            else
                list.AddRange(Enumerable.Repeat(fill, vertexCount));
        }

        /// <summary>
        /// Concatenates all meshes into resultMesh: vertices are transformed by each instance
        /// matrix, triangle indices are shifted by the vertex count so far, and each source submesh
        /// becomes its own submesh in order.
        /// </summary>
        private static void MyCombineMeshes(Mesh resultMesh,List<CombineInstance> combineData)
        {
            List<Vector3> verts = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<Vector2> uv2s = new List<Vector2>();
            List<Vector2> uv3s = new List<Vector2>();
            List<Vector2> uv4s = new List<Vector2>();
            List<Vector3> normals = new List<Vector3>();
            List<Vector4> tangents = new List<Vector4>();
            List<Color32> colors32 = new List<Color32>();
            List<int> tris = new List<int>();
            int totalSubmeshCount = 0;//合并后子mesh的数量
            //遍历每一份mesh然后做合并操作，不知道此方式会不会带来优化
            foreach (var data in combineData)
            {
                Mesh mesh = data.mesh;
                totalSubmeshCount += mesh.subMeshCount;
                //calc tris
                var ori_tris = mesh.triangles;
                // Runs before this mesh's vertices are appended, so verts.Count is the offset:
                // with a first mesh of 4 vertices, index 0 of the second mesh becomes 4.
                int[] newTris = ori_tris.Select((x) =>
                {
                    return x = x + verts.Count;
                }).ToArray();
                tris.AddRange(newTris);
                //记录子mesh的个数
                int subMeshCount = mesh.subMeshCount;

                //calc vert
                Vector3[] newVerts = mesh.vertices;
                // MultiplyPoint3x4 applies translation, rotation and scale but no projection,
                // which is enough for the affine instance matrices built by the callers.
                foreach (var v in newVerts)
                    verts.Add(data.transform.MultiplyPoint3x4(v));
                //calc other attribute
                AddAligned(uvs, mesh.uv, newVerts.Length, Vector2.zero);
                // Each attribute list has to line up with verts, so a mesh without an attribute
                // adds default values for each of its vertices.
                AddAligned(uv2s, mesh.uv2, newVerts.Length, Vector2.zero);
                AddAligned(uv3s, mesh.uv3, newVerts.Length, Vector2.zero);
                AddAligned(uv4s, mesh.uv4, newVerts.Length, Vector2.zero);
                AddAligned(normals, mesh.normals, newVerts.Length, Vector3.zero);
                AddAligned(tangents, mesh.tangents, newVerts.Length, Vector4.zero);
                AddAligned(colors32, mesh.colors32, newVerts.Length, new Color32(255, 255, 255, 255));
            }

            //资源赋值
            resultMesh.vertices = verts.ToArray();
            resultMesh.uv = uvs.ToArray();
            resultMesh.uv2 = uv2s.ToArray();
            resultMesh.uv3 = uv3s.ToArray();
            resultMesh.uv4 = uv4s.ToArray();
            resultMesh.normals = normals.ToArray();
            resultMesh.tangents = tangents.ToArray();
            resultMesh.colors32 = colors32.ToArray();

            // Setting subMeshCount before SetTriangles gives one slot for every source submesh
            // across all instances.
            resultMesh.subMeshCount = totalSubmeshCount;
            int triangleStartIndex = 0;
            int submeshStartIndex = 0;
            for (int i = 0; i < combineData.Count; i++)
            {
                Mesh mesh = combineData[i].mesh;
                int subMeshCount = mesh.subMeshCount;
                for (int j = 0; j < subMeshCount; j++)
                {
                    // mesh.triangles lists submesh indices one after another, so slicing tris by
                    // each submesh's index count in the same order recovers each shifted submesh,
                    // for example counts 6 then 3 take ranges 0..5 and 6..8.
                    int indicesCount = (int)mesh.GetIndexCount(j);
                    List<int> indices = tris.GetRange(triangleStartIndex, indicesCount);
                    resultMesh.SetTriangles(indices, submeshStartIndex);
                    triangleStartIndex += indicesCount;
                    submeshStartIndex++;
                }
            }
            resultMesh.RecalculateBounds();
            // Normals and tangents are recomputed from the merged geometry, replacing the values
            // copied from the sources.
            resultMesh.RecalculateNormals();
            resultMesh.RecalculateTangents();
        }
        /// <summary>
        /// 将权重列表中的骨骼权重改为指定骨骼权重
        /// </summary>
        /// <param name="bw">原网格权重</param>
        /// <param name="boneHash">目标骨骼集合</param>
        /// <param name="meshBones">原网格使用的骨骼</param>
        /// <returns></returns>
        private static BoneWeight recalculateIndexes(BoneWeight bw, Hashtable boneHash, Transform[] meshBones)
        {
            // Translates the four bone indices from the source skin's bone list to positions in
            // the combined bone list by bone name; the weights are copied unchanged.
            BoneWeight newBw = bw;
            //check
            if (!boneHash.Contains(meshBones[bw.boneIndex0].name))
            {
                Debug.LogError("ert");
            }
            if (!boneHash.Contains(meshBones[bw.boneIndex1].name))
            {
                Debug.LogError("ert");
            }
            if (!boneHash.Contains(meshBones[bw.boneIndex2].name))
            {
                Debug.LogError("ert");
            }
            if (!boneHash.Contains(meshBones[bw.boneIndex3].name))
            {
                Debug.LogError("ert");
            }
            // For example, if a vertex's boneIndex0 is 1, meshBones[1] is named Knee and boneHash
            // maps Knee to 7, boneIndex0 becomes 7.
            newBw.boneIndex0 = (int)boneHash[meshBones[bw.boneIndex0].name];
            newBw.boneIndex1 = (int)boneHash[meshBones[bw.boneIndex1].name];
            newBw.boneIndex2 = (int)boneHash[meshBones[bw.boneIndex2].name];
            newBw.boneIndex3 = (int)boneHash[meshBones[bw.boneIndex3].name];
            return newBw;
        }

        private static Transform FindBone(string name, Transform root)
        {
            // Depth-first, parent before children, returning the first transform whose name
            // matches, or null when none under root does.
            if (root.gameObject.name == name)
                return root;
            for (int i = 0; i < root.childCount; i++)
            {
                var child = root.GetChild(i);
                var t = FindBone(name, child);
                if (t != null)
                    return t;
            }
            return null;
        }

        /// <summary>
        /// Clones the renderer, parents the clone under target, rebinds its bones to same-named
        /// transforms under targetRoot, and bakes the currently posed shape into a copied mesh so
        /// the part keeps its look on the new skeleton.
        /// </summary>
        public static void BindPart(SkinnedMeshRenderer orginSkin, GameObject target, GameObject targetRoot)
        {
            // equip shoes om  new parent
            SkinnedMeshRenderer _target = GameObject.Instantiate(orginSkin);
            _target.gameObject.transform.parent = target.transform;

            // cache 
            Vector3[] orignal_vertices = _target.sharedMesh.vertices;
            // These are the bones the clone used before rebinding; they give the current pose that
            // is baked into the vertices below.
            Transform[] orignal_bones = _target.bones;

            // attach to disired rootbone
            _target.rootBone = FindBone(_target.rootBone.gameObject.name, targetRoot.transform);
            // Bones are matched only by name, so targetRoot needs a transform with each original
            // bone's name for the mapping to be complete.
            Transform[] new_bones = new Transform[orignal_bones.Length];
            for (int i = 0; i < orignal_bones.Length; i++)
            {
                new_bones[i] = FindBone(orignal_bones[i].gameObject.name, targetRoot.transform);//map the new match bone
            }

            //reset the bones of smr
            _target.bones = new_bones;
            // Expects one bind pose per bone, since each bind pose i is computed from
            // new_bones[i].
            Matrix4x4[] new_bindPoses = new Matrix4x4[_target.sharedMesh.bindposes.Length];

            // the world to local to calc the bindpose of new bones
            for (int i = 0; i < _target.sharedMesh.bindposes.Length; i++)
            {
                // The new bind pose treats the new bone's current pose as rest, matching vertices
                // that are baked into that same current pose.
                new_bindPoses[i] = new_bones[i].worldToLocalMatrix * _target.localToWorldMatrix;
            }

            // calc the bone matrix of orignal bone

            List<Matrix4x4> bm = new List<Matrix4x4>();
            for (int i = 0; i < _target.bones.Length; i++)
            {
                // Old bone world matrix times old bind pose is the skinning matrix that maps a
                // rest vertex to its current world position.
                bm.Add(orignal_bones[i].localToWorldMatrix * _target.sharedMesh.bindposes[i]);//not the new bomatrix
            }

            //calc the vertex without bone matrix
            Vector3[] iVertex = new Vector3[orignal_vertices.Length];
            for (int i = 0; i < orignal_vertices.Length; i++)
            {
                BoneWeight bw = _target.sharedMesh.boneWeights[i];
                Vector4 p = orignal_vertices[i];
                p.w = 1f;
                // Linear blend skinning: with weights 0.5 and 0.5 the world position is the
                // average of the two bones' transformed points; w was set to 1 so translation
                // applies.
                iVertex[i] = (Vector3)(bm[bw.boneIndex0] * (p * bw.weight0) +
                            bm[bw.boneIndex1] * (p * bw.weight1) +
                            bm[bw.boneIndex2] * (p * bw.weight2) +
                            bm[bw.boneIndex3] * (p * bw.weight3));
            }
            Vector3[] iLocalVertex = new Vector3[orignal_vertices.Length];

            for (int i = 0; i < orignal_vertices.Length; i++)
            {
                // Converts the baked world positions into the clone's local space, the space a
                // skinned mesh's vertices are stored in.
                iLocalVertex[i] = _target.transform.worldToLocalMatrix.MultiplyPoint(iVertex[i]);
            }

            // Bind poses and vertices are written to a copy of the mesh owned by the copied
            // renderer, so the original renderer keeps its data.
            _target.sharedMesh = GameObject.Instantiate(_target.sharedMesh);
            _target.sharedMesh.bindposes = new_bindPoses;
            _target.sharedMesh.vertices = iLocalVertex;
            _target.sharedMesh.RecalculateBounds();
        }
        /// <summary>
        /// Performs the same rebinding and baking as the overload above and also hands back the
        /// clone through newSkin.
        /// </summary>
        public static void BindPart(SkinnedMeshRenderer orginSkin, GameObject target, GameObject targetRoot,out SkinnedMeshRenderer newSkin)
        {
            // equip shoes om  new parent
            SkinnedMeshRenderer _target = GameObject.Instantiate(orginSkin);
            _target.gameObject.transform.parent = target.transform;

            // cache 
            Vector3[] orignal_vertices = _target.sharedMesh.vertices;
            Transform[] orignal_bones = _target.bones;

            // attach to disired rootbone
            _target.rootBone = FindBone(_target.rootBone.gameObject.name, targetRoot.transform);
            Transform[] new_bones = new Transform[orignal_bones.Length];
            for (int i = 0; i < orignal_bones.Length; i++)
            {
                new_bones[i] = FindBone(orignal_bones[i].gameObject.name, targetRoot.transform);//map the new match bone
            }

            //reset the bones of smr
            _target.bones = new_bones;
            Matrix4x4[] new_bindPoses = new Matrix4x4[_target.sharedMesh.bindposes.Length];

            // the world to local to calc the bindpose of new bones
            for (int i = 0; i < _target.sharedMesh.bindposes.Length; i++)
            {
                new_bindPoses[i] = new_bones[i].worldToLocalMatrix * _target.localToWorldMatrix;
            }

            // calc the bone matrix of orignal bone

            List<Matrix4x4> bm = new List<Matrix4x4>();
            for (int i = 0; i < _target.bones.Length; i++)
            {
                bm.Add(orignal_bones[i].localToWorldMatrix * _target.sharedMesh.bindposes[i]);//not the new bomatrix
            }

            //calc the vertex without bone matrix
            Vector3[] iVertex = new Vector3[orignal_vertices.Length];
            for (int i = 0; i < orignal_vertices.Length; i++)
            {
                BoneWeight bw = _target.sharedMesh.boneWeights[i];
                Vector4 p = orignal_vertices[i];
                p.w = 1f;
                iVertex[i] = (Vector3)(bm[bw.boneIndex0] * (p * bw.weight0) +
                            bm[bw.boneIndex1] * (p * bw.weight1) +
                            bm[bw.boneIndex2] * (p * bw.weight2) +
                            bm[bw.boneIndex3] * (p * bw.weight3));
            }
            Vector3[] iLocalVertex = new Vector3[orignal_vertices.Length];

            for (int i = 0; i < orignal_vertices.Length; i++)
            {
                iLocalVertex[i] = _target.transform.worldToLocalMatrix.MultiplyPoint(iVertex[i]);
            }

            _target.sharedMesh = GameObject.Instantiate(_target.sharedMesh);
            _target.sharedMesh.bindposes = new_bindPoses;
            _target.sharedMesh.vertices = iLocalVertex;
            _target.sharedMesh.RecalculateBounds();
            // The caller receives the clone with its rebound bones and copied mesh, while
            // orginSkin is left as it was.
            newSkin = _target;
        }

        /// <summary>
        /// Skins one vertex on the CPU using each bone's world matrix times its bind pose, blended
        /// by the four weights.
        /// </summary>
        public static void SkinVertex(SkinnedMeshRenderer skin, Vector3 InVertex, Vector3 InNormal, Vector4 InTangent, BoneWeight boneweights,
            out Vector3 outVertex, out Vector3 outNormal, out Vector4 outTangent)
        {
            Vector4 vertex = new Vector4(InVertex.x, InVertex.y, InVertex.z, 1);
            Transform[] bones = skin.bones;
            Matrix4x4[] bindPose = skin.sharedMesh.bindposes;
            // Bones with zero weight get identity and are not indexed, so unused slots may hold
            // any bone index without being read.
            Matrix4x4 bm0 = (boneweights.weight0 > 0) ? bones[boneweights.boneIndex0].localToWorldMatrix * bindPose[boneweights.boneIndex0] : Matrix4x4.identity;
            Matrix4x4 bm1 = (boneweights.weight1 > 0) ? bones[boneweights.boneIndex1].localToWorldMatrix * bindPose[boneweights.boneIndex1] : Matrix4x4.identity;
            Matrix4x4 bm2 = (boneweights.weight2 > 0) ? bones[boneweights.boneIndex2].localToWorldMatrix * bindPose[boneweights.boneIndex2] : Matrix4x4.identity;
            Matrix4x4 bm3 = (boneweights.weight3 > 0) ? bones[boneweights.boneIndex3].localToWorldMatrix * bindPose[boneweights.boneIndex3] : Matrix4x4.identity;

            // Skipped influences contribute zero, so the blend below sums only bones with positive
            // weight.
            Vector4 v0 = (boneweights.weight0 > 0) ? bm0 * vertex : Vector4.zero;
            Vector4 v1 = (boneweights.weight1 > 0) ? bm1 * vertex : Vector4.zero;
            Vector4 v2 = (boneweights.weight2 > 0) ? bm2 * vertex : Vector4.zero;
            Vector4 v3 = (boneweights.weight3 > 0) ? bm3 * vertex : Vector4.zero;

            // The result is a true weighted average only when the four weights sum to one; the
            // cast to Vector3 drops w.
            vertex = v0 * boneweights.weight0 + v1 * boneweights.weight1 + v2 * boneweights.weight2 + v3 * boneweights.weight3;
            outVertex = (Vector3)vertex;

            // Direction vectors use w = 0 so the matrices' translation does not move them; the
            // blended normal is not renormalized.
            Vector4 normal = new Vector4(InNormal.x, InNormal.y, InNormal.z, 0);
            Vector4 n0 = (boneweights.weight0 > 0) ? bm0 * normal : Vector4.zero;
            Vector4 n1 = (boneweights.weight1 > 0) ? bm1 * normal : Vector4.zero;
            Vector4 n2 = (boneweights.weight2 > 0) ? bm2 * normal : Vector4.zero;
            Vector4 n3 = (boneweights.weight3 > 0) ? bm3 * normal : Vector4.zero;

            normal = n0 * boneweights.weight0 + n1 * boneweights.weight1 + n2 * boneweights.weight2 + n3 * boneweights.weight3;
            outNormal = (Vector3)normal;


            // Tangent w stores handedness, so it is kept aside and restored after only xyz are
            // skinned.
            float w = InTangent.w;
            Vector4 tan = new Vector4(InTangent.x, InTangent.y, InTangent.z, 0);

            Vector4 t0 = (boneweights.weight0 > 0) ? bm0 * tan : Vector4.zero;
            Vector4 t1 = (boneweights.weight1 > 0) ? bm1 * tan : Vector4.zero;
            Vector4 t2 = (boneweights.weight2 > 0) ? bm2 * tan : Vector4.zero;
            Vector4 t3 = (boneweights.weight3 > 0) ? bm3 * tan : Vector4.zero;

            tan = t0 * boneweights.weight0 + t1 * boneweights.weight1 + t2 * boneweights.weight2 + t3 * boneweights.weight3;
            tan.w = w;

            outTangent = tan;

        }
    }
}

/*
 * Static extension helpers for Unity, grouped by region: mesh geometry, texture conversion, string
 * and path trimming, collection shortcuts, file-system recursion, UI transform resets and
 * UniRx-based parallel loops. The mesh helpers share one idea. A skinned vertex is placed in world
 * space as the weighted sum, over up to four bones, of the bone's current localToWorld matrix
 * times its bind pose applied to the bind-space position. GetWolrdBounds,
 * CalculateTriangleWorldPositionInMesh and ChangeMeshVertextoWorld_Async build on other helpers
 * here: the CPU skinning routine, the mesh baker and ForEachAsync. Several texture helpers read
 * pixels through RenderTexture.active, which is global state, so the order of those calls matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using LitJson;
using StringBuilder = System.Text.StringBuilder;
using Debug = UnityEngine.Debug;
using Vector3 = UnityEngine.Vector3;

namespace CommonUtility
{
    public static class CommonUtility
    {
        #region 世界坐标Collider包围盒
        /// <summary>
        /// Transforms the bounds.
        /// </summary>
        /// <param name="self">being a local-space box, and it becomes a world-space box</param>
        /// <param name="bounds">The local-space bounds.</param>
        /// <returns></returns>
        public static Bounds TransformBounds(this Transform self, Bounds bounds)
        {
            // The result is seeded with the transformed center and zero size, so Encapsulate grows
            // it only as far as the corners reach. The center lies inside the box, so the seed
            // adds nothing extra.
            var worldCenter = self.TransformPoint(bounds.center);
            // Each of the eight local corners is transformed separately, and the result is the
            // axis-aligned box around them. A rotated box therefore gets a looser world box: a
            // unit cube turned 45° about Y comes out about 1.414 wide in X and Z.
            var points = bounds.GetCorners(true);
            var worldBounds = new Bounds(worldCenter, Vector3.zero);
            foreach (var p in points) worldBounds.Encapsulate(self.TransformPoint(p));
            return worldBounds;
        }
        /// <summary>
        /// Walks the sign triple (x, y, z) over -1 and +1 in nested order, giving eight corners as
        /// center ± half-size per axis. For center (0,0,0) and size (2,4,6), the first corner is
        /// (-1,-2,-3) and the last is (1,2,3). With includePosition false, the same corners are
        /// produced around the origin.
        /// </summary>
        public static List<Vector3> GetCorners(this Bounds obj, bool includePosition = true)
        {
            var cornerList = new List<Vector3>();

            for (var x = -1; x <= 1; x += 2)
            {
                for (var y = -1; y <= 1; y += 2)
                {
                    for (var z = -1; z <= 1; z += 2)
                    {
                        cornerList.Add((includePosition ? obj.center : Vector3.zero) + MultiVector3(obj.size / 2, new Vector3(x, y, z)));
                    }
                }
            }
            return cornerList;

        }
        /// <summary>
        /// Component-wise product, the same result as Vector3.Scale. For example, (1,2,3) times
        /// (-1,1,-1) gives (-1,2,-3).
        /// </summary>
        public static Vector3 MultiVector3(this Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }
        #endregion
        #region 烘焙网格
        /// <summary>
        /// 获取网格
        /// </summary>
        /// <param name="partSkin"></param>
        /// <returns></returns>
        public static Mesh GetCurrentMesh(this SkinnedMeshRenderer partSkin)
        {
            // Receives the snapshot of the renderer's current deformed pose. It is a new object,
            // so the caller owns it when the bake succeeds.
            var mesh = new Mesh();

            // With no bones, the bind poses are cleared on the shared mesh asset itself, before
            // baking. Every renderer using that asset sees the change.
            if (partSkin.bones.Count() == 0)
            {
                partSkin.sharedMesh.bindposes = new List<Matrix4x4>().ToArray();
            }
            // BakeMesh writes the current bone pose and blend-shape weights into the mesh, in the
            // renderer's local space.
            partSkin.BakeMesh(mesh);
            var targetMesh = partSkin.sharedMesh;
            // A bake with zero vertices counts as failure. The renderer's own shared mesh is then
            // returned, so a caller may get the shared asset rather than a fresh copy.
            if (mesh.vertexCount == 0)
            {
                Debug.LogErrorFormat("Rebake Failed{0}", partSkin);
                return partSkin.sharedMesh;
            }

            // Set blend shapes.
            for (int i = 0; i < targetMesh.blendShapeCount; i++)
            {
                // Only frame 0 of each blend shape is carried over. The delta arrays are sized to
                // the source's vertex count, which has to match the baked mesh for
                // AddBlendShapeFrame to accept them.
                var deltaVertices = new Vector3[targetMesh.vertexCount];
                var deltaNormals = new Vector3[targetMesh.vertexCount];
                var deltaTangents = new Vector3[targetMesh.vertexCount];
                targetMesh.GetBlendShapeFrameVertices(i, 0, deltaVertices, deltaNormals, deltaTangents);
                mesh.AddBlendShapeFrame(targetMesh.GetBlendShapeName(i), targetMesh.GetBlendShapeFrameWeight(i, 0), deltaVertices, deltaNormals, deltaTangents);
            }

            // The skinning data is copied so the baked mesh still carries bind poses and
            // per-vertex weights alongside its deformed positions.
            mesh.bindposes = targetMesh.bindposes;
            mesh.boneWeights = targetMesh.boneWeights;
            return mesh;
        }
        /// <summary>
        /// 应用烘焙网格
        /// </summary>
        /// <param name="partSkin"></param>
        public static void ApplyCurrentMesh(this SkinnedMeshRenderer partSkin)
        {
            // Same steps as GetCurrentMesh, except that boneless renderers keep their bind poses
            // here. On success the baked mesh replaces the renderer's mesh instead of being
            // returned.
            var mesh = new Mesh();
            partSkin.BakeMesh(mesh);
            var targetMesh = partSkin.sharedMesh;
            if (mesh.vertexCount == 0)
            {
                // When the bake fails, the renderer keeps its current shared mesh unchanged.
                Debug.LogErrorFormat("Rebake Failed{0}", partSkin);
                return;
            }

            // Set blend shapes.
            for (int i = 0; i < targetMesh.blendShapeCount; i++)
            {
                var deltaVertices = new Vector3[targetMesh.vertexCount];
                var deltaNormals = new Vector3[targetMesh.vertexCount];
                var deltaTangents = new Vector3[targetMesh.vertexCount];
                targetMesh.GetBlendShapeFrameVertices(i, 0, deltaVertices, deltaNormals, deltaTangents);
                mesh.AddBlendShapeFrame(targetMesh.GetBlendShapeName(i), targetMesh.GetBlendShapeFrameWeight(i, 0), deltaVertices, deltaNormals, deltaTangents);
            }

            mesh.bindposes = targetMesh.bindposes;
            mesh.boneWeights = targetMesh.boneWeights;
            // From here on, the renderer draws the baked mesh, and any later bake starts from it.
            // The previous mesh object itself is not modified.
            partSkin.sharedMesh = mesh;
        }

        #endregion
        #region 矩阵算法
        /// <summary>
        /// Scales all 16 elements, the bottom row included, so (m * 0.5)[3,3] is half of m[3,3].
        /// Together with AddMatrix this forms weighted matrix blends such as m0*0.7 + m1*0.3.
        /// </summary>
        public static Matrix4x4 MultiplyFloat(this Matrix4x4 matrix, float value)
        {
            Matrix4x4 result = new Matrix4x4();
            for (int i = 0; i < 16; i++)
            {
                result[i] = matrix[i] * value;
            }
            return result;
        }
        /// <summary>
        /// Element-wise sum over the 16 indexed entries. The single-index Matrix4x4 indexer is
        /// column-major, but both operands use the same order, so the pairing is exact.
        /// </summary>
        public static Matrix4x4 AddMatrix(this Matrix4x4 matrix, Matrix4x4 matrix1)
        {
            Matrix4x4 result = new Matrix4x4();
            for (int i = 0; i < 16; i++)
            {
                result[i] = matrix[i] + matrix1[i];
            }
            return result;
        }
        #endregion

        #region 拆分网格
        /// <summary>
        /// 根据子网格索引创建网格
        /// </summary>
        /// <param name="aMesh">A mesh.</param>
        /// <param name="aSubMeshIndex">A sub mesh index.</param>
        /// <returns>The submesh.</returns>
        public static Mesh GetSubmesh(this Mesh aMesh, int aSubMeshIndex)
        {
            // An out-of-range submesh index returns null instead of throwing.
            if (aSubMeshIndex < 0 || aSubMeshIndex >= aMesh.subMeshCount)
                return null;
            // These indices point into the full mesh's vertex arrays, and each group of three is
            // one triangle of the chosen submesh.
            int[] indices = aMesh.GetTriangles(aSubMeshIndex);
            // Maps each original vertex index to its index in the new, compacted mesh.
            Dictionary<int, int> appended = new Dictionary<int, int>();
            // Snapshot of every attribute stream of the whole mesh. Streams the mesh lacks become
            // null and are skipped on copy.
            Vertices source = new Vertices(aMesh);
            Vertices vertices = new Vertices();
            // Each referenced vertex is taken once, in ascending original order. For indices
            // {7,3,7,9,3,1}, the kept vertices are [1,3,7,9], which become 0,1,2,3.
            var triangles = indices.Distinct().ToList();
            triangles.Sort();
            for (int i = 0; i < triangles.Count; i++)
            {
                int triangle = triangles[i];
                // Add returns the count before appending, which is the new position of the copied
                // vertex.
                int newIndex = vertices.Add(source, triangle);
                appended.Add(triangle, newIndex);
            }

            // The second pass rewrites every index through the map, so triangle count and winding
            // stay the same as in the source submesh.
            int[] newTriangles = new int[indices.Length];
            for (int i = 0; i < indices.Length; i++)
            {
                int triangle = indices[i];
                int newIndex;
                // The first pass filled the map from the distinct values of this same array, so
                // every lookup finds its index. The branch below only logs and appends.
                if (!appended.TryGetValue(triangle, out newIndex))
                {
                    Debug.LogErrorFormat("不可能走这里, 走这里说明有问题 index{0}", triangle);
                    newIndex = vertices.Add(source, triangle);
                    appended.Add(triangle, newIndex);
                }

                newTriangles[i] = newIndex;
            }
            var result = new Mesh();

            // Vertex streams are set before triangles because Unity checks triangle indices
            // against the current vertex count.
            vertices.AssignTo(result);
            result.triangles = newTriangles;
            return result;
        }

        /// <summary>
        /// Parallel per-vertex attribute lists in which entry i of each non-null list belongs to
        /// vertex i. A null list marks a stream as absent.
        /// </summary>
        class Vertices
        {
            private List<Vector3> verts = null;
            private List<Vector2> uv1 = null;
            private List<Vector2> uv2 = null;
            private List<Vector2> uv3 = null;
            private List<Vector2> uv4 = null;
            private List<Vector3> normals = null;
            private List<Vector4> tangents = null;
            private List<Color32> colors = null;
            private List<BoneWeight> boneWeights = null;

            /// <summary>
            /// An empty target starts with only the position list. The other lists are created
            /// lazily by Copy the first time the source has that stream.
            /// </summary>
            public Vertices()
            {
                verts = new List<Vector3>();
            }

            /// <summary>
            /// Copies each attribute array of the mesh into a list, or into null when the mesh has
            /// none.
            /// </summary>
            public Vertices(Mesh aMesh)
            {
                verts = CreateList(aMesh.vertices);
                uv1 = CreateList(aMesh.uv);
                uv2 = CreateList(aMesh.uv2);
                uv3 = CreateList(aMesh.uv3);
                uv4 = CreateList(aMesh.uv4);
                normals = CreateList(aMesh.normals);
                tangents = CreateList(aMesh.tangents);
                colors = CreateList(aMesh.colors32);
                boneWeights = CreateList(aMesh.boneWeights);
            }

            /// <summary>
            /// Null or zero-length input yields null, so an empty stream counts as absent rather
            /// than as an empty list.
            /// </summary>
            private List<T> CreateList<T>(T[] aSource)
            {
                if (aSource == null || aSource.Length == 0)
                    return null;
                return new List<T>(aSource);
            }

            /// <summary>
            /// Passed by ref so that lazily creating the list reaches the field. When the source
            /// stream is absent, the destination is left alone, which keeps all non-null lists the
            /// same length as verts while one source is used.
            /// </summary>
            private void Copy<T>(ref List<T> aDest, List<T> aSource, int aIndex)
            {
                if (aSource == null)
                    return;
                if (aDest == null)
                    aDest = new List<T>();
                aDest.Add(aSource[aIndex]);
            }

            /// <summary>
            /// Copies vertex aIndex with all its attributes and returns the index it got in this
            /// collection.
            /// </summary>
            public int Add(Vertices aOther, int aIndex)
            {
                int result = verts.Count;
                Copy(ref verts, aOther.verts, aIndex);
                Copy(ref uv1, aOther.uv1, aIndex);
                Copy(ref uv2, aOther.uv2, aIndex);
                Copy(ref uv3, aOther.uv3, aIndex);
                Copy(ref uv4, aOther.uv4, aIndex);
                Copy(ref normals, aOther.normals, aIndex);
                Copy(ref tangents, aOther.tangents, aIndex);
                Copy(ref colors, aOther.colors, aIndex);
                Copy(ref boneWeights, aOther.boneWeights, aIndex);
                return result;
            }

            public void AssignTo(Mesh aTarget)
            {
                // More than 65535 vertices cannot be addressed with 16-bit indices, so the format
                // switches to 32-bit before any data is set. A 70,000-vertex submesh, for example,
                // gets UInt32.
                if (verts.Count > 65535)
                    aTarget.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
                aTarget.SetVertices(verts);
                if (uv1 != null) aTarget.SetUVs(0, uv1);
                if (uv2 != null) aTarget.SetUVs(1, uv2);
                if (uv3 != null) aTarget.SetUVs(2, uv3);
                if (uv4 != null) aTarget.SetUVs(3, uv4);
                if (normals != null) aTarget.SetNormals(normals);
                if (tangents != null) aTarget.SetTangents(tangents);
                if (colors != null) aTarget.SetColors(colors);
                if (boneWeights != null) aTarget.boneWeights = boneWeights.ToArray();
            }
        }
        #endregion

        #region 获取蒙皮变换后的世界网格
        public static Vector3[] GetSkinVertexsWorldPos(this SkinnedMeshRenderer skin)
        {
            // One world position per vertex of the shared mesh, in the same order.
            Vector3[] worldPos = new Vector3[skin.sharedMesh.vertexCount];

            Vector3[] skinedLocalPosArr = skin.sharedMesh.vertices;
            // Requires one bone weight per vertex. A mesh without weights returns an empty array,
            // and the lookup below would then go out of range.
            BoneWeight[] skinBones = skin.sharedMesh.boneWeights;
            for (int i = 0; i < skin.sharedMesh.vertexCount; i++)
            {
                BoneWeight bw = skinBones[i];
                // Linear blend skinning. For each influence with positive weight, the bone's
                // localToWorld times its bind pose carries the bind-space vertex to world space,
                // and the weighted results are summed. With weight0 0.75 giving (1,0,0) and
                // weight1 0.25 giving (1,2,0), the vertex lands at (1,0.5,0). Weights are used as
                // stored, with no renormalisation.
                worldPos[i] = (bw.weight0 > 0 ? (skin.bones[bw.boneIndex0].localToWorldMatrix * skin.sharedMesh.bindposes[bw.boneIndex0]).MultiplyPoint(skinedLocalPosArr[i]) * bw.weight0 : Vector3.zero) +
                                (bw.weight1 > 0 ? (skin.bones[bw.boneIndex1].localToWorldMatrix * skin.sharedMesh.bindposes[bw.boneIndex1]).MultiplyPoint(skinedLocalPosArr[i]) * bw.weight1 : Vector3.zero) +
                                (bw.weight2 > 0 ? (skin.bones[bw.boneIndex2].localToWorldMatrix * skin.sharedMesh.bindposes[bw.boneIndex2]).MultiplyPoint(skinedLocalPosArr[i]) * bw.weight2 : Vector3.zero) +
                                (bw.weight3 > 0 ? (skin.bones[bw.boneIndex3].localToWorldMatrix * skin.sharedMesh.bindposes[bw.boneIndex3]).MultiplyPoint(skinedLocalPosArr[i]) * bw.weight3 : Vector3.zero);
            }
            return worldPos;
        }

        public static void GetSkinWorldData(this SkinnedMeshRenderer skin, out Vector3[] skW_Vertex, out Vector3[] skW_Normal, out Vector4[] skW_Tagent, out BoneWeight[] boneWeights)
        {
            int vertexCount = skin.sharedMesh.vertexCount;
            skW_Vertex = new Vector3[vertexCount];
            skW_Normal = new Vector3[vertexCount];
            skW_Tagent = new Vector4[vertexCount];
            // This out value is the mesh's own bone-weight array, not a copy made here.
            boneWeights = skin.sharedMesh.boneWeights;
        
            Vector3[] skinedLocalPosArr = skin.sharedMesh.vertices;
            Vector3[] normals = skin.sharedMesh.normals;
            Vector4[] tangents = skin.sharedMesh.tangents;

            var vertexAmount = skin.sharedMesh.vertexCount;
            // Only the boneless branch uses the renderer's transform. The skinned branch works
            // purely from the bones.
            Matrix4x4 tLocalToWorldMat = skin.transform.localToWorldMatrix;
            Transform[] bones = skin.bones;
            Matrix4x4[] bindPoses = skin.sharedMesh.bindposes;
            // Having bone weights selects blended skinning. Without them, every vertex is moved
            // rigidly by the renderer's transform.
            if (boneWeights.Length != 0)
            {
                for (int i = 0; i < vertexAmount; i++)
                {
                    BoneWeight bw = boneWeights[i];
                    // Each bone matrix is built once per vertex and reused for position, normal
                    // and tangent. Unused influences get identity, but their terms are zeroed by
                    // the weight checks anyway.
                    Matrix4x4 tM_bone0 = bw.weight0 > 0 ? (bones[bw.boneIndex0].localToWorldMatrix * bindPoses[bw.boneIndex0]) : Matrix4x4.identity;
                    Matrix4x4 tM_bone1 = bw.weight1 > 0 ? (bones[bw.boneIndex1].localToWorldMatrix * bindPoses[bw.boneIndex1]): Matrix4x4.identity;
                    Matrix4x4 tM_bone2 = bw.weight2 > 0 ? (bones[bw.boneIndex2].localToWorldMatrix * bindPoses[bw.boneIndex2]): Matrix4x4.identity;
                    Matrix4x4 tM_bone3 = bw.weight3 > 0 ? (bones[bw.boneIndex3].localToWorldMatrix * bindPoses[bw.boneIndex3]): Matrix4x4.identity;
                    // Same weighted position sum as GetSkinVertexsWorldPos.
                    skW_Vertex[i] = (bw.weight0 > 0 ? tM_bone0.MultiplyPoint(skinedLocalPosArr[i]) * bw.weight0 : Vector3.zero) +(bw.weight1 > 0 ? tM_bone1.MultiplyPoint(skinedLocalPosArr[i]) * bw.weight1 : Vector3.zero) +
                                (bw.weight2 > 0 ? tM_bone2.MultiplyPoint(skinedLocalPosArr[i]) * bw.weight2 : Vector3.zero) +(bw.weight3 > 0 ? tM_bone3.MultiplyPoint(skinedLocalPosArr[i]) * bw.weight3 : Vector3.zero);
                    //法线计算
                    skW_Normal[i] = (bw.weight0 > 0 ? tM_bone0.MultiplyVector(normals[i]) * bw.weight0 : Vector3.zero) + (bw.weight1 > 0 ? tM_bone1.MultiplyVector(normals[i]) * bw.weight1 : Vector3.zero) +
                                (bw.weight2 > 0 ? tM_bone2.MultiplyVector(normals[i]) * bw.weight2 : Vector3.zero) + (bw.weight3 > 0 ? tM_bone3.MultiplyVector(normals[i]) * bw.weight3 : Vector3.zero);
                    //切线计算
                    float tangentW = tangents[i].w;
                    // w is set to 0 so the 4x4 multiply drops translation and treats the tangent
                    // as a direction. The original w, the handedness sign, is put back after
                    // blending.
                    Vector4 ov = new Vector4(tangents[i].x,tangents[i].y,tangents[i].z,0);
                    Vector4 t_bone0 = bw.weight0 > 0 ? tM_bone0 * ov : Vector4.zero;
                    Vector4 t_bone1 = bw.weight1 > 0 ? tM_bone1 * ov : Vector4.zero;
                    Vector4 t_bone2 = bw.weight2 > 0 ? tM_bone2 * ov : Vector4.zero;
                    Vector4 t_bone3 = bw.weight3 > 0 ? tM_bone3 * ov : Vector4.zero;
                    // Zero-weight terms are already zero vectors, so multiplying them by their
                    // weight changes nothing. Normals and tangents are not renormalised after
                    // blending.
                    ov = (t_bone0 * bw.weight0) + (t_bone1 * bw.weight1) + (t_bone2 * bw.weight2) + (t_bone3 * bw.weight3);
                    ov.w = tangentW;
                    skW_Tagent[i] = ov;

                    
                }
            }
            else
            {
                for (int i = 0; i < vertexAmount; i++)
                {
                    // A rigid local-to-world transform is affine, so MultiplyPoint3x4 is enough
                    // for positions. MultiplyVector ignores translation for normals.
                    skW_Vertex[i] = tLocalToWorldMat.MultiplyPoint3x4(skinedLocalPosArr[i]);
                    skW_Normal[i] = tLocalToWorldMat.MultiplyVector(normals[i]);
                    // As in the skinned branch, the tangent takes no translation and keeps its
                    // w, the handedness sign.
                    Vector4 tangent = tLocalToWorldMat.MultiplyVector(tangents[i]);
                    tangent.w = tangents[i].w;
                    skW_Tagent[i] = tangent;
                }
               
            }
        }
        #endregion

        #region 获取模型世界包围盒
        /// <summary>
        /// 获取模型的世界包围盒
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static Bounds GetWolrdBounds(this GameObject target)
        {
            // A null target is logged and gets a unit box at the origin instead of an exception.
            if (target == null)
            {
                Debug.LogError("CalculateBoundingBox: object is null");
                return new Bounds(Vector3.zero, Vector3.one);
            }

            Transform targetTransform = target.transform;
            Mesh mesh = null;
            bool isSkinMesh = false;

            // A MeshFilter wins over a SkinnedMeshRenderer. Reading MeshFilter.mesh gives the
            // object its own mesh instance, copying the shared one on first access.
            var meshFilter = target.GetComponent<MeshFilter>();
            if (meshFilter != null)
            {
                mesh = meshFilter.mesh;
            }
            else
            {
                var skin = target.GetComponent<SkinnedMeshRenderer>();
                if (skin != null)
                {
                    isSkinMesh = true;
                    mesh = skin.sharedMesh;
                }
            }

            if (mesh == null)
            {
                Debug.LogError("CalculateBoundingBox: no mesh found on the given object");
                return new Bounds(Vector3.zero, Vector3.one);
            }

            // Skinned meshes go through the CPU skinning helper, so the box follows the current
            // bone pose. Those positions are already in world space and need no further transform.
            if (isSkinMesh)
            {
                var positions = ChangeMeshVertextoWorld(target.GetComponent<SkinnedMeshRenderer>());
                // A mesh with no vertices gets a unit box centered on the object.
                if (positions.Length == 0)
                {
                    Debug.LogError("CalculateBoundingBox: mesh doesn't have vertices");
                    return new Bounds(target.transform.position, Vector3.one);
                }
                // min and max start at the first vertex and grow per axis. Vector3 indices 0, 1
                // and 2 are x, y and z.
                Vector3 min = positions[0];
                Vector3 max = positions[0];
                for (int i = 1; i < positions.Length; i++)
                {
                    Vector3 position = positions[i];
                    for (int n = 0; n < 3; ++n)
                    {
                        if (position[n] > max[n])
                            max[n] = position[n];
                        if (position[n] < min[n])
                            min[n] = position[n];
                    }
                }
                var bounds = new Bounds();
                bounds.SetMinMax(min, max);
                return bounds;
            }
            else
            {
                // Static meshes transform each local vertex with TransformPoint. At identity,
                // vertices (0,0,0) and (1,2,-1) give min (0,0,-1) and max (1,2,0), so center
                // (0.5,1,-0.5) and size (1,2,1).
                var positions = mesh.vertices;
                if (positions.Length == 0)
                {
                    Debug.LogError("CalculateBoundingBox: mesh doesn't have vertices");
                    return new Bounds(target.transform.position, Vector3.one);
                }
                Vector3 min = targetTransform.TransformPoint(positions[0]);
                Vector3 max = targetTransform.TransformPoint(positions[0]);
                for (int i = 1; i < positions.Length; i++)
                {
                    var p = targetTransform.TransformPoint(positions[i]);
                    for (int n = 0; n < 3; ++n)
                    {
                        if (p[n] > max[n])
                            max[n] = p[n];
                        if (p[n] < min[n])
                            min[n] = p[n];
                    }
                }
                var bounds = new Bounds();
                bounds.SetMinMax(min, max);
                return bounds;
            }

        }

        /// <summary>
        /// Same lookup order as GetWolrdBounds: MeshFilter first, then SkinnedMeshRenderer. When
        /// neither is present, it logs an error and returns null.
        /// </summary>
        static Mesh GetMesh(GameObject target)
        {
            Mesh mesh = null;
            var meshFilter = target.GetComponent<MeshFilter>();
            if (meshFilter != null)
            {
                mesh = meshFilter.mesh;
            }
            else
            {
                var skin = target.GetComponent<SkinnedMeshRenderer>();
                if (skin != null)
                {
                    mesh = skin.sharedMesh;
                }
            }

            if (mesh == null)
            {
                Debug.LogError("CalculateBoundingBox: no mesh found on the given object");
            }

            return mesh;
        }
        #endregion

        #region 自动uv计算
        /// <summary>
        /// Planar projection onto local XY: each UV is the vertex's (x, y), and z is ignored.
        /// Values are not normalised to 0..1, so vertex (3,-2,5) gets UV (3,-2).
        /// </summary>
        public static void AutoUVCaculate(ref Mesh mesh)
        {
            //计算
            Vector2[] UV1 = new Vector2[mesh.vertices.Length];
            for (int i = 0; i < UV1.Length; i++)
            {
                UV1[i] = new Vector2(mesh.vertices[i].x, mesh.vertices[i].y);
            }
            mesh.uv = UV1;
        }
        #endregion


        #region 合并网格,多子项版本
        /// <summary>
        /// Merges all inputs into resultMesh and keeps one submesh per input submesh. It does this
        /// by concatenating the streams, offsetting the indices, and then slicing the index list
        /// back into submeshes.
        /// </summary>
        public static void MyCombineMeshes(this Mesh resultMesh,List<CombineInstance> combineData)
        {
            List<Vector3> verts = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<Vector2> uv2s = new List<Vector2>();
            List<Vector2> uv3s = new List<Vector2>();
            List<Vector2> uv4s = new List<Vector2>();
            List<Vector3> normals = new List<Vector3>();
            List<Vector4> tangents = new List<Vector4>();
            List<Color32> colors = new List<Color32>();
            List<int> triangles = new List<int>();

            // Total submesh count over all inputs. It becomes the submesh count of the result.
            int count = 0;
            foreach (var item in combineData)
            {
                Mesh mesh = item.mesh;
                count += mesh.subMeshCount;

                // Offsets this mesh's indices by the number of vertices already gathered. It has
                // to run before this mesh's vertices are appended. If the first mesh has 4
                // vertices, index 0 of the second becomes 4. mesh.triangles lists submeshes in
                // order, and the slicing below depends on that.
                var subTriangles = mesh.triangles.Select(x => x = x + verts.Count).ToArray();
                triangles.AddRange(subTriangles);
                #region 合并子项网格
                // Each input's CombineInstance matrix is applied to positions only. Normals and
                // tangents are appended untransformed and recomputed at the end.
                foreach (var vert in mesh.vertices) verts.Add(item.transform.MultiplyPoint3x4(vert));
                // If every input has this UV channel, or none has it, the channel is copied as it
                // is. In a mixed case, every input, including those that had UVs, gets planar XY
                // UVs from its local positions, which keeps the list aligned with verts. The
                // one-argument call resolves to the overload that returns Vector2[].
                uvs.AddRange(combineData.TrueForAll(x => x.mesh.uv.Length != 0) || combineData.TrueForAll(x => x.mesh.uv.Length == 0) ? mesh.uv : AutoUVCaculate(mesh));
                uv2s.AddRange(combineData.TrueForAll(x => x.mesh.uv2.Length != 0) || combineData.TrueForAll(x => x.mesh.uv2.Length == 0) ? mesh.uv2 : AutoUVCaculate(mesh));
                uv3s.AddRange(combineData.TrueForAll(x => x.mesh.uv3.Length != 0) || combineData.TrueForAll(x => x.mesh.uv3.Length == 0) ? mesh.uv3 : AutoUVCaculate(mesh));
                uv4s.AddRange(combineData.TrueForAll(x => x.mesh.uv4.Length != 0) || combineData.TrueForAll(x => x.mesh.uv4.Length == 0) ? mesh.uv4 : AutoUVCaculate(mesh));
                // Appended as they are. Normals and tangents are then overwritten by the
                // recalculation at the end, while colors are kept.
                normals.AddRange(mesh.normals);
                tangents.AddRange(mesh.tangents);
                colors.AddRange(mesh.colors32);
                #endregion
            }
            // Vertices are set before any triangles so that Unity's index range check passes.
            resultMesh.vertices = verts.ToArray();
            resultMesh.uv = uvs.ToArray();
            resultMesh.uv2 = uv2s.ToArray();
            resultMesh.uv3 =  uv3s.ToArray();
            resultMesh.uv4 = uv4s.ToArray();
            resultMesh.normals = normals.ToArray();
            resultMesh.tangents = tangents.ToArray();
            resultMesh.colors32 = colors.ToArray();
            // The submesh count must be set before SetTriangles so that each target submesh index
            // exists.
            resultMesh.subMeshCount = count;

            // startIndex walks the concatenated index list. If mesh A has submeshes of 6 and 3
            // indices and mesh B has one of 12, the slices [0,6), [6,9) and [9,21) go to submeshes
            // 0, 1 and 2.
            var startIndex = 0;
            var subMeshIndex = 0;
            for (int i = 0; i < combineData.Count; i++)
            {
                Mesh mesh = combineData[i].mesh;
                var mSubMeshCount = mesh.subMeshCount;
                for (int j = 0; j < mSubMeshCount; j++)
                {
                    var amount = (int)mesh.GetIndexCount(j);//这个Tris可以从mesh拿到
                    var subTriangles = triangles.GetRange(startIndex, amount);

                    resultMesh.SetTriangles(subTriangles, subMeshIndex);

                    startIndex += amount;
                    subMeshIndex++;
                }
            }
            resultMesh.RecalculateBounds();
            // Normals are rebuilt from the merged triangles first, because RecalculateTangents
            // works from the normals and UVs.
            resultMesh.RecalculateNormals();
            //重新计算切线
            resultMesh.RecalculateTangents();
        }

        //单网格我自己用的
        public static Vector2[] AutoUVCaculate(this Mesh mesh)
        {
            //计算
            Vector2[] UV1 = new Vector2[mesh.vertices.Length];
            for (int i = 0; i < UV1.Length; i++)
            {
                UV1[i] = new Vector2(mesh.vertices[i].x, mesh.vertices[i].y);
            }
            return UV1;
        }

        /// <summary>
        /// Same planar XY projection, written into the channel given by uvIndex, 1 to 4. Any other
        /// value computes the UVs but assigns them nowhere.
        /// </summary>
        public static void AutoUVCaculate(this Mesh mesh, int uvIndex = 1)
        {
            //计算
            Vector2[] UV1 = new Vector2[mesh.vertices.Length];
            for (int i = 0; i < UV1.Length; i++)
            {
                UV1[i] = new Vector2(mesh.vertices[i].x, mesh.vertices[i].y);
            }
            switch (uvIndex)
            {
                case 1:
                    mesh.uv = UV1;
                    break;
                case 2:
                    mesh.uv2 = UV1;
                    break;
                case 3:
                    mesh.uv3 = UV1;
                    break;
                case 4:
                    mesh.uv4 = UV1;
                    break;
            }

        }
        #endregion


        #region 保证文件夹存在
        /// <summary>
        /// Creates StreamingAssets/folderName when it is missing. CreateDirectory also creates any
        /// missing intermediate folders.
        /// </summary>
        public static void MakeSureFolderExistsInStreamingAssets(string folderName)
        {
            if (!Directory.Exists(string.Format(@"{0}/{1}", Application.streamingAssetsPath, folderName)))
            {
                Directory.CreateDirectory((string.Format(@"{0}/{1}", Application.streamingAssetsPath, folderName)));
            }
        }
        #endregion
        

        #region 字符串
        /// <summary>
        /// Strips every trailing "(Clone)", one at a time through the recursive private overload,
        /// so "Cube(Clone)(Clone)" becomes "Cube". Text before an inner marker stays.
        /// </summary>
        public static string RemoveCloneString(this string name)
        {
            string _name = name;
            RemoveCloneString(ref _name);
            return _name;
        }
        static void RemoveCloneString(ref string name)
        {
            if (name.EndsWith("(Clone)"))
            {
                // 7 is the length of "(Clone)", so only the suffix is removed.
                name = name.Remove(name.Length - 7, 7);
                RemoveCloneString(ref name);
            }

        }
        /// <summary>
        /// Same as RemoveCloneString for the suffix "(Instance)".
        /// </summary>
        public static string RemoveInstanceString(this string name)
        {
            string _name = name;
            RemoveInstanceString(ref _name);
            return _name;
        }
        static void RemoveInstanceString(ref string name)
        {
            if (name.EndsWith("(Instance)"))
            {
                // 10 is the length of "(Instance)".
                name = name.Remove(name.Length - 10, 10);
                RemoveInstanceString(ref name);
            }

        }
        /// <summary>
        /// Cuts at the earliest occurrence of either marker anywhere in the name and drops
        /// everything after it. Spaces before the marker stay, so "Cube (Instance)" becomes "Cube
        /// ", and "Hat(Clone) (Instance)" becomes "Hat".
        /// </summary>
        public static string GetPureString(this string name)
        {
            var index1 = name.IndexOf("(Instance");
            var index2 = name.IndexOf("(Clone");
            int index = -1;
            if (index1 == -1 && index2 == -1) return name;
            else if (index1 == -1 && index2 != -1)
            {
                index = index2;
            }
            else if (index1 != -1 && index2 == -1)
            {
                index = index1;
            }
            else
                index = index1 > index2 ? index2 : index1;
            return name.Remove(index);
        }
        #endregion
        #region 纹理图片
        /// <summary>
        /// 通过渲染纹理复制出一张可读写的Texture2D
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static Texture2D DeCompress(this Texture2D source)
        {
            // The pixels are copied on the GPU through a temporary render texture, so this works
            // for textures whose CPU data is unreadable or compressed.
            RenderTexture renderTex = RenderTexture.GetTemporary(
                        source.width,
                        source.height,
                        0,
                        RenderTextureFormat.Default,
                        RenderTextureReadWrite.Linear);

            Graphics.Blit(source, renderTex);
            // ReadPixels reads from the active render texture. The previous one is saved here and
            // restored afterwards, and the temporary texture is returned to the pool.
            RenderTexture previous = RenderTexture.active;
            RenderTexture.active = renderTex;
            // Created with Unity's default format and mipmaps. The returned texture is new and
            // owned by the caller.
            Texture2D readableText = new Texture2D(source.width, source.height);
            readableText.ReadPixels(new Rect(0, 0, renderTex.width, renderTex.height), 0, 0);
            readableText.Apply();
            RenderTexture.active = previous;
            RenderTexture.ReleaseTemporary(renderTex);
            return readableText;
        }
        /// <summary>
        /// EncodeToPNG needs a readable, uncompressed source, for example the output of DeCompress.
        /// </summary>
        public static Texture2D CompressTexture(this Texture2D texOld)
        {
            // 获取该图片的信息  
            byte[] bytes = texOld.EncodeToPNG();
            // 128x128 is only the starting size. LoadImage resizes the texture to the PNG's own
            // dimensions.
            Texture2D texNew = new Texture2D(128, 128);
            texNew.LoadImage(bytes);
            // 压缩Texture  
            texNew.Compress(true);
            return texNew;
        }
        /// <summary>
        /// /将Texture2D转为Sprites
        /// </summary>
        /// <params name="tex">Tex.</params>
        public static Sprite ToSprite(this Texture2D tex)
        {
            // Covers the whole texture, with its pivot at the bottom-left corner (0,0).
            Sprite tmpSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
            return tmpSprite;
        }
        /// <summary>
        /// Reads into a new ARGB32 texture without mipmaps. Unlike DeCompress, this leaves
        /// RenderTexture.active set to the source.
        /// </summary>
        public static Texture2D ToTexture2D(this RenderTexture renderTexture)
        {
            int width = renderTexture.width;
            int height = renderTexture.height;
            Texture2D texture2D = new Texture2D(width, height, TextureFormat.ARGB32, false);
            RenderTexture.active = renderTexture;
            texture2D.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            texture2D.Apply();
            return texture2D;
        }
        /// <summary>
        /// Reads into a texture the caller supplies. It has to be at least as large as the render
        /// texture and in a format ReadPixels can write.
        /// </summary>
        public static void ToTexture2D(this RenderTexture renderTexture,ref Texture2D tex)
        {
            int width = renderTexture.width;
            int height = renderTexture.height;
            RenderTexture.active = renderTexture;
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();
        }
        #endregion
        #region 集合

        /// <summary>
        /// 是否为空
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsNullOrEmpty(this string str)
        {
            // Extension methods are static calls, so this works on a null string reference and
            // returns true.
            return String.IsNullOrEmpty(str);
        }
        /// <summary>
        /// 是否为空
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="target"></param>
        /// <returns></returns>
        public static bool IsNullOrEmpty<TKey, TValue>(this Dictionary<TKey, TValue> target)
        {
            // True for a null dictionary as well as an empty one.
            return target == null || target.Count == 0;
        }

        /// <summary>
        /// 是否为空
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="target"></param>
        /// <returns></returns>
        public static bool IsNullOrEmpty<T>(this List<T> target)
        {
            // True for a null list as well as an empty one.
            return target == null || target.Count == 0;
        }
        /// <summary>
        /// 深度查找
        /// </summary>
        /// <param name="root"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string FindFileInTheFolder(string root, string fileName)
        {

            // Depth-first search. Files in the current folder are checked before any subfolder,
            // and the first file whose full path contains fileName wins. The match is on the whole
            // path, so if the folder path itself contains fileName, the first file of that folder
            // is returned. It returns null when nothing matches.
            var result = Directory.GetFiles(root).FirstOrDefault(y => y.Contains(fileName));
            if (result != null)
            {
                return result;
            }

            // Subfolders are searched in the order GetDirectories returns them, and the search
            // stops at the first hit.
            var dirs = Directory.GetDirectories(root);
            foreach (var item in dirs)
            {
                result = FindFileInTheFolder(item, fileName);
                if (result != null) return result;
            }
            return null;
        }

        /// <summary>
        /// 深度查找
        /// </summary>
        /// <param name="root"></param>
        /// <param name="searchPattern"></param>
        /// <param name="files"></param>
        public static void FindFileInTheFolder(string root, string searchPattern, ref List<string> files)
        {
            // searchPattern uses file-system wildcards such as "*.png". Matches from every level
            // are appended to the caller's list with no de-duplication, giving the same set as a
            // recursive all-directories search.
            var files_ = Directory.GetFiles(root, searchPattern);
            if (files_.Length > 0)
            {
                files.AddRange(files_);
            }

            var dirs = Directory.GetDirectories(root);
            foreach (var item in dirs)
            {
                FindFileInTheFolder(item, searchPattern, ref files);
            }
        }

        /// <summary>
        /// Find a value in the dictionary.
        /// It will return the default value of the value type if there's no corresponding key.
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="target"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static TValue FindValue<TKey, TValue>(this Dictionary<TKey, TValue> target, TKey key) where TValue : class
        {
            // A missing key leaves value at default, and a key stored with null also yields null,
            // so the two cases look the same. A null key makes the dictionary throw.
            TValue value = default(TValue);
            target.TryGetValue(key, out value);

            return value == null ? default(TValue) : target[key];
        }
        /// <summary>
        /// Add a value to the dictionary. It will replace the previous value if the key already exists.
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="target"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Dictionary<TKey, TValue> AddOrReplace<TKey, TValue>(this Dictionary<TKey, TValue> target, TKey key, TValue value)
        {
            // The indexer setter inserts or overwrites. The same dictionary is returned so calls
            // can be chained.
            target[key] = value;
            return target;
        }
        /// <summary>
        /// Add a value to the dictionary. It will replace the previous value if the key already exists.
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="target"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static ReactiveDictionary<TKey, TValue> AddOrReplace<TKey, TValue>(this ReactiveDictionary<TKey, TValue> target, TKey key, TValue value)
        {
            // Writes through the reactive dictionary's indexer, so its subscribers are notified of
            // the add or replace.
            target[key] = value;
            return target;
        }

        /// <summary>
        /// Add a new value if the key doesn't exist.
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="target"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Dictionary<TKey, TValue> AddIfNotExsit<TKey, TValue>(this Dictionary<TKey, TValue> target, TKey key, TValue value)
        {
            // An existing value is kept untouched. The same dictionary is returned for chaining.
            if (!target.ContainsKey(key))
            {
                target[key] = value;
            }

            return target;
        }

        /// <summary>
        /// Add a new value  if it's not exist in list
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="target"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static List<T> AddIfNotExsit<T>(this List<T> target, T value)
        {
            // Contains uses default equality in a linear scan, so each call costs O(n).
            if (!target.Contains(value))
            {
                target.Add(value);
            }
            return target;
        }
        #endregion
        #region 文件路径
        /// <summary>
        /// Returns the text before the first dot of the last path segment, so "a/b/model.v2.fbx"
        /// gives "model".
        /// </summary>
        public static string GetFileNameFromPath(string path)
        {
            string[] strArr = GetFileNameWithExtensionFromPath(path).Split('.');
            return strArr[0];
        }
        public static string GetFileNameWithExtensionFromPath(string path)
        {
            // Backslashes are normalised first, so Windows and Unity-style paths split the same
            // way. A path ending in a separator returns an empty string.
            path = path.Replace("\\", "/");
            string[] strArr = path.Split('/');
            return strArr[strArr.Length - 1];
        }
        public static string InStreamingAssets(this string path)
        {
            // Joins with "/" as given. A leading slash in path would give a double separator.
            return $"{Application.streamingAssetsPath}/{path}";
        }
        #endregion
        #region 集合扩展
        /// <summary>
        /// Flattens the lists eagerly into a new list, keeping outer and inner order. Later changes
        /// to the inputs do not show up in the result.
        /// </summary>
        public static IEnumerable<T> ConcatEachOther<T>(this IEnumerable<List<T>> targets)
        {
            var results = new List<T>();
            foreach (var t in targets)
            {
                foreach (var x in t) results.Add(x);
            }
            return results;
        }
        /// <summary>
        /// Deletes everything inside srcPath but keeps srcPath itself. Errors from the file system
        /// reach the caller.
        /// </summary>
        public static void DelectDir(string srcPath)
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(srcPath);
                FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();  //返回目录中所有文件和子目录  
                foreach (FileSystemInfo i in fileinfo)
                {
                    if (i is DirectoryInfo)            //判断是否文件夹  
                    {
                        DirectoryInfo subdir = new DirectoryInfo(i.FullName);
                        // Recursive delete removes the subfolder together with everything in it.
                        subdir.Delete(true); //删除子目录和文件  
                    }
                    else
                    {
                        File.Delete(i.FullName); //删除指定文件  
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        #endregion
        #region 图片操作
        /// <summary>
        /// Coroutine that yields the request, so Unity resumes it once the download finishes.
        /// </summary>
        public static IEnumerator GetTextureByWWW(string path)
        {
            var www = new WWW(path);
            yield return www;
        }
        /// <summary>
        /// On a read error it logs the path with the ToError prefix, then the exception, and
        /// returns null, so callers must check for null.
        /// </summary>
        public static byte[] GetImageByte(this string imagePath)
        {
            try
            {
                return File.ReadAllBytes(imagePath);
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("图像{0} 加载失败", imagePath).ToError());
                Debug.LogError(ex);
                return null;
            }
        }

        /// <summary>
        /// 强转为Texture2d
        /// </summary>
        /// <param name="tex"></param>
        /// <returns></returns>
        public static Texture2D SafeCastToTexutre2D(this Texture tex)
        {
            // Exact type checks, so subclasses of either type match neither and produce the error
            // log.
            Texture2D texture2D = null;
            if (tex.GetType() == typeof(RenderTexture))
            {
                // Produces a new texture by reading pixels, which leaves RenderTexture.active set
                // to the source.
                texture2D = ((RenderTexture)tex).ToTexture2D();
            }
            if (tex.GetType() == typeof(Texture2D))
            {
                // Returns the same Texture2D object, not a copy.
                texture2D = ((Texture2D)tex);
            }
            if (texture2D == null)
            {
                Debug.LogError("强转为Texutre2d失败".ToError());
            }
            return texture2D;
        }
        #endregion
        #region 字符串日志染色
        /// <summary>
        /// Wraps the text in a Unity rich-text color tag, which the console renders.
        /// </summary>
        public static string ToYellow(this string str) => $"{"<color=#FFFF00>"}{str}{"</color>"}";
        public static string ToBlue(this string str) => $"{"<color=darkblue>"}{str}{"</color>"}";
        //"<color=#FF0000FF>红色字体</color>"
        public static string ToRed(this string str) => $"{"<color=#FF0000FF>"}{str}{"</color>"}";

        //"<color=#00FF6BFF>绿色字体</color>"
        public static string ToGreen(this string str) => $"{"<color=#00FF6BFF>"}{str}{"</color>"}";

        /// <summary>
        /// Only adds a "***" prefix and no color tag, so error lines stand out in plain text.
        /// </summary>
        public static string ToError(this string str) => $"***{str}";

        #endregion

        #region Json
        /// <summary>
        /// 利用Json序列化 克隆对 类/集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static T CloneObjectByJson<T>(this T obj) where T : class
        {
            // Round-trips the object through LitJson text. The clone holds only what LitJson
            // writes and reads back, and it is an independent object graph.
            var jsonValue = JsonMapper.ToJson(obj);
            return JsonMapper.ToObject<T>(jsonValue);
        }

        #endregion

        #region 右侧分割务必先检查是否有c
        /// <summary>
        /// Splits at the last occurrence of c into the part before it and the part after it,
        /// neither containing c. "a/b/c.txt" with '/' gives ["a/b", "c.txt"]. c must be present:
        /// with LastIndexOf at -1, Remove throws ArgumentOutOfRangeException.
        /// </summary>
        public static string[] GetLastSplit(this string target, char c)
        {
            var result = new string[2];
            var index = target.LastIndexOf(c);
            result[0] = target.Remove(index, target.Length - index);
            result[1] = target.Remove(0, index + 1);
            return result;
        }
        #endregion

        #region UI镜像,或者默认
        /// <summary>
        /// Negating the local x scale mirrors the object horizontally. Calling it twice restores
        /// the original.
        /// </summary>
        public static void MirrorX(GameObject targetUI)
        {
            Vector3 scaleCache = targetUI.transform.localScale;
            targetUI.transform.localScale = new Vector3(-scaleCache.x, scaleCache.y, scaleCache.z);
        }
        /// <summary>
        /// Negates the local y scale, mirroring the object vertically.
        /// </summary>
        public static void MirrorY(GameObject targetUI)
        {
            Vector3 scaleCache = targetUI.transform.localScale;
            targetUI.transform.localScale = new Vector3(scaleCache.x, -scaleCache.y, scaleCache.z);
        }
        /// <summary>
        /// Negates both x and y scale, the same as mirroring in both directions.
        /// </summary>
        public static void MirrorxXY(GameObject targetUI)
        {
            Vector3 scaleCache = targetUI.transform.localScale;
            targetUI.transform.localScale = new Vector3(-scaleCache.x, -scaleCache.y, scaleCache.z);
        }
        /// <summary>
        /// The object must have a RectTransform, otherwise the anchor step fails. Position, scale
        /// and rotation are then reset on the transform.
        /// </summary>
        public static void SetUIToDefault(GameObject ui)
        {
            SetAnchorHolePage(ui.GetComponent<RectTransform>());
            ui.transform.localPosition = Vector3.zero;
            ui.transform.localScale = Vector3.one;
            ui.transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Stretches the rect over its parent with centered pivot and anchors from (0,0) to (1,1).
        /// The offsets are assigned after the anchored position, so they decide the final edges:
        /// bottom raised by 1 and right extended by 1.
        /// </summary>
        static void SetAnchorHolePage(RectTransform rt)
        {
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.anchorMin = new Vector2(0, 0);
            rt.anchorMax = new Vector2(1, 1);
            rt.anchoredPosition = rt.anchoredPosition3D = Vector3.zero;
            rt.offsetMin = new Vector2(0, 1);
            rt.offsetMax = new Vector2(1, 0);
            rt.localScale = Vector3.one;
        }
        #endregion

        #region 保证文件夹路径存在
        /// <summary>
        /// Builds prefixes cumulatively from '/'-separated parts: "A/B/C" checks "A/B" and then
        /// "A/B/C". The first part alone is never created, which lets a drive or root stay as is.
        /// Every part, the last included, is treated as a folder.
        /// </summary>
        public static void MakeSureDirExist(string path)
        {
            var split = path.Split('/');
            var sb = new StringBuilder();
            string target;
            sb.Append(split[0]);
            for (int i = 1; i < split.Length; i++)
            {
                sb.Append(@"/");
                sb.Append(split[i]);
                target = sb.ToString();
                if (!Directory.Exists(target))
                    Directory.CreateDirectory(target);
            }
        }
        #endregion

        #region 遍历字典
        /// <summary>
        /// 遍历字典
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="action"></param>
        public static void ForEach<TKey, TValue>(this Dictionary<TKey, TValue> target, Action<TKey, TValue> action)
        {
            // A null action is skipped. Changing the dictionary inside the action breaks the
            // enumeration with InvalidOperationException.
            foreach (var item in target)
            {
                action?.Invoke(item.Key, item.Value);
            }
        }
        #endregion

        #region Transform的全部子物体删除
        /// <summary>
        /// Goes from the last child to the first because DestroyImmediate removes each child at
        /// once, shifting the later indices. It also works in edit mode.
        /// </summary>
        public static void ClearChilds(this Transform trans)
        {
            for (int i = trans.childCount - 1; i >= 0; i--)
                GameObject.DestroyImmediate(trans.GetChild(i).gameObject);
        }
        #endregion

        #region GPU蒙皮网格事项,计算蒙皮mesh的所在三角形的中心来确定自己是否在常规局部网格的某个三角形内
        /// <summary>
        /// Returns the world-space centroid of triangle triIndex. Triangle n uses entries 3n to
        /// 3n+2 of mesh.triangles, so triangle 2 uses entries 6, 7 and 8. Without a mesh argument,
        /// it bakes a new mesh of the current pose on every call.
        /// </summary>
        public static Vector3 CalculateTriangleWorldPositionInMesh(this SkinnedMeshRenderer skin, int triIndex, Mesh mesh = null)
        {
            return LocalPositionToWorld(mesh ?? skin.GetCurrentMesh(), triIndex, skin.transform);
        }
        static Vector3 LocalPositionToWorld(Mesh mesh, int triIndex, Transform trans)
        {
            Vector3[] locaionCache = new Vector3[3];
            // A negative index logs a warning and returns Vector3.zero. An index past the last
            // triangle throws from the array access.
            if (triIndex < 0)
            {
                Debug.LogWarningFormat("Error Triangle{0}", triIndex);
                return Vector3.zero;
            }
            var triangles = mesh.triangles;
            var vertsCache = mesh.vertices;
            for (int i = 0; i < 3; i++)
            {
                var vertLoaclLocation = vertsCache[triangles[(triIndex * 3 + i)]];
                // The baked mesh is in the renderer's local space, so the renderer's transform
                // alone brings it to world space.
                locaionCache[i] = trans.TransformPoint(vertLoaclLocation);
            }
            // The mean of the three world-space corners is the triangle's centroid.
            return (locaionCache[0] + locaionCache[1] + locaionCache[2]) / 3;
        }
        /// <summary>
        /// Variant for an unbaked bind-space mesh: each corner is skinned with its bone weights, as
        /// in GetSkinVertexsWorldPos, before the three are averaged.
        /// </summary>
        static Vector3 LocalPositionToWorld(Mesh mesh, int triIndex, Transform[] bones)
        {
            Vector3[] locaionCache = new Vector3[3];
            if (triIndex < 0)
            {
                Debug.LogWarningFormat("Error Triangle{0}", triIndex);
                return Vector3.zero;
            }
            var triangles = mesh.triangles;
            var vertsCache = mesh.vertices;
            for (int i = 0; i < 3; i++)
            {
                var vertLoaclLocation = vertsCache[triangles[(triIndex * 3 + i)]];
                BoneWeight bw = mesh.boneWeights[triangles[(triIndex * 3 + i)]];
                locaionCache[i] = (bw.weight0 > 0 ? (bones[bw.boneIndex0].localToWorldMatrix * mesh.bindposes[bw.boneIndex0]).MultiplyPoint(vertLoaclLocation) * bw.weight0 : Vector3.zero) +
                                (bw.weight1 > 0 ? (bones[bw.boneIndex1].localToWorldMatrix * mesh.bindposes[bw.boneIndex1]).MultiplyPoint(vertLoaclLocation) * bw.weight1 : Vector3.zero) +
                                (bw.weight2 > 0 ? (bones[bw.boneIndex2].localToWorldMatrix * mesh.bindposes[bw.boneIndex2]).MultiplyPoint(vertLoaclLocation) * bw.weight2 : Vector3.zero) +
                                (bw.weight3 > 0 ? (bones[bw.boneIndex3].localToWorldMatrix * mesh.bindposes[bw.boneIndex3]).MultiplyPoint(vertLoaclLocation) * bw.weight3 : Vector3.zero);
            }
            return (locaionCache[0] + locaionCache[1] + locaionCache[2]) / 3;
        }
        #endregion


        #region 列表初始化
        /// <summary>
        /// Each element is its own new T(). A count of zero or less gives an empty list.
        /// </summary>
        public static List<T> CreateAndInitList<T>(int count) where T : new()
        {
            var list = new List<T>();
            for (int i = 0; i < count; i++)
                list.Add(new T());
            return list;
        }
        #endregion


        #region 射线检测
        /// <summary>
        /// 射线检测
        /// </summary>
        /// <param name="layerName"></param>
        /// <param name="hitInfo"></param>
        /// <returns></returns>
        public static bool GetCurMouseHit(string layerName, out RaycastHit hitInfo)
        {
            // Needs a camera tagged as main and casts at most 500 units. NameToLayer returns -1
            // for an unknown name, and because C# masks shift counts to five bits, 1 << -1 becomes
            // the mask for layer 31 alone.
            Ray rayCache = Camera.main.ScreenPointToRay(Input.mousePosition);
            return Physics.Raycast(rayCache, out hitInfo, 500, 1 << LayerMask.NameToLayer(layerName));
        }
        #endregion
        /// <summary>
        /// 异步列表遍历
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="ac"></param>
        /// <returns></returns>
        public static IObservable<Unit> ForEachAsync<T>(this List<T> source, Action<T> ac)
        {
            // Observable.Start runs each action on UniRx's default asynchronous scheduler, so the
            // actions can run at the same time. They should therefore not touch main-thread-only
            // Unity objects.
            return Observable.CreateSafe<Unit>(observer =>
            {
                List<IObservable<Unit>> observables = new List<IObservable<Unit>>();
                foreach (var item in source)
                {
                    observables.Add(Observable.Start(() => ac?.Invoke(item)));
                }
                // WhenAll completes after every started action finishes. Only then is the single
                // Unit emitted, followed by completion.
                Observable.WhenAll(observables).SubscribeOn(Scheduler.CurrentThread).Subscribe(_ => { }, () =>
                {
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                });
                return observer as IDisposable ?? Disposable.Empty;

            });
        }
        #region 蒙皮三角形出界检测方案
        /// <summary>
        /// 返回-1说明未命中
        /// </summary>
        /// <param name="triangleIndex"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static int FindTriangleBelong(int triangleIndex,GameObject obj)
        {
            // Maps a triangle index over the whole mesh to the submesh that holds it, using
            // running triangle totals. Submeshes of 6 and 9 indices give 2 and 3 triangles, so the
            // splits are [0,2,5]: index 3 returns 1, and index 5 returns -1.
            if (obj == null) return -1;
            var sharedMesh = GetSharedMesh(obj);
            if (sharedMesh == null) return -1;
            var strider = 0;
            var splits = new List<int>();
            splits.Add(0);
            for (int i = 0; i < sharedMesh.subMeshCount; i++)
            {
                strider += sharedMesh.GetTriangles(i).Length / 3;
                splits.Add(strider);
            }
            if (splits.Count == 0) return -1;
            for (int i = 0; i < splits.Count - 1; i++)
                if (triangleIndex >= splits[i] && triangleIndex < splits[i + 1])
                    return i;
            return -1;
        }
        /// <summary>
        /// The MeshFilter is looked up on the object and its children, but the SkinnedMeshRenderer
        /// only on the object itself, and a MeshFilter wins. sharedMesh is used, so no mesh
        /// instance is created.
        /// </summary>
        static Mesh GetSharedMesh(GameObject obj)
        {
            var meshF = obj.GetComponentInChildren<MeshFilter>();
            var mesgR = obj.GetComponent<SkinnedMeshRenderer>();
            if (meshF != null) return meshF.sharedMesh;
            else if (mesgR!=null) return mesgR.sharedMesh;
            else return null;
        }

        #endregion
        #region 遍历响应式字典
        public static void ForEach<TKey, TValue>(this ReactiveDictionary<TKey, TValue> target, Action<TKey, TValue> action)
        {
            // A null action is skipped. Changing the collection while it is being enumerated
            // throws.
            foreach (var item in target)
            {
                action?.Invoke(item.Key, item.Value);
            }
        }
        #endregion

        #region 生成碰撞器
        /// <summary>
        /// Reuses an existing MeshCollider or adds one. The collider gets the shared mesh in its
        /// bind pose, not the currently deformed shape.
        /// </summary>
        public static MeshCollider GenerateMeshCollider(this SkinnedMeshRenderer skin)
        {
            MeshCollider meshCollider = skin.GetComponent<MeshCollider>();
            if (meshCollider == null)
                meshCollider = skin.gameObject.AddComponent<MeshCollider>();
            meshCollider.sharedMesh = skin.sharedMesh;
            return meshCollider;
        }
        /// <summary>
        /// Same as the skinned version: an existing MeshCollider is reused and given the filter's
        /// shared mesh.
        /// </summary>
        public static MeshCollider GenerateMeshCollider(this MeshFilter meshf)
        {
            MeshCollider meshCollider = meshf.GetComponent<MeshCollider>();
            if (meshCollider == null)
                meshCollider = meshf.gameObject.AddComponent<MeshCollider>();
            meshCollider.sharedMesh = meshf.sharedMesh;
            return meshCollider;
        }
        #endregion

        #region 运行时间监测


        /// <summary>
        /// 多次执行的代码优化监测
        /// 
        /// </summary>
        /// <param name="work"></param>
        public static double WatchTime(Action work)
        {
            // Elapsed time of one call, in milliseconds. Anything of 1 ms or less reads as 0, so
            // 0.8 ms returns 0 and 1.5 ms returns 1.5. A null action measures only the null check.
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            work?.Invoke();
            stopwatch.Stop();
            TimeSpan span = stopwatch.Elapsed;
            span = stopwatch.Elapsed;
            return span.TotalMilliseconds > 1 ? span.TotalMilliseconds : 0;
        }
        #endregion
        #region 蒙皮网格模型坐标
        /// <summary>
        /// Public static value shared by every caller of the class. ShotCamPosX is writable, and
        /// UV_CanvasSize is fixed at 2048.
        /// </summary>
        public static int ShotCamPosX = 0;
        public static readonly float UV_CanvasSize = 2048f;
        //矩阵法，计算一个点的世界坐标
        public static Vector3 ChangeMeshVertextoWorld(Vector3 VPosInMesh, BoneWeight bw, Matrix4x4[] matrixs)
        {
            // matrixs holds one precomputed matrix per bone: the bone's localToWorld times its
            // bind pose. Negative bone indices are clamped to 0.
            int boneIndex0 = Mathf.Clamp(bw.boneIndex0, 0, matrixs.Length);
            int boneIndex1 = Mathf.Clamp(bw.boneIndex1, 0, matrixs.Length);
            int boneIndex2 = Mathf.Clamp(bw.boneIndex2, 0, matrixs.Length);
            int boneIndex3 = Mathf.Clamp(bw.boneIndex3, 0, matrixs.Length);
            float weight0 = bw.weight0;
            float weight1 = bw.weight1;
            float weight2 = bw.weight2;
            float weight3 = bw.weight3;

            // All four influences are evaluated, and zero weights simply add nothing.
            // MultiplyPoint3x4 is enough because bone-times-bind-pose matrices are affine.
            Vector3 vertex = matrixs[boneIndex0].MultiplyPoint3x4(VPosInMesh) * weight0 +
                                matrixs[boneIndex1].MultiplyPoint3x4(VPosInMesh) * weight1 +
                                matrixs[boneIndex2].MultiplyPoint3x4(VPosInMesh) * weight2 +
                                matrixs[boneIndex3].MultiplyPoint3x4(VPosInMesh) * weight3;
            return vertex;
        }

        //坐标转换:计算蒙皮网格模型坐标:数据计算和矩阵计算方法
        public static Vector3[] ChangeMeshVertextoWorld(this SkinnedMeshRenderer skin)
        {
            // Each bone's matrix is built once, and every vertex then costs only four point
            // transforms. bindPoses is indexed by bone position, so the bones and bind poses must
            // line up one-to-one.
            List<Vector3> vertexInWorlds = new List<Vector3>();
            Mesh mesh = skin.sharedMesh;
            int vertexCount = mesh.vertexCount;
            Vector3[] vertices = mesh.vertices;
            BoneWeight[] boneWeights = mesh.boneWeights;
            Matrix4x4[] bindPoses = mesh.bindposes;
            Transform[] bones = skin.bones;
            Matrix4x4[] matrix4X4s = new Matrix4x4[skin.bones.Length];

            for (int i = 0; i < bones.Length; i++)
                matrix4X4s[i] = bones[i].transform.localToWorldMatrix * bindPoses[i];

            //获取当前顶点矩阵
            for (int i = 0; i < vertexCount; i++)
                vertexInWorlds.Add(ChangeMeshVertextoWorld(vertices[i], boneWeights[i], matrix4X4s));
            // The array is in vertex order, with the same world positions that
            // GetSkinVertexsWorldPos gives for vertices with positive weights.
            return vertexInWorlds.ToArray();
        }
        //异步转换计算方案
        public static IObservable<Vector3[]> ChangeMeshVertextoWorld_Async(this SkinnedMeshRenderer skin)
        {
            // The mesh data and bone matrices are read when the observable is subscribed, before
            // any worker runs, so the workers touch only plain arrays. Each worker writes only its
            // own index of results, so no two writes hit the same slot.
            return Observable.CreateSafe<Vector3[]>(observer =>
            {
                Mesh mesh = skin.sharedMesh;
                int vertexCount = mesh.vertexCount;
                var vers = mesh.vertices.ToList();
                var bws = mesh.boneWeights.ToList();
                Matrix4x4[] bindPoses = mesh.bindposes;
                Transform[] bones = skin.bones;
                Vector3[] results = new Vector3[vertexCount];
                 Matrix4x4[] mats = new Matrix4x4[skin.bones.Length];

                for (int i = 0; i < bones.Length; i++)
                    mats[i] = bones[i].transform.localToWorldMatrix * bindPoses[i];
                // Range makes one item per vertex index, and ForEachAsync starts a task for each.
                Enumerable.Range(0, vertexCount).ToList().ForEachAsync(currentIndex =>
                {
                    // Each vertex is addressed by its own index, so vertices with identical
                    // positions keep their own slot and bone weight.
                    var x = vers[currentIndex];
                    Vector3 final = ChangeMeshVertextoWorld(x, bws[currentIndex], mats);
                    results[currentIndex] = final;

                }).Subscribe(_ => { }, () =>
                {
                    // Runs only after all vertex tasks have completed. Subscribers receive the
                    // filled array once, then completion.
                    observer.OnNext(results);
                    observer.OnCompleted();
                });
                
                return observer as IDisposable ?? Disposable.Empty;
                
            });
        }
        #endregion

        #region 二维碰撞检测
        /// <summary>
        /// Tests segments a1-a2 and b1-b2. The Vector2 values become Vector3 with z = 0, so each
        /// cross product has only a z part. A zero cross of the two directions means the segments
        /// are parallel, collinear or of zero length, and the method logs and returns false.
        /// </summary>
        public static bool isLineIntersection_2D(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2,out Vector2 point)
        {
            point = Vector2.zero;
            Vector2 direectionA = a2 - a1;
            Vector2 direectionB = b2 - b1;
            if (Vector3.Cross(direectionA, direectionB).magnitude == 0)
            {
                Debug.Log("平行线");
                return false;
            }
            // t is the position along A and s the position along B. Both within [0,1] means the
            // segments cross. For a (0,0)-(2,2) and b (0,2)-(2,0), the denominator is -8 and t = s
            // = -4/-8 = 0.5, giving point (1,1).
            float t = Vector3.Cross(b1 - a1, direectionB).z / Vector3.Cross(direectionA, direectionB).z;
            float s = Vector3.Cross(direectionA, a1 - b1).z / Vector3.Cross(direectionA, direectionB).z;
            Debug.LogFormat("t:{0}, s:{1}", t, s);
            if (s >= 0 && s <= 1 && t >= 0 && t <= 1)
            {
                // Point on segment A at parameter t. The t and s values are logged on every call.
                point = new Vector2(a1.x + t * direectionA.x, a1.y + t * direectionA.y);
                return true;
            }
            return false;
        }

        #endregion

        #region 屏幕坐标转世界坐标
        /// <summary>
        /// 利用simple Plane Target作为如行转换的遮挡平面
        /// </summary>
        /// <param name="PlaneTarget"></param>
        /// <param name="Cam"></param>
        /// <returns></returns>
        public static Vector3 GetCurrentMouseWolrdPos(GameObject PlaneTarget, Camera Cam)
        {
            // Projects the camera-to-target offset onto the camera's forward axis to get the view
            // depth of the target's pivot. The result lies on the plane through that pivot facing
            // the camera, which differs from a tilted target's surface. With the camera at the
            // origin facing +z and the target at (3,0,10), the depth is 10.
            Vector3 result;
            Vector3 distanceVec = PlaneTarget.transform.position - Cam.transform.position;
            float newDis = Vector3.Dot(distanceVec, Cam.transform.forward);
            result = Cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, newDis));
            return result;
        }
        #endregion


        #region 线段长度
        /// <summary>
        /// Length of an open polyline: the sum of distances between neighbouring points. Zero or
        /// one point gives 0. (0,0,0), (3,4,0), (3,4,2) gives 5 + 2 = 7.
        /// </summary>
        public static float GetLineLength(this Vector3[] points)
        {
            int length = points.Length;
            float result  =0;
            for (int i = 0; i < length - 1; i++)
            {
                result += Vector3.Distance(points[i], points[i + 1]);
            }
            return result;
        }
        /// <summary>
        /// Same polyline sum as the array overload, for a list.
        /// </summary>
        public static float GetLineLength(this List<Vector3> points)
        {
            int length = points.Count;
            float result = 0;
            for (int i = 0; i < length - 1; i++)
            {
                result += Vector3.Distance(points[i], points[i + 1]);
            }
            return result;
        }
        #endregion

        #region 获取小于某种条件的索引值
        /// <summary>
        /// comparer(candidate, current) returning true makes the candidate the new best. (a,b)
        /// =&gt; a &lt; b therefore gives the first index of the smallest value, and [5,2,7,2]
        /// returns 1. A null or empty list returns -1. The first element seeds the best value, so
        /// it is never compared.
        /// </summary>
        public static int GetMinIndex<T1, T2>(this List<T1> source, Func<T1, T2> ValueGetter, Func<T2, T2, bool> comparer)
        {
            if (source == null)
            {
                return -1;
            }
            var found = false;
            var minIndex = -1;
            var minValue = default(T2);
            var count = source.Count();
            for (var i = 0; i < count; ++i)
            {
                if (found)
                {
                    var value = ValueGetter(source[i]);
                    if (comparer(value, minValue))
                    {
                        minIndex = i;
                        minValue = value;
                    }
                }
                else
                {
                    minValue = ValueGetter(source[i]);
                    minIndex = i;
                    found = true;
                }
            }

            if (found)
            {
                return minIndex;
            }
            else
            {
                return -1;
            }
        }
        #endregion
        #region 响应式集合
        /// <summary>
        /// ForEach
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="action"></param>
        public static void ForEach<T>(this ReactiveCollection<T> list, Action<T> action)
        {
            // The action is invoked directly, so unlike the dictionary versions it must not be
            // null.
            foreach (var item in list)
            {
                action(item);
            }
        }

        /// <summary>
        /// Find
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="match"></param>
        /// <returns></returns>
        public static T Find<T>(this ReactiveCollection<T> list, Predicate<T> match)
        {
            // Returns the first match, or default(T) when none is found. That can't be told apart
            // from a stored default value.
            foreach (var item in list)
            {
                if (match(item))
                    return item;
            }
            return default(T);
        }

        /// <summary>
        /// FindIndex
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="match"></param>
        /// <returns></returns>
        public static int FindIndex<T>(this ReactiveCollection<T> list, Predicate<T> match)
        {
            // Index of the first match, or -1 when none is found.
            for (var i = 0; i < list.Count; ++i)
            {
                if (match(list[i]))
                    return i;
            }
            return -1;
        }
        #endregion

        #region 清空数组
        /// <summary>
        /// Destroy is deferred to the end of the frame, but the list is emptied at once, so the
        /// objects may still exist until then.
        /// </summary>
        public static void ClearAll(this List<GameObject> objs)
        {
            for (int i = objs.Count - 1; i >= 0; i--)
            {
                GameObject.Destroy(objs[i]);
            }
            objs.Clear();
        }
        /// <summary>
        /// Destroys each component's whole GameObject, not just the component, and then empties the
        /// list.
        /// </summary>
        public static void ClearAll<T>(this List<T> objs) where T : MonoBehaviour
        {
            for (int i = objs.Count - 1; i >= 0; i--)
            {
                GameObject.Destroy(objs[i].gameObject);
            }
            objs.Clear();
        }
        #endregion
    }
}

/*
 * Builds merged skinned meshes and does skinning math on the CPU. The first CombineObject bakes
 * each source renderer's submeshes into targetSpace and remaps their bone weights by name onto a
 * caller-given bone list. The second leaves vertices untransformed, takes destMesh's bones as the
 * bone list, and rebuilds weights from virtual bone data for meshes with an entry. Both write a
 * new Mesh with one submesh per source submesh and bind poses taken from the bones' current pose,
 * then assign bones, weights and materials in matching order. CombineBSInfos adds blendshapes to a
 * merged mesh; RotationMeshVertex and the SkinVertex pair compute skinned positions, the former
 * adding a 90-degree rotation about X.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HDAvatarEditer
{

    public class UCombineSkinnedMgr
    {
        /// <summary>
        /// The order of transforms fixes the final bone indexes: the transform at position k
        /// becomes index k in both the bones array and the bind poses. If two transforms share a
        /// name, the later one overwrites the earlier entry in boneNames, so weights for that name
        /// point at the later index.
        /// </summary>
        public static void CombineObject(List<Transform> transforms, Transform finnalRender, Transform targetSpace, SkinnedMeshRenderer[] meshes, string rootBoneName = "Bip001 Neck")
        {
            List<Material> materials = new List<Material>();
            List<CombineInstance> combinInstances = new List<CombineInstance>();
            int boneCount = transforms.Count;

            // Maps bone name to its index in meshBones; recalculateIndexes uses it to translate
            // each source renderer's local bone indexes.
            Hashtable boneNames = new Hashtable();
            List<Transform> meshBones = new List<Transform>();

            // Sized to the bone count here, but filled only after the mesh is combined, because
            // each pose depends on the final renderer's transform.
            var bindPoses = new Matrix4x4[boneCount];
            List<BoneWeight> boneWeights = new List<BoneWeight>();
            int boneIndex = 0;
            foreach (var bone in transforms)
            {
                meshBones.Add(bone);
                boneNames[bone.name] = boneIndex;
                boneIndex++;
            }



            for (int m = 0; m < meshes.Length; m++)
            {
                var mesh = meshes[m];
                // Renderer.materials returns per-renderer material instances; the second overload
                // reads sharedMaterials instead.
                materials.AddRange(mesh.materials);
                for (int i = 0; i < mesh.sharedMesh.subMeshCount; ++i)
                {
                    CombineInstance ci = new CombineInstance();
                    ci.mesh = mesh.sharedMesh;
                    ci.subMeshIndex = i;
                    // Applied right to left: the source mesh's local space goes to world, then
                    // into targetSpace's local space, so every vertex is baked relative to
                    // targetSpace.
                    ci.transform = targetSpace.worldToLocalMatrix * mesh.transform.localToWorldMatrix;
                    combinInstances.Add(ci);

                    for (int j = 0; j < mesh.sharedMesh.boneWeights.Length; j++)
                    {
                        // Each stored weight's indexes refer to the source renderer's bones array;
                        // they are rewritten into positions in meshBones.
                        boneWeights.Add(recalculateIndexes(mesh.sharedMesh.boneWeights[j], boneNames, mesh.bones));
                    }
                }
            }

            //节点的合并
            var meshRender = finnalRender.GetComponent<SkinnedMeshRenderer>();
            if (meshRender == null)
                meshRender = finnalRender.gameObject.AddComponent<SkinnedMeshRenderer>();
            // A brand-new Mesh is assigned on every call; the renderer's previous mesh is not
            // reused.
            meshRender.sharedMesh = new Mesh();
            meshRender.sharedMesh.name = finnalRender.name;
            // Passing false keeps one submesh per CombineInstance, so submesh k lines up with
            // material k as long as each renderer has as many materials as its mesh has submeshes.
            meshRender.sharedMesh.CombineMeshes(combinInstances.ToArray(), false);


            for (int i = 0; i < meshBones.Count; ++i)
            {
                // Each bind pose is the bone's inverse world matrix times the renderer's world
                // matrix, captured at the current pose, so the mesh appears undeformed in the pose
                // the bones are in now.
                bindPoses[i] =  meshBones[i].transform.worldToLocalMatrix*  meshRender.localToWorldMatrix;
            }

            meshRender.sharedMesh.bindposes = bindPoses;

            // Looks for the first bone named rootBoneName; if none matches, rootBone keeps
            // whatever value it had.
            int rootIdx = meshBones.FindIndex(delegate (Transform bone){
                return bone.name == rootBoneName;
            });
            //设置骨骼根节点
            if (rootIdx != -1)
            {  meshRender.rootBone = meshBones[rootIdx]; }

            //蒙皮
            meshRender.bones = meshBones.ToArray();
            // Set after bones and bind poses so each weight index refers to an entry present in
            // both.
            meshRender.sharedMesh.boneWeights = boneWeights.ToArray();


            meshRender.sharedMesh.RecalculateBounds();

            // Material order follows the renderer loop, the same order used for the submeshes.
            meshRender.materials = materials.ToArray();
        }

        /// <summary>
        /// destMesh's bones make up the whole bone list, so every weight in the result must index
        /// destMesh.bones. destMesh is merged last, after the renderers in meshes, so its submeshes
        /// and materials come after theirs.
        /// </summary>
        public static void CombineObject(Transform finnalRender, Transform targetSpace,  SkinnedMeshRenderer destMesh, List<SkinnedMeshRenderer> meshes, Dictionary<string, List<VirtualVertexInfo_Bone>> VirtualBoneInfos)
        {

            List<Transform> total_Bones = new List<Transform>();
            total_Bones.AddRange(destMesh.bones);
            List<Material> materials = new List<Material>();
            List<CombineInstance> combinInstances = new List<CombineInstance>();
            int boneCount = total_Bones.Count;

            Hashtable boneNames = new Hashtable();
            List<Transform> meshBones = new List<Transform>();

            var bindPoses = new Matrix4x4[boneCount];
            List<BoneWeight> boneWeights = new List<BoneWeight>();
            int boneIndex = 0;
            foreach (var bone in total_Bones)
            {
                meshBones.Add(bone);
                boneNames[bone.name] = boneIndex;
                boneIndex++;
            }

            // A copy of meshes is made before destMesh is appended, so the caller's list is left
            // unchanged.
            var total_Renders = new List<SkinnedMeshRenderer>(meshes);
            total_Renders.Add(destMesh);

            var _Materials = new List<string>();
            foreach (var mesh in total_Renders)
            {
                var itr = mesh;
                // sharedMaterials and _Materials are filled in the same order, so index i in one
                // matches index i in the other.
                materials.AddRange(itr.sharedMaterials);
                foreach (var mat in itr.sharedMaterials)
                {
                    _Materials.Add(mat.name);
                }

                for (int i = 0; i < itr.sharedMesh.subMeshCount; ++i)
                {
                    CombineInstance ci = new CombineInstance();
                    // The transform is identity, so vertices keep each source mesh's own
                    // coordinates and no renderer placement is applied.
                    ci.mesh = CommonUtility.CommonUtility.GetSubmesh(itr.sharedMesh, i);
                    ci.transform = Matrix4x4.identity;
                    combinInstances.Add(ci);
                }
                var meshBoneWeights = itr.sharedMesh.boneWeights;
                var meshname = itr.sharedMesh.name;
                // Lookup uses the sharedMesh name, and entries are taken by vertex index, so a
                // name's list needs at least as many entries as that mesh has vertices. A mesh
                // with no entry keeps its original weights, whose indexes are then read against
                // destMesh's bone order.
                if (VirtualBoneInfos.ContainsKey(meshname))
                {
                    for (int i = 0; i < meshBoneWeights.Length; i++)
                    {
                        boneWeights.Add(RecaculateBoneWeight(meshBoneWeights[i], VirtualBoneInfos[meshname][i], meshBones));
                    }
                }
                else
                    boneWeights.AddRange(itr.sharedMesh.boneWeights);
                //接口获取 获取当前mesh的boneweight的数值

            }

            // Searches finnalRender and its children, unlike the first overload, which checks
            // finnalRender alone; if nothing is found, a renderer is added to finnalRender itself.
            var combineRender = finnalRender.GetComponentInChildren<SkinnedMeshRenderer>();

            if (combineRender == null)
                combineRender = finnalRender.gameObject.AddComponent<SkinnedMeshRenderer>();
            combineRender.sharedMesh = new Mesh();
            combineRender.sharedMesh.name = finnalRender.name;
            // With mergeSubMeshes false, submesh order follows combinInstances, which follows
            // total_Renders.
            combineRender.sharedMesh.CombineMeshes(combinInstances.ToArray(), false);
            for (int i = 0; i < meshBones.Count; ++i)
            {
                // Bind poses use the current pose of the bones and the renderer's world matrix, as
                // in the first overload.
                bindPoses[i] = meshBones[i].transform.worldToLocalMatrix * combineRender.localToWorldMatrix;
            }
            combineRender.sharedMesh.bindposes = bindPoses;
            // Reads the name of the renderer's existing rootBone, if one is set. The root is then
            // re-pointed to the bone of that name in the merged list.
            int rootIdx = combineRender.rootBone == null ? -1 : meshBones.FindIndex(delegate (Transform bone){ return bone.name == combineRender.rootBone.name; });
            //设置骨骼根节点
            if (rootIdx != -1)
            { combineRender.rootBone = meshBones[rootIdx]; }
            //蒙皮
            combineRender.bones = meshBones.ToArray();
            combineRender.sharedMesh.boneWeights = boneWeights.ToArray();


            combineRender.sharedMesh.RecalculateBounds();

            NormalSolver.RecalculateNormals(combineRender.sharedMesh, 60);

            // Writes the captured names back onto the materials, pairing them by index.
            for (int i = 0; i < _Materials.Count; ++i)
            {
                materials[i].name = _Materials[i];
            }
            combineRender.sharedMaterials = materials.ToArray();
        }

        /// <summary>
        /// Adds one blendshape frame per entry to the first SkinnedMeshRenderer under finalObj,
        /// editing its sharedMesh in place. An entry is skipped when the mesh already has a
        /// blendshape of that name, so if two entries share a ByteName, only the first is added.
        /// Each frame is registered at weight 100, so setting that blendshape's weight to 100
        /// applies the full deltas.
        /// </summary>
        public static SkinnedMeshRenderer CombineBSInfos(GameObject finalObj, List<SubpartBSInfo> newBSInfos)
        {
            var skr = finalObj.GetComponentInChildren<SkinnedMeshRenderer>();
            var mesh = skr.sharedMesh;
            if (mesh)
            {
                for (int i = 0, itemCnt = newBSInfos.Count; i < itemCnt; i++)
                {
                    var bs_info = newBSInfos[i];
                    string bsName = bs_info.ByteName;
                    if (mesh.GetBlendShapeIndex(bsName) == -1)
                        mesh.AddBlendShapeFrame(bsName, 100, bs_info.DeltaVertices, bs_info.DeltaNormals, bs_info.DeltaTagents);
                }
            }
            // Assigns back the same mesh object, then recomputes bounds and normals with the new
            // blendshapes in place.
            skr.sharedMesh = mesh;
            skr.sharedMesh.RecalculateBounds();
            NormalSolver.RecalculateNormals(skr.sharedMesh, 60);
            return skr;
        }

        /// <summary>
        /// Translates the four indexes from the source renderer's bones array into merged positions
        /// by bone name. For example, if source index 2 is a bone named X and boneHash maps X to 7,
        /// boneIndex 2 becomes 7. The weights are carried over unchanged in the copy mbw, and names
        /// missing from the table are logged before the lookups.
        /// </summary>
        private static BoneWeight recalculateIndexes(BoneWeight bw, Hashtable boneHash, Transform[] meshBones)
        {
            BoneWeight mbw = bw;

            if (!(boneHash.Contains(meshBones[bw.boneIndex0].name)))
            {
                Debug.LogError("ert" + meshBones[bw.boneIndex0].name);
            }
            if (!(boneHash.Contains(meshBones[bw.boneIndex1].name)))
            {
                Debug.LogError("ert" + meshBones[bw.boneIndex1].name);
            }
            if (!(boneHash.Contains(meshBones[bw.boneIndex2].name)))
            {
                Debug.LogError("ert" + meshBones[bw.boneIndex2].name);
            }
            if (!(boneHash.Contains(meshBones[bw.boneIndex3].name)))
            {
                Debug.LogError("ert" + meshBones[bw.boneIndex3].name);
            }

            mbw.boneIndex0 = (int)(boneHash[meshBones[bw.boneIndex0].name]);
            mbw.boneIndex1 = (int)(boneHash[meshBones[bw.boneIndex1].name]);
            mbw.boneIndex2 = (int)(boneHash[meshBones[bw.boneIndex2].name]);
            mbw.boneIndex3 = (int)(boneHash[meshBones[bw.boneIndex3].name]);

            return mbw;
        }


        private static BoneWeight RecaculateBoneWeight(BoneWeight oriBW, VirtualVertexInfo_Bone VSBwInfo, List<Transform> meshBones)
        {
            // Builds the result entirely from VirtualBoneWeights: each bone name is resolved to
            // its first position in meshBones by a linear search, and the four weights are copied
            // across unchanged.
            BoneWeightInfo virtualbw = VSBwInfo.VirtualBoneWeights;
            BoneWeight bw = new BoneWeight();
            //通过骨骼名字 查找矩阵数组中的bone的index
            int index_0 = meshBones.FindIndex(delegate (Transform b) { return b.name == virtualbw.boneName0; });
            int index_1 = meshBones.FindIndex(delegate (Transform b) { return b.name == virtualbw.boneName1; });
            int index_2 = meshBones.FindIndex(delegate (Transform b) { return b.name == virtualbw.boneName2; });
            int index_3 = meshBones.FindIndex(delegate (Transform b) { return b.name == virtualbw.boneName3; });

            bw.boneIndex0 = index_0;
            bw.boneIndex1 = index_1;
            bw.boneIndex2 = index_2;
            bw.boneIndex3 = index_3;

            bw.weight0 = virtualbw.weight0;
            bw.weight1 = virtualbw.weight1;
            bw.weight2 = virtualbw.weight2;
            bw.weight3 = virtualbw.weight3;

            return bw;
        }

        //寻找骨骼
        private static Transform FindBone(string name, Transform root)
        {
            // Depth-first search that checks the node before its children, visits children in
            // index order, returns the first match and returns null when no node matches.
            if (root.gameObject.name == name)
                return root;

            for (int i = 0; i < root.childCount; i++)
            {
                Transform child = root.GetChild(i);
                Transform result = FindBone(name, child);
                if (result != null)
                    return result;
            }
            return null;
        }



            /// <summary>
            /// 获取绕X轴 顺时针旋转90度的Matrix4x4 旋转矩阵
            /// </summary>
            /// <returns></returns>
            public static Matrix4x4 GetMeshRotationMatrix()
        {
            // Filled column by column. With a 90-degree angle, (0,1,0) maps to (0,0,1), (0,0,1)
            // maps to (0,-1,0), X is unchanged and there is no translation. Mathf.Cos at this
            // radian value gives a tiny nonzero float rather than exact 0.
            Matrix4x4 matrix = new Matrix4x4();
            float angle = Mathf.Deg2Rad * 90;

            matrix.SetColumn(0, new Vector4(1, 0, 0, 0));
            matrix.SetColumn(1, new Vector4(0, Mathf.Cos(angle), Mathf.Sin(angle), 0));
            matrix.SetColumn(2, new Vector4(0, -Mathf.Sin(angle), Mathf.Cos(angle), 0));
            matrix.SetColumn(3, new Vector4(0, 0, 0, 1));

            return matrix;
        }

        /// <summary>
        /// 根据蒙皮矩阵计算顶点的位置 旋转90度矩阵 绕X周
        /// </summary>
        /// <param name="totalBones">绑定的一组骨骼</param>
        /// <param name="totalBoneWeights">顶点的骨骼权重</param>
        public static void RotationMeshVertex(SkinnedMeshRenderer meshRender, Transform[] totalBones, BoneWeight[] totalBoneWeights, Matrix4x4[] totalBindPoses)
        {
            // Overwrites the mesh's vertex positions with their skinned, rotated results.
            // totalBones, totalBindPoses and the indexes in totalBoneWeights must share one order,
            // and totalBoneWeights needs one entry per vertex. Only positions are written back;
            // normals, tangents and bind poses are left as they were.
            Matrix4x4[] local2WorldMatrix = CaculateAllBoneMatrixByRotation(totalBones, totalBindPoses);

            Vector3[] skin_Vertex = new Vector3[meshRender.sharedMesh.vertices.Length];//顶点
            // Mesh.vertices returns a copy, so this array can be read while the mesh is rewritten
            // afterwards.
            Vector3[] ori_VertexsPos = meshRender.sharedMesh.vertices;
            //计算蒙皮后的结果
            UCombineSkinnedMgr.SkinVertex(ori_VertexsPos, totalBoneWeights, local2WorldMatrix, ref skin_Vertex);

            //设置mesh的顶点信息
            meshRender.sharedMesh.SetVertices(new List<Vector3>(skin_Vertex));
        }

        public static Matrix4x4[] CaculateAllBoneMatrixByRotation(Transform[] bones, Matrix4x4[] totalBindPoses)
        {
            Matrix4x4 PointRotationMatrix = UCombineSkinnedMgr.GetMeshRotationMatrix();
            //首先计算出合并后的bones的骨骼 矩阵，要包括 M4_DX_Spie
            List<Matrix4x4> local2WorldMatrix = new List<Matrix4x4>();
            int binds_idx = 0;
            foreach (var itr in bones)
            {
                // Applied right to left: bind pose first, then the bone's current local-to-world,
                // then the rotation, so the matrix takes a bind-space vertex to rotated world
                // space. bones[i] is paired with totalBindPoses[i], so totalBindPoses must be at
                // least as long as bones.
                Matrix4x4 localToWorld = PointRotationMatrix * itr.transform.localToWorldMatrix * totalBindPoses[binds_idx];
                local2WorldMatrix.Add(localToWorld);
                binds_idx++;
            }

            return local2WorldMatrix.ToArray();
        }


        /// <summary>
        /// 顶点蒙皮运算
        /// </summary>
        public static void SkinVertex(SkinnedMeshRenderer skin,
            Vector3 InVertex, Vector3 InNormal, Vector4 InTangent, BoneWeight boneweights,
            out Vector3 outVertex, out Vector3 outNormal, out Vector4 outTangent
            )
        {
            // w is 1 so the bone matrices' translation applies to the position.
            Vector4 vert = new Vector4(InVertex.x, InVertex.y, InVertex.z, 1);

            Transform[] bones = skin.bones;              //传进来的Mesh骨骼
            Matrix4x4[] poses = skin.sharedMesh.bindposes;  //求得的Mesh绑定点

            // A slot whose weight is not positive gets identity and its bone is never read, so its
            // index need not be valid.
            Matrix4x4 bone0 = boneweights.weight0 > 0 ? bones[boneweights.boneIndex0].localToWorldMatrix * poses[boneweights.boneIndex0] : Matrix4x4.identity;
            Matrix4x4 bone1 = boneweights.weight1 > 0 ? bones[boneweights.boneIndex1].localToWorldMatrix * poses[boneweights.boneIndex1] : Matrix4x4.identity;
            Matrix4x4 bone2 = boneweights.weight2 > 0 ? bones[boneweights.boneIndex2].localToWorldMatrix * poses[boneweights.boneIndex2] : Matrix4x4.identity;
            Matrix4x4 bone3 = boneweights.weight3 > 0 ? bones[boneweights.boneIndex3].localToWorldMatrix * poses[boneweights.boneIndex3] : Matrix4x4.identity;

            Vector4 pos0 = boneweights.weight0 > 0 ? bone0 * vert : Vector4.zero;
            Vector4 pos1 = boneweights.weight1 > 0 ? bone1 * vert : Vector4.zero;
            Vector4 pos2 = boneweights.weight2 > 0 ? bone2 * vert : Vector4.zero;
            Vector4 pos3 = boneweights.weight3 > 0 ? bone3 * vert : Vector4.zero;

            // Weighted sum of the per-bone results. For example, with weights 0.75 and 0.25 and
            // bone positions (0,0,0) and (4,0,0), the vertex lands at (1,0,0).
            vert = pos0 * boneweights.weight0 + pos1 * boneweights.weight1 + pos2 * boneweights.weight2 + pos3 * boneweights.weight3;

            // Converting Vector4 to Vector3 drops the w component.
            outVertex = vert;

            // w is 0 so translation is ignored and only rotation and scale act on the normal.
            Vector4 n = new Vector4(InNormal.x, InNormal.y, InNormal.z, 0);

            Vector4 n0 = boneweights.weight0 > 0 ? bone0 * n : Vector4.zero;
            Vector4 n1 = boneweights.weight1 > 0 ? bone1 * n : Vector4.zero;
            Vector4 n2 = boneweights.weight2 > 0 ? bone2 * n : Vector4.zero;
            Vector4 n3 = boneweights.weight3 > 0 ? bone3 * n : Vector4.zero;

            n = n0 * boneweights.weight0 + n1 * boneweights.weight1 + n2 * boneweights.weight2 + n3 * boneweights.weight3;

            outNormal = n;

            // The tangent's w sign is saved before blending and written back afterwards, because
            // the blend uses w = 0.
            float tanW = InTangent.w;


            Vector4 t = new Vector4(InTangent.x, InTangent.y, InTangent.z, 0);

            Vector4 t0 = boneweights.weight0 > 0 ? bone0 * t : Vector4.zero;
            Vector4 t1 = boneweights.weight1 > 0 ? bone1 * t : Vector4.zero;
            Vector4 t2 = boneweights.weight2 > 0 ? bone2 * t : Vector4.zero;
            Vector4 t3 = boneweights.weight3 > 0 ? bone3 * t : Vector4.zero;

            t = t0 * boneweights.weight0 + t1 * boneweights.weight1 + t2 * boneweights.weight2 + t3 * boneweights.weight3;
            t.w = tanW;
            outTangent = t;
        }

        /// <summary>
        /// 计算需要蒙皮的结果
        /// </summary>
        /// <param name="Vertices">mesh的顶点信息</param>
        /// <param name="BoneWeights">顶点的骨骼权重</param>
        /// <param name="Bones">本次合并后的骨骼列表，顺序存储的矩阵</param>
        /// <param name="SkinnedVertices">蒙皮后的结果</param>
        public static void SkinVertex(Vector3[] Vertices, BoneWeight[] BoneWeights, Matrix4x4[] Bones, ref Vector3[] SkinnedVertices)
        {
            // Bones holds final skinning matrices indexed by boneIndex, not transforms. For
            // example, weight0 = 1 at boneIndex0 = 3 yields Bones[3].MultiplyPoint(vertex).
            for (int i = 0; i < Vertices.Length; i++)
            {
                Vector3 target = Vertices[i];         //顶点

                BoneWeight weight = BoneWeights[i];

                Vector3 resultVertex = Vector3.zero;

                // Only weights strictly above float.Epsilon count, so the bone index of a
                // zero-weight slot is never read.
                if (weight.weight0 > float.Epsilon)
                {
                    resultVertex += Bones[weight.boneIndex0].MultiplyPoint(target) * weight.weight0;
                }

                if (weight.weight1 > float.Epsilon)
                {
                    resultVertex += Bones[weight.boneIndex1].MultiplyPoint(target) * weight.weight1;
                }

                if (weight.weight2 > float.Epsilon)
                {
                    resultVertex += Bones[weight.boneIndex2].MultiplyPoint(target) * weight.weight2;
                }

                if (weight.weight3 > float.Epsilon)
                {
                    resultVertex += Bones[weight.boneIndex3].MultiplyPoint(target) * weight.weight3;
                }

                // Results go into the caller's array in place; SkinnedVertices must already be at
                // least as long as Vertices.
                SkinnedVertices[i] = resultVertex;
            }
        }
    }
}

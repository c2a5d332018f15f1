/*
 * Rebinds skinned and static meshes to another set of bones in Unity by recomputing bone weights,
 * bind poses and vertex positions, and builds VirtualBoneSystem instances from lists of
 * VirtualSkin. Weights come from one of two sources. One is inverse-square distances from each
 * world-space vertex to its three nearest bones (FindNearestBoneForMesh feeding GetBoneWeight).
 * The other is the weight of the nearest vertex of an already skinned mesh (the
 * SkinnedMeshRenderer overloads of AutoBindStaticMeshToBone). Each rebinding path first rebuilds
 * the current world position of every vertex by blending bone matrices with bind poses, then
 * builds new bind poses from the bones' current world matrices. Results are written to a Mesh
 * cloned with Instantiate, which is then assigned to the renderer's sharedMesh.
 */
namespace VirtualBoneSystem
{
    using System.Linq;
    using System.Collections.Generic;
    using UnityEngine;
    using CommonUtility;
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Methods keep no data between calls; each works from its arguments and the Unity objects they
    /// reference, and bflag is consulted by ShowPoint.
    /// </summary>
    public class SelfAdaptionSystem
    {
        /// <summary>
        /// for create a sdk
        /// plese setting this
        /// it's for the SDK user
        /// </summary>
        public Transform ExtraBoneForModify = null;
        /// <summary>
        /// the bone name which has virtual bone 
        /// it's for the developer and debug
        /// </summary>
        public string TestBoneName = "TestHair_04";
        /// <summary>
        /// set true and console show the test data
        /// it's for the developer and debug
        /// </summary>
        public bool bflag = false;

        /// <summary>
        /// Number of nearest bones kept per vertex by both FindNearestBoneForMesh overloads; a bone
        /// list shorter than this makes their copy loop index past the sorted list and throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public const int VERTEXBINDBONE_COUNT = 3;
        /// <summary>
        /// Matches the four index and weight slots of Unity's BoneWeight; GetBoneWeight pads its
        /// list up to this count with entries of bone 0 at weight 0 so that all four slots can be
        /// read.
        /// </summary>
        public const int MAX_VERTEXBONE_COUNT = 4;

        public bool IsUpdateAdationForFrame { get; set; }

        private static SelfAdaptionSystem _singleton;

        /// <summary>
        /// 内存中的实例
        /// </summary>
        public static SelfAdaptionSystem singleton
        {
            get
            {
                // Created on first access; after Destroy clears the field, the next access builds
                // a fresh instance.
                if (_singleton == null)
                {
                    _singleton = new SelfAdaptionSystem();
                }

                return _singleton;
            }
        }

        /// <summary>
        /// 设置新制定的endrbone 作为 meshRender的骨骼
        /// </summary>
        /// <param name="Render"></param>
        /// <param name="NewRootBone"></param>
        private void ChangeToNewBones(SkinnedMeshRenderer Render, Transform NewRootBone)
        {
            // GetComponentsInChildren returns the root's own Transform first, followed by its
            // active descendants, so the new bones array is that subtree and its order defines the
            // indices that later bone weights and bind poses refer to.
            Transform[] tempBones = NewRootBone.GetComponentsInChildren<Transform>();

            // After this swap the mesh's existing boneWeights and bindposes still index the old
            // bone list, so BindPosForMeshVertex has to run afterwards to rebuild them.
            Render.bones = tempBones;
            Render.rootBone = NewRootBone;
        }


        /// <summary>
        /// Linear search that returns the first Transform whose name matches exactly, or null when
        /// none does.
        /// </summary>
        private Transform FindBoneByName(Transform[] bones, string BoneName)
        {
            foreach (var bone in bones)
            {
                if (bone.name == BoneName)
                {
                    return bone;
                }
            }

            return null;
        }

        /// <summary>
        /// 计算矩阵的权重比率
        /// </summary>
        /// <param name="distance"></param>
        /// <returns></returns>
        private float CaculateCoefficient( float distance)
        {
            // Inverse-square falloff, so nearer bones dominate: distance 2 gives 0.25 and distance
            // 0.5 gives 4. A distance of exactly zero yields positive infinity.
            return 1/ Mathf.Pow(distance, 2);
        }

        /// <summary>
        /// 根据顶点到骨骼的距离计算顶点的boneWeight
        /// </summary>
        /// <param name="vertexindex"></param>
        /// <param name="bones"></param>
        /// <param name="Vertexinfos"></param>
        /// <returns></returns>
        private BoneWeight GetBoneWeight(int vertexindex ,Transform[] bones, List<VertexDistanceInfo> Vertexinfos)
        {
            BoneWeight result;
            result = new BoneWeight();

            // The weights are normalised to sum to 1, because each bone's inverse-square
            // coefficient is divided by the sum over all candidates. Example with distances 1, 2
            // and 4: the coefficients 1, 0.25 and 0.0625 sum to 1.3125, which gives weights of
            // about 0.762, 0.190 and 0.048.
            float totalweight = 0;
            List<KeyValuePair<int, float>> BoneMatrix = new List<KeyValuePair<int, float>>();
      
            foreach (VertexDistanceInfo vertexinfo in Vertexinfos)
            {
                totalweight+= CaculateCoefficient(vertexinfo.Distance);
            }

            List<float> tempWeights = new List<float>();
            for (int i = 0; i < Vertexinfos.Count; i++)
            {
                // Maps the bone name back to a slot in the renderer's bones array; a name not
                // present there yields -1.
                int boneIndex = GetBoneIndexInMeshRender(bones, Vertexinfos[i].BoneName);//bone index
                float weight = CaculateCoefficient(Vertexinfos[i].Distance) / totalweight;//权重比

                BoneMatrix.Add(new KeyValuePair<int, float>(boneIndex, weight));
                tempWeights.Add(weight);
            }

            // Fills the unused slots up to four with bone 0 at weight 0, so three candidates get
            // one padding entry. When more than four candidates are passed, only the first four
            // reach the result.
            for (int i = tempWeights.Count; i < MAX_VERTEXBONE_COUNT; i++)
            {
                BoneMatrix.Add(new KeyValuePair<int, float>(0, 0));
            }

            // Slots follow list order. When the list comes from FindNearestBoneForMesh that order
            // is ascending distance, so boneIndex0 is the nearest bone.
            result.boneIndex0 = BoneMatrix[0].Key;
            result.weight0 = BoneMatrix[0].Value;


            result.boneIndex1 = BoneMatrix[1].Key;
            result.weight1 = BoneMatrix[1].Value;


            result.boneIndex2 = BoneMatrix[2].Key;
            result.weight2 = BoneMatrix[2].Value;


            result.boneIndex3 = BoneMatrix[3].Key;
            result.weight3 = BoneMatrix[3].Value;

            return result;
        }


        /// <summary>
        /// 绑定mesh 的实际顶点 
        /// </summary>
        /// <param name="meshRender"></param>
        /// <param name="biproot"></param>
        /// <param name="OldMatrixes"></param>
        private void BindPosForMeshVertex(SkinnedMeshRenderer meshRender, Transform biproot, Matrix4x4[] OldMatrixes)
        {
            // Both inputs are required; on null the method logs an error and leaves the renderer
            // untouched.
            if (biproot == null || meshRender == null)
            {
                UnityEngine.Debug.LogError("the biproot or meshrender is null");
                return;
            }

            //根据mesh 骨骼和原生骨骼算距离得出权重
            Stopwatch st = new Stopwatch();
            st.Start();
            // Distances are measured from each vertex's position, as skinned by OldMatrixes, to
            // the bones now in meshRender.bones. AutoBindSkinToBone has already replaced those
            // bones, so the candidates are the new bones while the vertex positions still reflect
            // the old binding.
            Dictionary<int, List<VertexDistanceInfo>> Vertexnearbone = FindNearestBoneForMesh( meshRender, meshRender.bones, OldMatrixes);
            st.Stop();
            st.Reset();

            st.Start();

           

            // The old weights index the old bone list in the same order as OldMatrixes, which is
            // why each pair below is used together to rebuild the world position.
            var oldBoneWeights = meshRender.sharedMesh.boneWeights;

            BoneWeight[] newBoneWeights = new BoneWeight[meshRender.sharedMesh.vertices.Length];
            Vector3[] newVertexPositions = new Vector3[meshRender.sharedMesh.vertices.Length];
       

            for (int i = 0; i < meshRender.sharedMesh.vertexCount; i++)
            {
                // Vertexnearbone is keyed by vertex index 0..n-1, so every vertex in this loop has
                // an entry.
                BoneWeight boneWeight = GetBoneWeight(i, meshRender.bones, Vertexnearbone[i]);
                newBoneWeights[i] = boneWeight;

                Vector3 originPositionInMesh = meshRender.sharedMesh.vertices[i];
                // Bakes the current world position into the renderer's local space; with the bind
                // poses built below, skinning at the current bone pose gives back this same world
                // position.
                newVertexPositions[i] = meshRender.transform.worldToLocalMatrix.MultiplyPoint(ChangeMeshVertextoWorld(originPositionInMesh, oldBoneWeights[i], OldMatrixes));
            }

           
           
            st.Stop();
            UnityEngine.Debug.Log("loopvertexcount:" + st.ElapsedMilliseconds);

            // The edits go to a clone, so the original sharedMesh object keeps its data.
            var newmesh = GameObject.Instantiate(meshRender.sharedMesh);

            var newRenderertolocalMatrix = meshRender.transform.localToWorldMatrix;

            var newbinpose = new List<Matrix4x4>();

            for (var i = 0; i < meshRender.bones.Length; i++)
            {
                var bonelocalMatrix = meshRender.bones[i].worldToLocalMatrix;
                // Bind pose = bone world-to-local times renderer local-to-world. At the current
                // pose, bone.localToWorld times this bind pose reduces to the renderer's
                // localToWorld, so each vertex stays where it is until the bones move.
                var bindpose = bonelocalMatrix * newRenderertolocalMatrix;

                newbinpose.Add(bindpose);
            }

            newmesh.bindposes = newbinpose.ToArray();
            newmesh.boneWeights = newBoneWeights;
            newmesh.vertices = newVertexPositions;

            meshRender.sharedMesh = newmesh;
        }

        /// <summary>
        /// 只是更新下顶点的偏移，不用更新boneWeight,骨骼依然之前的骨骼
        /// </summary>
        /// <param name="meshRender"></param>
        public void RefreshBindPosForMeshVertex(SkinnedMeshRenderer meshRender)
        {
            // Rebakes the mesh at the bones' current pose. Positions are taken as they are
            // currently skinned, then the bind poses are reset so that this pose becomes the rest
            // pose. Bones, bone order and weights are kept.
            Vector3[] newVertexPositions = new Vector3[meshRender.sharedMesh.vertices.Length];

            var newmesh = GameObject.Instantiate(meshRender.sharedMesh);

            var newMeshEndertolocalMatrix = meshRender.transform.localToWorldMatrix;

            var newbinpose = new List<Matrix4x4>();

            for (var i = 0; i < meshRender.bones.Length; i++)
            {
                var bonelocalMatrix = meshRender.bones[i].worldToLocalMatrix;
                var bindpose = bonelocalMatrix * newMeshEndertolocalMatrix;

                newbinpose.Add(bindpose);
            }

       
         
            // The skin matrices are read from sharedMesh.bindposes before the clone is assigned,
            // so they still describe the old binding. x walks the bind poses in step with the
            // bones array, so both arrays must have the same length and order.
            List<Matrix4x4> OldMatrixes = new List<Matrix4x4>();
            int x = 0;
            foreach (var bone in meshRender.bones)
            {
                var bindpose = meshRender.sharedMesh.bindposes[x];
                var orginalbindpose = bone.localToWorldMatrix * bindpose;

                OldMatrixes.Add(orginalbindpose);
                x++;
            }


            for (int i = 0; i < meshRender.sharedMesh.vertexCount; i++)
            {

                Vector3 originPositionInMesh = meshRender.sharedMesh.vertices[i];
                Vector3 tempVector = ChangeMeshVertextoWorld(originPositionInMesh, meshRender.sharedMesh.boneWeights[i], OldMatrixes.ToArray());
                newVertexPositions[i] = meshRender.transform.worldToLocalMatrix.MultiplyPoint(tempVector);
            }


            newmesh.bindposes = newbinpose.ToArray();
            // The old weights stay valid because the bones array and its order are unchanged.
            newmesh.boneWeights = meshRender.sharedMesh.boneWeights;
            newmesh.vertices = newVertexPositions;


            meshRender.sharedMesh = newmesh;
        }


        /// <summary>
        /// Scans the whole array without stopping, so with duplicate names the last matching index
        /// wins; it returns -1 when no bone has the name.
        /// </summary>
        private int GetBoneIndexInMeshRender(Transform[] bones, string Bonename)
        {
            int res = -1;
            for (int i = 0; i < bones.Length; i++)
            {
                if (bones[i].name == Bonename)
                {
                    res = i;
                }
            }
            return res;
        }

        /// <summary>
        ///  计算MESH顶点影响的骨骼
        /// </summary>
        /// <param name="render"></param>
        /// <param name="Hairbones"></param>
        /// <returns></returns>
        private Dictionary<int, List<VertexDistanceInfo>> FindNearestBoneForMesh(SkinnedMeshRenderer render, Transform[] Hairbones,Matrix4x4[] Oldmatrixes)
        {
            // For each vertex: rebuild its world position from the old skinning matrices, measure
            // the straight-line distance to every bone's world position, sort ascending and keep
            // the VERTEXBINDBONE_COUNT nearest. The cost is one distance check per vertex and
            // bone, plus one sort per vertex.
            Dictionary<int, List<VertexDistanceInfo>> NearestBones; //保存 顶点 和顶点关联的骨骼名和骨骼距离

            NearestBones = new Dictionary<int, List<VertexDistanceInfo>>();

            Vector3[] points = render.sharedMesh.vertices;

            for (int i = 0; i < points.Length; i++)
            {
                Vector3 PosInWorld = ChangeMeshVertextoWorld(points[i], render.sharedMesh.boneWeights[i],Oldmatrixes);

                List<VertexDistanceInfo> Veterxbindbones = new List<VertexDistanceInfo>();
                foreach (var bone in Hairbones)
                {
                    VertexDistanceInfo tempInfo;
                    tempInfo = new VertexDistanceInfo();

                    tempInfo.BoneName = bone.name;
                    tempInfo.Distance = Vector3.Distance(PosInWorld, bone.transform.position);
                    Veterxbindbones.Add(tempInfo);
                }

                // Sorts ascending by distance; List.Sort is unstable, so bones at equal distance
                // keep no guaranteed order.
                Veterxbindbones.Sort((a, b) =>
                    {
                        if (a.Distance > b.Distance)
                            return 1;
                        if (a.Distance < b.Distance)
                            return -1;
                        return 0;
                    });

                List<VertexDistanceInfo> temp = new List<VertexDistanceInfo>();
                // Needs at least VERTEXBINDBONE_COUNT bones; with fewer, indexing Veterxbindbones
                // throws ArgumentOutOfRangeException.
                for (int x = 0; x < VERTEXBINDBONE_COUNT; x++)
                {
                    temp.Add(Veterxbindbones[x]);
                }
                NearestBones.Add(i, temp);
            }
            return NearestBones;
        }

        /// <summary>
        /// 通过骨骼矩阵和权重将mesh顶点转为世界坐标
        /// </summary>
        /// <param name="VPosInMesh"></param>
        /// <param name="bw"></param>
        /// <param name="matrixs"></param>
        /// <returns></returns>
        private Vector3 ChangeMeshVertextoWorld(Vector3 VPosInMesh, BoneWeight bw, Matrix4x4[] matrixs)
        {
            // Each index goes through Mathf.Clamp before use, so a -1 index, as
            // GetBoneIndexInMeshRender returns for an unknown name, reads matrix 0.
            int boneIndex1 = Mathf.Clamp(bw.boneIndex0, 0, matrixs.Length);
            int boneIndex2 = Mathf.Clamp(bw.boneIndex1, 0, matrixs.Length);
            int boneIndex3 = Mathf.Clamp(bw.boneIndex2, 0, matrixs.Length);
            int boneIndex4 = Mathf.Clamp(bw.boneIndex3, 0, matrixs.Length);

            float weight1 = bw.weight0;
            float weight2 = bw.weight1;
            float weight3 = bw.weight2;
            float weight4 = bw.weight3;

            Vector3 localPos1 = matrixs[boneIndex1].MultiplyPoint(VPosInMesh);//通过骨骼矩阵 转为原生模型顶点的位置(bindpose 和localtoworld的转换)
            Vector3 localPos2 = matrixs[boneIndex2].MultiplyPoint(VPosInMesh);
            Vector3 localPos3 = matrixs[boneIndex3].MultiplyPoint(VPosInMesh);
            Vector3 localPos4 = matrixs[boneIndex4].MultiplyPoint(VPosInMesh);

            // Linear blend: result = sum of weight times (matrix times v). Example: weights 0.75
            // and 0.25 with matrices that translate by (0,0,0) and (4,0,0) place the vertex at v +
            // (1,0,0). All four slots are evaluated, and zero-weight slots add a zero vector.
            Vector3 localPos = localPos1 * weight1 + localPos2 * weight2
                + localPos3 * weight3 + localPos4 * weight4;//通过权重 转为世界坐标系下mesh顶点位置

            return localPos;
        }

        /// <summary>
        /// 将skin绑定到新的骨骼上
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="NewBone"></param>
        public void AutoBindSkinToBone(VirtualSkin obj, GameObject NewBone)
        {
            // A null target bone leaves the skin unchanged.
            if (NewBone == null) return;

            // Captured before ChangeToNewBones. These are old bone.localToWorld times old
            // bindpose, indexed like the old bones array that the mesh's boneWeights refer to.
            // After the swap that array is no longer on the renderer, so this step has to come
            // first.
            List<Matrix4x4> OldMatrixes = new List<Matrix4x4>();
            int x = 0;
            foreach (var bone in obj.virtualSkinRenderer.bones)
            {
                var bindpose = obj.virtualSkinRenderer.sharedMesh.bindposes[x];
                var orginalbindpose = bone.localToWorldMatrix * bindpose;

                OldMatrixes.Add(orginalbindpose);
                x++;
            }

            ChangeToNewBones(obj.virtualSkinRenderer, NewBone.transform);

            Stopwatch st = new Stopwatch();
            st.Start();
            BindPosForMeshVertex(obj.virtualSkinRenderer, NewBone.transform, OldMatrixes.ToArray());
            st.Stop();
            UnityEngine.Debug.Log("BindPosForMeshVertex:" + st.ElapsedMilliseconds);

            // Set on the VirtualSkin only after the mesh has been rebuilt.
            obj.RootBone = NewBone;
        }


        /// <summary>
        /// Turns a static MeshFilter mesh into a skinned mesh that follows the bones of skinToBind:
        /// each static vertex copies the BoneWeight of the nearest vertex of the skinned mesh in
        /// its current pose. The result sits on a new GameObject placed at meshf's position and
        /// rotation; scale is not copied. The returned renderer uses skinToBind's bones array and
        /// meshf's materials.
        /// </summary>
        public SkinnedMeshRenderer AutoBindStaticMeshToBone(MeshFilter meshf, SkinnedMeshRenderer skinToBind)
        {
            ///创建一个骨骼控制器
            GameObject skinmesh = new GameObject();
            skinmesh.transform.position = meshf.transform.position;
            skinmesh.transform.rotation = meshf.transform.rotation;

            SkinnedMeshRenderer renderer = skinmesh.AddComponent<SkinnedMeshRenderer>();
 
            var bone = skinToBind.bones;
            renderer.bones = bone;

            // The first bone of skinToBind becomes the root bone.
            renderer.rootBone = bone[0];

            /////将面片的顶点位置转换到world空间
            var vertexCount = skinToBind.sharedMesh.vertexCount;
            Vector3[] vertexPositions = new Vector3[vertexCount];
            Vector3[] originVertexPositions = skinToBind.sharedMesh.vertices;
            BoneWeight[] boneWeights = skinToBind.sharedMesh.boneWeights;
            for (int i = 0; i < vertexCount; i++)
            {
                BoneWeight boneWeight = boneWeights[i];

                // Current world position of each skin vertex: the sum of weight times
                // (bone.localToWorld times bindpose) times v, skipping slots whose weight is zero.
                vertexPositions[i] =
                ((boneWeight.weight0 > 0) ? (skinToBind.bones[boneWeight.boneIndex0].localToWorldMatrix * skinToBind.sharedMesh.bindposes[boneWeight.boneIndex0]).MultiplyPoint3x4(originVertexPositions[i]) * boneWeight.weight0 : Vector3.zero) +
                ((boneWeight.weight1 > 0) ? (skinToBind.bones[boneWeight.boneIndex1].localToWorldMatrix * skinToBind.sharedMesh.bindposes[boneWeight.boneIndex1]).MultiplyPoint3x4(originVertexPositions[i]) * boneWeight.weight1 : Vector3.zero) +
                ((boneWeight.weight2 > 0) ? (skinToBind.bones[boneWeight.boneIndex2].localToWorldMatrix * skinToBind.sharedMesh.bindposes[boneWeight.boneIndex2]).MultiplyPoint3x4(originVertexPositions[i]) * boneWeight.weight2 : Vector3.zero) +
                ((boneWeight.weight3 > 0) ? (skinToBind.bones[boneWeight.boneIndex3].localToWorldMatrix * skinToBind.sharedMesh.bindposes[boneWeight.boneIndex3]).MultiplyPoint3x4(originVertexPositions[i]) * boneWeight.weight3 : Vector3.zero);
            }

            /////找到每个顶点所依附的骨骼和每个骨骼对应顶点的矩阵再world空间下的值，用于顶点重新分配骨骼数据
            Mesh newMesh = GameObject.Instantiate(meshf.mesh);
            // Brute-force nearest neighbour: every static vertex is compared with every skin
            // vertex, so the work grows with the product of the two vertex counts. minDis starts
            // at 99999999; if no distance falls below it, choice stays 0.
            var newVertexPositions = newMesh.vertices;
            BoneWeight[] newBoneWeights = new BoneWeight[newMesh.vertexCount];
            for (int i = 0; i < newMesh.vertexCount; i++)
            {
                Vector3 pInWorld = meshf.transform.localToWorldMatrix.MultiplyPoint3x4(newVertexPositions[i]);
                float minDis = 99999999;
                int choice = 0;
                for (int j = 0; j < vertexPositions.Length; j++)
                {
                    float dis = Vector3.Distance(vertexPositions[j], pInWorld);
                    if (dis < minDis)
                    {
                        minDis = dis;
                        choice = j;
                    }
                }
                // The whole BoneWeight is copied, so the new vertex uses the same bone indices;
                // they stay valid because renderer.bones is the same array as skinToBind.bones.
                newBoneWeights[i] = boneWeights[choice];
            }

            /////重构mesh数据并赋予面片
            Matrix4x4[] bindpose = new Matrix4x4[renderer.bones.Length];
            Transform[] bones = renderer.bones;
            for (int i = 0; i < renderer.bones.Length; i++)
            {
                // Uses Renderer.localToWorldMatrix of the new object, so at the current pose each
                // bone's localToWorld times its bind pose equals that renderer matrix.
                bindpose[i] = bones[i].worldToLocalMatrix * renderer.localToWorldMatrix;
            }

            ///以骨骼为单位将vertex从world空间转换到骨骼使用的Local空间

            Vector3[] newvertexPositions = new Vector3[meshf.mesh.vertexCount];
            var targetVertexPositions = meshf.mesh.vertices;
            for (int i = 0; i < meshf.mesh.vertexCount; i++)
            {
                // The skinning matrix is the weighted sum of all four bones' matrices; bones with
                // zero weight contribute nothing.
                Matrix4x4 boneMatrix = (
                                   CommonUtility.AddMatrix(CommonUtility.AddMatrix(CommonUtility.AddMatrix(newBoneWeights[i].weight0 > 0 ? CommonUtility.MultiplyFloat(bone[newBoneWeights[i].boneIndex0].localToWorldMatrix * bindpose[newBoneWeights[i].boneIndex0], newBoneWeights[i].weight0) : Matrix4x4.zero,
                                   newBoneWeights[i].weight1 > 0 ? CommonUtility.MultiplyFloat(bone[newBoneWeights[i].boneIndex1].localToWorldMatrix * bindpose[newBoneWeights[i].boneIndex1], newBoneWeights[i].weight1) : Matrix4x4.zero),
                                   newBoneWeights[i].weight2 > 0 ? CommonUtility.MultiplyFloat(bone[newBoneWeights[i].boneIndex2].localToWorldMatrix * bindpose[newBoneWeights[i].boneIndex2], newBoneWeights[i].weight2) : Matrix4x4.zero),
                                   newBoneWeights[i].weight3 > 0 ? CommonUtility.MultiplyFloat(bone[newBoneWeights[i].boneIndex3].localToWorldMatrix * bindpose[newBoneWeights[i].boneIndex3], newBoneWeights[i].weight3) : Matrix4x4.zero));

                // When the weights sum to one, boneMatrix at the current pose equals the
                // renderer's localToWorld. Inverting it therefore maps the static vertex's world
                // position into renderer-local space, which keeps the vertex where it was on the
                // static mesh.
                newvertexPositions[i] = (boneMatrix.inverse * meshf.transform.localToWorldMatrix).MultiplyPoint3x4(targetVertexPositions[i]);
            }

            newMesh.vertices = newvertexPositions;
            newMesh.bindposes = bindpose;
            newMesh.boneWeights = newBoneWeights;

            renderer.sharedMesh = newMesh;

            // Reads the materials from a MeshRenderer on meshf's GameObject; without one,
            // GetComponent returns null and this line throws.
            renderer.sharedMaterials = meshf.GetComponent<MeshRenderer>().sharedMaterials;
            return renderer;
        }


        /// <summary>
        /// Binds a static mesh to the combined bones of several skinned meshes. Their vertices,
        /// weights, bind poses and bones are joined in skinToBind order. The bone indices of
        /// vertices after the first skin are shifted by the bone counts of the skins before them,
        /// so that they index the joined arrays. The nearest-vertex lookup runs on a KDTree built
        /// over the posed skin vertices.
        /// </summary>
        public SkinnedMeshRenderer AutoBindStaticMeshToBone(MeshFilter meshf, SkinnedMeshRenderer[] skinToBind, Transform rootBone)
        {
            GameObject skinmesh = new GameObject();

            // Running totals of vertex counts. Example: skins with 100, 50 and 30 vertices give
            // [100, 150, 180], so vertex 120 lies in the second skin. skinToBind must be
            // non-empty, since intList[0] is read.
            List<int> vertexCountDivision = new List<int>();
            var intList = skinToBind.Select(x => x.sharedMesh.vertexCount).ToList();
            vertexCountDivision.Add(intList[0]);
            for (int i = 1; i < intList.Count(); i++)
                vertexCountDivision.Add(intList[i] + vertexCountDivision[i - 1]);

            var boneDivision = skinToBind.Select(x => x.bones.Length).ToList();

            SkinnedMeshRenderer renderer = skinmesh.AddComponent<SkinnedMeshRenderer>();

            // The offset arithmetic below treats bone, originVertexPositions, boneWeights and
            // bindposes as the per-skin lists joined in skinToBind order.
            var bone = CommonUtility.ConcatEachOther<Transform>(skinToBind.Select(x => x.bones.ToList())).ToArray();
            renderer.bones = bone;

            renderer.rootBone = rootBone;

            /////将面片的顶点位置转换到world空间
            int vertexCount = 0; ;
            foreach (var item in skinToBind)
                vertexCount += item.sharedMesh.vertexCount;

            Vector3[] vertexPositions = new Vector3[vertexCount]; //存放和bone 相关的所有顶点
            Vector3[] originVertexPositions = CommonUtility.ConcatEachOther<Vector3>(skinToBind.Select(x => x.sharedMesh.vertices.ToList())).ToArray();
            BoneWeight[] boneWeights = CommonUtility.ConcatEachOther<BoneWeight>(skinToBind.Select(x => x.sharedMesh.boneWeights.ToList())).ToArray();
            Matrix4x4[] bindposes = CommonUtility.ConcatEachOther<Matrix4x4>(skinToBind.Select(x => x.sharedMesh.bindposes.ToList())).ToArray();

            for (int i = 0; i < vertexCount; i++)
            {
                // Vertices of the first skin already index the start of the joined arrays and need
                // no offset.
                if (i < vertexCountDivision[0])
                {
                    BoneWeight boneWeight = boneWeights[i];

                    vertexPositions[i] =
                    ((boneWeight.weight0 > 0) ? (bone[boneWeight.boneIndex0].localToWorldMatrix * bindposes[boneWeight.boneIndex0]).MultiplyPoint3x4(originVertexPositions[i]) * boneWeight.weight0 : Vector3.zero) +
                    ((boneWeight.weight1 > 0) ? (bone[boneWeight.boneIndex1].localToWorldMatrix * bindposes[boneWeight.boneIndex1]).MultiplyPoint3x4(originVertexPositions[i]) * boneWeight.weight1 : Vector3.zero) +
                    ((boneWeight.weight2 > 0) ? (bone[boneWeight.boneIndex2].localToWorldMatrix * bindposes[boneWeight.boneIndex2]).MultiplyPoint3x4(originVertexPositions[i]) * boneWeight.weight2 : Vector3.zero) +
                    ((boneWeight.weight3 > 0) ? (bone[boneWeight.boneIndex3].localToWorldMatrix * bindposes[boneWeight.boneIndex3]).MultiplyPoint3x4(originVertexPositions[i]) * boneWeight.weight3 : Vector3.zero);
                }
                else
                {
                    // Scans all boundaries and keeps the last match, so a vertex exactly on a
                    // boundary such as 150 gets arrayIndex 1. Example with bone counts [20, 10, 8]
                    // and divisions [100, 150, 180]: vertex 120 gives arrayIndex 0 and boneOffset
                    // 20, and vertex 160 gives arrayIndex 1 and boneOffset 20 + 10 = 30.
                    int arrayIndex = -1;
                    for (int j = 1; j < vertexCountDivision.Count; j++)
                        if (i <= vertexCountDivision[j] && i >= vertexCountDivision[j - 1])
                            arrayIndex = j - 1;
                    int boneOffset = 0;
                    for (int j = arrayIndex; j >= 0; j--)
                        boneOffset += boneDivision[j];
                    BoneWeight boneWeight = boneWeights[i];
                    boneWeight.boneIndex0 += boneOffset;
                    boneWeight.boneIndex1 += boneOffset;
                    boneWeight.boneIndex2 += boneOffset;
                    boneWeight.boneIndex3 += boneOffset;
                    // Written back into the joined array, so the weights copied to static vertices
                    // below already carry global bone indices.
                    boneWeights[i] = boneWeight;

                    vertexPositions[i] =
                    ((boneWeight.weight0 > 0) ? (bone[boneWeight.boneIndex0].localToWorldMatrix * bindposes[boneWeight.boneIndex0]).MultiplyPoint3x4(originVertexPositions[i]) * boneWeight.weight0 : Vector3.zero) +
                    ((boneWeight.weight1 > 0) ? (bone[boneWeight.boneIndex1].localToWorldMatrix * bindposes[boneWeight.boneIndex1]).MultiplyPoint3x4(originVertexPositions[i]) * boneWeight.weight1 : Vector3.zero) +
                    ((boneWeight.weight2 > 0) ? (bone[boneWeight.boneIndex2].localToWorldMatrix * bindposes[boneWeight.boneIndex2]).MultiplyPoint3x4(originVertexPositions[i]) * boneWeight.weight2 : Vector3.zero) +
                    ((boneWeight.weight3 > 0) ? (bone[boneWeight.boneIndex3].localToWorldMatrix * bindposes[boneWeight.boneIndex3]).MultiplyPoint3x4(originVertexPositions[i]) * boneWeight.weight3 : Vector3.zero);

                }
            }

            /////找到每个顶点所依附的骨骼和每个骨骼对应顶点的矩阵再world空间下的值，用于顶点重新分配骨骼数据
            Mesh newMesh = GameObject.Instantiate(meshf.mesh);
          
            // Indexes the posed world positions of all skin vertices; each static vertex takes the
            // weight of the first index the query writes into choice.
            KDTree tree = new KDTree(vertexPositions, 32);
            KDQuery query = new KDQuery(2048);

          
            // The static vertices are moved to world space once, up front, so the tree and the
            // queries work in the same space.
            var newVertexPositions = newMesh.vertices.Select(x =>meshf.transform.TransformPoint(x)).ToArray();
            BoneWeight[] newBoneWeights = new BoneWeight[newMesh.vertexCount];
            for (int i = 0; i < newMesh.vertexCount; i++)
            {
                List<int> choice = new List<int>();
                query.ClosestPoint(tree, newVertexPositions[i], choice, null);

                newBoneWeights[i] = boneWeights[choice[0]];
            }

            /////重构mesh数据并赋予面片
            Matrix4x4[] originBindMatrixs = new Matrix4x4[renderer.bones.Length];
            Transform[] bones = renderer.bones;
            for (int i = 0; i < renderer.bones.Length; i++)
            {
                // skinmesh was created at the origin with no rotation, scale or parent, so
                // renderer.transform.localToWorldMatrix is the identity here and each bind pose is
                // just the bone's worldToLocalMatrix.
                originBindMatrixs[i] = bones[i].worldToLocalMatrix * renderer.transform.localToWorldMatrix;
            }

            ///以骨骼为单位将vertex从world空间转换到骨骼使用的Local空间

            Vector3[] newvertexPositions = new Vector3[meshf.mesh.vertexCount];
            for (int i = 0; i < meshf.mesh.vertexCount; i++)
            {
                // At the current pose, bone.localToWorld times its bind pose is the identity. With
                // weights summing to one, each stored vertex therefore equals its world position,
                // which matches the new renderer's identity transform.
                newvertexPositions[i] =
                    ((newBoneWeights[i].weight0 > 0) ? (renderer.bones[newBoneWeights[i].boneIndex0].localToWorldMatrix * originBindMatrixs[newBoneWeights[i].boneIndex0]).MultiplyPoint3x4(newVertexPositions[i]) * newBoneWeights[i].weight0 : Vector3.zero) +
                    ((newBoneWeights[i].weight1 > 0) ? (renderer.bones[newBoneWeights[i].boneIndex1].localToWorldMatrix * originBindMatrixs[newBoneWeights[i].boneIndex1]).MultiplyPoint3x4(newVertexPositions[i]) * newBoneWeights[i].weight1 : Vector3.zero) +
                    ((newBoneWeights[i].weight2 > 0) ? (renderer.bones[newBoneWeights[i].boneIndex2].localToWorldMatrix * originBindMatrixs[newBoneWeights[i].boneIndex2]).MultiplyPoint3x4(newVertexPositions[i]) * newBoneWeights[i].weight2 : Vector3.zero) +
                    ((newBoneWeights[i].weight3 > 0) ? (renderer.bones[newBoneWeights[i].boneIndex3].localToWorldMatrix * originBindMatrixs[newBoneWeights[i].boneIndex3]).MultiplyPoint3x4(newVertexPositions[i]) * newBoneWeights[i].weight3 : Vector3.zero);
            }


            newMesh.vertices = newvertexPositions;
            newMesh.bindposes = originBindMatrixs;
            newMesh.boneWeights = newBoneWeights;

            renderer.sharedMesh = newMesh;

            renderer.sharedMaterials = meshf.GetComponent<MeshRenderer>().sharedMaterials;

            

            return renderer;
        }

        /// <summary>
        /// Skins a static mesh directly to a given bone list, using inverse-square weights over the
        /// three nearest bones, on a new GameObject at meshf's position and rotation. A null bones
        /// array returns null. Otherwise it needs at least VERTEXBINDBONE_COUNT entries, and
        /// bones[0] becomes the root bone.
        /// </summary>
        public SkinnedMeshRenderer AutoBindStaticMeshToBone(MeshFilter meshf, Transform[] bones)
        {
            if (bones == null) return null;
            GameObject go = new GameObject();
            go.transform.position = meshf.transform.position;
            go.transform.rotation = meshf.transform.rotation;
            SkinnedMeshRenderer skinmeshf = go.AddComponent<SkinnedMeshRenderer>();
            skinmeshf.bones = bones;

            skinmeshf.rootBone = bones[0];
            skinmeshf.sharedMaterials = meshf.GetComponent<MeshRenderer>().sharedMaterials;

            Stopwatch st = new Stopwatch();
            st.Start();


            // Vertex positions here are meshf's local vertices moved to world space by meshf's
            // transform, with no skinning involved.
            Dictionary<int, List<VertexDistanceInfo>> VertexNearestBones = FindNearestBoneForMesh(meshf, bones);
            //根据顶点位置和模型骨骼位置确定权重表 传入相应的模型骨骼（静态模型不需要脚本就完成骨骼和顶点的绑定）
            BoneWeight[] newBoneWeight = new BoneWeight[meshf.mesh.vertexCount];
            for (int i = 0; i < meshf.mesh.vertexCount; i++)
            {
                BoneWeight boneWeight = GetBoneWeight(i, bones, VertexNearestBones[i]);
                newBoneWeight[i] = boneWeight;

            }
            st.Stop();
            UnityEngine.Debug.Log("loopvertexcount:" + st.ElapsedMilliseconds);
            st.Reset();

            st.Start();
            //根据权重和骨骼计算绑定频
            Mesh newmesh = GameObject.Instantiate(meshf.mesh);
            List<Matrix4x4> bindmatrix = new List<Matrix4x4>();
            for (int i = 0; i < skinmeshf.bones.Length; i++)
            {
                Matrix4x4 bindmatrix_;
                bindmatrix_ = default(Matrix4x4);
                bindmatrix_ = skinmeshf.bones[i].worldToLocalMatrix * skinmeshf.transform.localToWorldMatrix;// 通过骨骼的世界转换矩阵 即 骨骼的模型空间矩阵
                bindmatrix.Add(bindmatrix_);
            }
            newmesh.bindposes = bindmatrix.ToArray();
            newmesh.boneWeights = newBoneWeight;


            Vector3[] newVertexPositions = new Vector3[meshf.mesh.vertexCount];//计算mesh每个顶点的模型坐标
            for (int i = 0; i < meshf.mesh.vertexCount; i++)
            {
                // As in the single-mesh overload, the skinning matrix is the weighted sum of all
                // four bones' matrices; bones with zero weight contribute nothing.
                Matrix4x4 mesh = (
                                   CommonUtility.AddMatrix(CommonUtility.AddMatrix(CommonUtility.AddMatrix(newBoneWeight[i].weight0 > 0 ? CommonUtility.MultiplyFloat(bones[newBoneWeight[i].boneIndex0].localToWorldMatrix * bindmatrix[newBoneWeight[i].boneIndex0], newBoneWeight[i].weight0) : Matrix4x4.zero,
                                   newBoneWeight[i].weight1 > 0 ? CommonUtility.MultiplyFloat(bones[newBoneWeight[i].boneIndex1].localToWorldMatrix * bindmatrix[newBoneWeight[i].boneIndex1], newBoneWeight[i].weight1) : Matrix4x4.zero),
                                   newBoneWeight[i].weight2 > 0 ? CommonUtility.MultiplyFloat(bones[newBoneWeight[i].boneIndex2].localToWorldMatrix * bindmatrix[newBoneWeight[i].boneIndex2], newBoneWeight[i].weight2) : Matrix4x4.zero),
                                   newBoneWeight[i].weight3 > 0 ? CommonUtility.MultiplyFloat(bones[newBoneWeight[i].boneIndex3].localToWorldMatrix * bindmatrix[newBoneWeight[i].boneIndex3], newBoneWeight[i].weight3) : Matrix4x4.zero));

                // Inverting the blended matrix, which is the new object's localToWorld when the
                // weights sum to one, turns the static vertex's world position into the new
                // object's local space.
                newVertexPositions[i] = (mesh.inverse * meshf.transform.localToWorldMatrix).MultiplyPoint(meshf.mesh.vertices[i]);//通过权重计算骨骼影响下的顶点的位置

            }
            newmesh.vertices = newVertexPositions;

            st.Stop();
            UnityEngine.Debug.Log("BindPosForMeshVertex:" + st.ElapsedMilliseconds);

            skinmeshf.sharedMesh = newmesh;
            return skinmeshf;
        }



        /// <summary>
        /// 测试代码 显示一个点
        /// </summary>
        /// <param name="position"></param>
        /// <param name="otherName"></param>
        public void ShowPoint(Vector3 position, string otherName = "")
        {
            // Creates nothing when bflag is true; otherwise spawns a sphere primitive scaled to
            // 0.005 at the world position and named otherName.
            if (bflag)
            {
                return;
            }

            GameObject GO = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            GO.name = otherName;
            GO.transform.position = position;
            GO.transform.localScale = Vector3.one * 0.005f;
        }

        /// <summary>
        /// Static-mesh variant: positions come from meshf's transform alone. PosInWorld is a
        /// Vector4 built from a Vector3 with w = 0 and converted back to Vector3 for
        /// Vector3.Distance, which drops w.
        /// </summary>
        private Dictionary<int, List<VertexDistanceInfo>> FindNearestBoneForMesh(MeshFilter meshf, Transform[] bones)
        {
            Dictionary<int, List<VertexDistanceInfo>> NearestBones; //保存 顶点 和顶点关联的骨骼名和骨骼距离
            NearestBones = new Dictionary<int, List<VertexDistanceInfo>>();

            Vector3[] points = meshf.mesh.vertices;
            for (int i = 0; i < points.Length; i++)
            {
           

                Vector4 PosInWorld = meshf.transform.localToWorldMatrix.MultiplyPoint3x4(points[i]);

                List<VertexDistanceInfo> Veterxbindbones = new List<VertexDistanceInfo>();
                foreach (var bone in bones)
                {
                    VertexDistanceInfo tempInfo;
                    tempInfo = new VertexDistanceInfo();

                    tempInfo.BoneName = bone.name;
                    tempInfo.Distance = Vector3.Distance(PosInWorld, bone.transform.position);
                    Veterxbindbones.Add(tempInfo);
                }

                Veterxbindbones.Sort((a, b) =>
                {
                    if (a.Distance > b.Distance)
                        return 1;
                    if (a.Distance < b.Distance)
                        return -1;
                    return 0;
                });

                List<VertexDistanceInfo> temp = new List<VertexDistanceInfo>();
                // Same precondition as the skinned variant: bones needs at least
                // VERTEXBINDBONE_COUNT entries.
                for (int x = 0; x < VERTEXBINDBONE_COUNT; x++)
                {
                    temp.Add(Veterxbindbones[x]);
                }
                NearestBones.Add(i, temp);
            }
            return NearestBones;
        }


        /// <summary>
        /// The build order is fixed: InitVirtualBones on the bone mesh first, then every skin is
        /// bound with -1, then a single Refresh after all the bindings.
        /// </summary>
        public VirtualBoneSystem BuildVirtualBoneSystem_Vertex(List<VirtualSkin> VirtualSkin, SkinnedMeshRenderer virtualBoneMesh)
        {
            //传入需要动态绑定的目标mesh
            Stopwatch st = new Stopwatch();
            st.Start();
            //创建virtualsystem
            VirtualBoneSystem temp = new VirtualBoneSystem();
            //初始化virtual bones（原始骨骼）
            temp.InitVirtualBones(virtualBoneMesh);
            //绑定所有目标mesh
            //bind all the tartget mesh
            foreach (var item in VirtualSkin)
            {
                temp.BindVirtualSkinToVirtualBone(item, -1);
            }

            //刷新整个系统
            //refresh it
            temp.Refresh();
            st.Stop();
            UnityEngine.Debug.Log("GenerateVirtualBone:" + st.ElapsedMilliseconds);

            return temp;
        }

        /// <summary>
        /// SubMesh[i] is passed together with VirtualSkin[i], so SubMesh needs at least as many
        /// entries as VirtualSkin.
        /// </summary>
        public VirtualBoneSystem BuildVirtualBoneSystem_Vertex_SubMesh(List<VirtualSkin> VirtualSkin, SkinnedMeshRenderer virtualBoneMesh, int[] SubMesh)
        {
            Stopwatch st = new Stopwatch();
            st.Start();
            //创建virtualsystem
            VirtualBoneSystem temp = new VirtualBoneSystem();
            //初始化virtual bones（原始骨骼）
            temp.InitVirtualBones_SubMesh(virtualBoneMesh);
            //绑定所有目标mesh
            //bind all the tartget mesh
            for (int i = 0; i < VirtualSkin.Count; i++)
            {
                temp.BindVirtualSkinToVirtualBone(VirtualSkin[i], SubMesh[i]);
            }

            //刷新整个系统
            //refresh it
            temp.Refresh();
            st.Stop();
            UnityEngine.Debug.Log("GenerateVirtualBone_SubMesh:" + st.ElapsedMilliseconds);

            return temp;
        
        }

        /// <summary>
        /// Replaces the init-and-bind steps with DeserialzeData on the cached data, then refreshes
        /// like the other builders.
        /// </summary>
        public VirtualBoneSystem BuildVirtualBoneSystem_Vertex_Cached(List<VirtualSkin> VirtualSkin, SkinnedMeshRenderer virtualBoneMesh,VirtualBoneSystemData cached)
        {
            //传入需要动态绑定的目标mesh
            Stopwatch st = new Stopwatch();
            st.Start();
            //创建virtualsystem
            VirtualBoneSystem temp = new VirtualBoneSystem();

            temp.DeserialzeData(cached, virtualBoneMesh,VirtualSkin);
            //刷新整个系统
            //refresh it
            temp.Refresh();
            st.Stop();
            UnityEngine.Debug.Log("GenerateVirtualBone:" + st.ElapsedMilliseconds);

            return temp;
        }


        /// <summary>
        /// Clears only the static reference; Unity objects made by earlier calls are left as they
        /// are, and the next singleton access creates a new instance.
        /// </summary>
        public void Destroy()
        {
            _singleton = null;
        }

        /// <summary>
        /// Pairs a bone, identified by name rather than index, with a vertex-to-bone distance;
        /// GetBoneWeight turns the name back into an index.
        /// </summary>
        struct VertexDistanceInfo
        {
            public string BoneName;//骨骼的名字
            public float Distance;// mesh顶点和骨骼之间的距离
        }



    }
}

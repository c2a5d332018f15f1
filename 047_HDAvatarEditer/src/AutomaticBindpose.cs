/*
 * Turns a static mesh into a skinned mesh by borrowing skinning from one or more existing
 * SkinnedMeshRenderers. ChangeStaicMeshToSkinMesh clones the static mesh and creates a GameObject
 * placed like the first skinned renderer. SetVertexBoneWeights moves the clone's vertices into
 * that renderer's local space, asks FindVertexIndexsFromFoot (a compute shader pass) for the
 * nearest skin vertex of each vertex, and copies that vertex's four bone weights. Bones are merged
 * by name into one new bone list, and a bind pose is appended each time a bone is added, so bones
 * and bind poses stay index-aligned.
 */
using System.Collections.Generic;
using UnityEngine;
using VertexIndexInfo = VirtualBoneSystem.VertexIndexInfo;

namespace HDAvatarEditer
{
    /// <summary>
    /// Holds StaticObj for DestroyStatic; the conversion helpers are static and need no instance,
    /// while CopyBones, returnSetVertexBoneWeights and DestroyStatic run on a component instance.
    /// </summary>
    public class AutomaticBindpose : MonoBehaviour
    {
        /// <summary>
        /// Copies local position, rotation and scale onto each target bone from every source bone
        /// with the same name. When several source bones share a name the last one wins, and target
        /// bones with no match keep their pose. The elements are Transforms, so the changes land on
        /// scene objects; the array itself is not replaced.
        /// </summary>
        void CopyBones(Transform[] Sourcebones, ref Transform[] targetBones)
        {
            for (int i = 0; i < targetBones.Length; i++)
            {
                for (int j = 0; j < Sourcebones.Length; j++)
                {
                    if (targetBones[i].name == Sourcebones[j].name)
                    {
                        targetBones[i].localPosition = Sourcebones[j].localPosition;
                        targetBones[i].localRotation = Sourcebones[j].localRotation;
                        targetBones[i].localScale = Sourcebones[j].localScale;
                    }
                }
            }
        }

        /// <summary>
        /// StaticMesh is changed in place: its vertices are replaced by positions in the space of
        /// SkinMeshRenders[0], and it receives bone weights, bind poses and uv2. SkinMeshRenders
        /// needs at least one entry, each with a sharedMesh whose boneWeights and bones are filled.
        /// NewBones comes back ordered by first use, so the bones of vertex 0's match come first.
        /// </summary>
        public static void SetVertexBoneWeights(ref Mesh StaticMesh, SkinnedMeshRenderer[] SkinMeshRenders
            , out List<Transform> NewBones, GameObject objforbind)
        {
            VertexIndexInfo[] vertexIndexInfo;
            Vector3[] vertexes;
            Vector3[][] SkinMeshVertexes = new Vector3[SkinMeshRenders.Length][];

            for (int i = 0; i < SkinMeshRenders.Length; i++)
            {
                Mesh reMesh = SkinMeshRenders[i].sharedMesh;
                SkinMeshVertexes[i] = reMesh.vertices;
            }

            // Vertices go from local to world through objforbind, then into the local space of
            // SkinMeshRenders[0]; the skin vertices are handed to the search untransformed, in
            // their own mesh space.
            ChangeVertexesToOtherModelSpace(StaticMesh.vertices, objforbind.transform.localToWorldMatrix, SkinMeshRenders[0].worldToLocalMatrix, out vertexes);
            FindVertexIndexsFromFoot(vertexes, SkinMeshVertexes, out vertexIndexInfo);
            BoneWeight[] boneWeights = new BoneWeight[StaticMesh.vertexCount];
            NewBones = new List<Transform>();
            List<Matrix4x4> bindPoses = new List<Matrix4x4>();
            Vector2[] customData2 = new Vector2[vertexes.Length];
            List<Color> colors = new List<Color>();
            for (int i = 0; i < boneWeights.Length; i++)
            {
                BoneWeight boneweight = new BoneWeight();
                // Skinindex names the skin mesh (skinIndex) and the vertex within it
                // (VertexIndexInSkin) that the search found nearest to vertex i.
                var Skinindex = vertexIndexInfo[i];
                int index0 = SkinMeshRenders[Skinindex.skinIndex].sharedMesh.boneWeights[Skinindex.VertexIndexInSkin].boneIndex0;
                string boneName0 = SkinMeshRenders[Skinindex.skinIndex].bones[index0].name;
                // Bone indices in the source BoneWeight refer to that renderer's bones array, so
                // the bone is identified by name and looked up in NewBones; the same bone name
                // coming from two renderers maps to one entry.
                int newBoneindex0 = FindBoneIndexInNewBones(boneName0, NewBones);
                float weight0 = SkinMeshRenders[Skinindex.skinIndex].sharedMesh.boneWeights[Skinindex.VertexIndexInSkin].weight0;
                // Example: if NewBones already holds 3 bones and this name is new,
                // AddBonesToBoneArr appends it and returns 3, and the source bind pose at index0
                // is appended as bindPoses[3]. Bone and bind pose must be added together, or later
                // indices would point at the wrong bind pose.
                if (newBoneindex0 == -1)
                {
                    newBoneindex0 = AddBonesToBoneArr(boneName0, SkinMeshRenders[Skinindex.skinIndex].bones, ref NewBones);
                    CaculateBindPose(index0, SkinMeshRenders[Skinindex.skinIndex].sharedMesh.bindposes, ref bindPoses);
                }

                //匹配bone1
                int index1 = SkinMeshRenders[Skinindex.skinIndex].sharedMesh.boneWeights[Skinindex.VertexIndexInSkin].boneIndex1;
                string boneName1 = SkinMeshRenders[Skinindex.skinIndex].bones[index1].name;
                int newBoneindex1 = FindBoneIndexInNewBones(boneName1, NewBones);
                float weight1 = SkinMeshRenders[Skinindex.skinIndex].sharedMesh.boneWeights[Skinindex.VertexIndexInSkin].weight1;
                if (newBoneindex1 == -1)
                {
                    newBoneindex1 = AddBonesToBoneArr(boneName1, SkinMeshRenders[Skinindex.skinIndex].bones, ref NewBones);
                    CaculateBindPose(index1, SkinMeshRenders[Skinindex.skinIndex].sharedMesh.bindposes, ref bindPoses);
                }
                //匹配bone2
                int index2 = SkinMeshRenders[Skinindex.skinIndex].sharedMesh.boneWeights[Skinindex.VertexIndexInSkin].boneIndex2;
                string boneName2 = SkinMeshRenders[Skinindex.skinIndex].bones[index2].name;
                int newBoneindex2 = FindBoneIndexInNewBones(boneName2, NewBones);
                float weight2 = SkinMeshRenders[Skinindex.skinIndex].sharedMesh.boneWeights[Skinindex.VertexIndexInSkin].weight2;
                if (newBoneindex2 == -1)
                {
                    newBoneindex2 = AddBonesToBoneArr(boneName2, SkinMeshRenders[Skinindex.skinIndex].bones, ref NewBones);
                    CaculateBindPose(index2, SkinMeshRenders[Skinindex.skinIndex].sharedMesh.bindposes, ref bindPoses);
                }
                //匹配bone3
                int index3 = SkinMeshRenders[Skinindex.skinIndex].sharedMesh.boneWeights[Skinindex.VertexIndexInSkin].boneIndex3;
                string boneName3 = SkinMeshRenders[Skinindex.skinIndex].bones[index3].name;
                int newBoneindex3 = FindBoneIndexInNewBones(boneName3, NewBones);
                float weight3 = SkinMeshRenders[Skinindex.skinIndex].sharedMesh.boneWeights[Skinindex.VertexIndexInSkin].weight3;
                if (newBoneindex3 == -1)
                {
                    newBoneindex3 = AddBonesToBoneArr(boneName3, SkinMeshRenders[Skinindex.skinIndex].bones, ref NewBones);
                    CaculateBindPose(index3, SkinMeshRenders[Skinindex.skinIndex].sharedMesh.bindposes, ref bindPoses);
                }

                //如果骨骼绑定骨骼是-1 就说明新的骨骼集合里面没有找到该骨骼 需要向新骨骼集合里面添加骨骼 同时向 bindpose 集合里面添加骨骼 
                //这时得到的index 抛弃 需要重新向新的集合里面匹配获得新的index

                // 重新填充 骨骼权重
                boneweight.boneIndex0 = newBoneindex0;
                boneweight.boneIndex1 = newBoneindex1;
                boneweight.boneIndex2 = newBoneindex2;
                boneweight.boneIndex3 = newBoneindex3;
                // Weights are copied unchanged from the matched skin vertex, so they keep the
                // source's sum and order; only the bone indices are remapped.
                boneweight.weight0 = weight0;
                boneweight.weight1 = weight1;
                boneweight.weight2 = weight2;
                boneweight.weight3 = weight3;
                boneWeights[i] = boneweight;
            }

            // The new vertex array has the same count as before, so the per-vertex arrays below,
            // sized from vertexCount or vertexes.Length, match the mesh.
            StaticMesh.vertices = vertexes;
            StaticMesh.boneWeights = boneWeights;
            StaticMesh.bindposes = bindPoses.ToArray();
            StaticMesh.colors = colors.ToArray();
            StaticMesh.uv2 = customData2;
        }

        /// <summary>
        /// Maps each point with two full matrix transforms (MultiplyPoint, so translation applies):
        /// first into world space, then into the target local space. Example: with
        /// ObjSpaceToWorldMatrix a translation by (0,1,0) and staticMatrix the identity, (1,0,0)
        /// becomes (1,1,0). The output keeps the input's length and order.
        /// </summary>
        public static void ChangeVertexesToOtherModelSpace(Vector3[] StaticVertexes, Matrix4x4 ObjSpaceToWorldMatrix,
            Matrix4x4 staticMatrix, out Vector3[] vertexes)
        {
            vertexes = new Vector3[StaticVertexes.Length];
            for (int i = 0; i < vertexes.Length; i++)
            {
                //绑定的obj 是  staticmesh的父节点 层级结构不改变直接使用父对象的转换矩阵
                Vector3 worldPos = ObjSpaceToWorldMatrix.MultiplyPoint(StaticVertexes[i]);

                vertexes[i] = staticMatrix.MultiplyPoint(worldPos);
            }
        }

        /// <summary>
        /// Linear search by name; returns the first match's index, or -1 when no bone has that
        /// name, which callers use as the signal to add the bone.
        /// </summary>
        public static int FindBoneIndexInNewBones(string BoneName, List<Transform> bones)
        {
            for (int i = 0; i < bones.Count; i++)
            {
                if (BoneName == bones[i].name)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Appends the first Transform in bones with the given name when it is not yet in
        /// targetBones and returns targetBones.Count - 1, its new index; when that Transform is
        /// already present it returns its existing index. Callers reach this only after
        /// FindBoneIndexInNewBones returned -1, so the append branch is the one taken there.
        /// </summary>
        public static int AddBonesToBoneArr(string bonename, Transform[] bones, ref List<Transform> targetBones)
        {
            foreach (var item in bones)
            {
                if (item.name == bonename)
                {
                    if (!targetBones.Contains(item))
                    {
                        targetBones.Add(item);
                    }
                    else
                    {
                        return targetBones.IndexOf(item);
                    }
                }
            }
            return targetBones.Count - 1;
        }

        /// <summary>
        /// Appends the bind pose even when an equal one is already present, so the list stays
        /// index-aligned with NewBones.
        /// </summary>
        public static void CaculateBindPose(int boneindex, Matrix4x4[] bindpose, ref List<Matrix4x4> targetbindpose)
        {
            // boneindex is the bone's index in the source renderer, which is also its index in
            // that mesh's bindposes.
            targetbindpose.Add(bindpose[boneindex]);
        }

        /// <summary>
        /// 将StaticMesh 变成和SkinMesh 匹配的SkinMesh
        /// 为StaticMesh的每个vertex找到最近的SkinMesh的vertex
        /// </summary>
        /// <param name="staticMeshObj">staticMeshObj 的顶点 transform</param>
        /// <param name="SkinmeshforCook">SkinmeshforCook 的顶点和骨骼权重数据 transform 最后的transform mesh 绑定的物体</param>
        /// <param name="Skinmesh">new game object </param>
        public static void ChangeStaicMeshToSkinMesh(GameObject staticMeshObj, SkinnedMeshRenderer[] SkinmeshforCook, out GameObject Skinmesh)
        {
            // The new object copies the parent and local position, rotation and scale of
            // SkinmeshforCook[0], so its local space is the same space SetVertexBoneWeights moves
            // the vertices into.
            Skinmesh = new GameObject();
            Skinmesh.transform.parent = SkinmeshforCook[0].transform.parent;
            Skinmesh.transform.localPosition = SkinmeshforCook[0].transform.localPosition;
            Skinmesh.transform.localRotation = SkinmeshforCook[0].transform.localRotation;
            Skinmesh.transform.localScale = SkinmeshforCook[0].transform.localScale;
            SkinnedMeshRenderer newSkin = Skinmesh.AddComponent<SkinnedMeshRenderer>();
            Mesh originMesh = staticMeshObj.GetComponentInChildren<MeshFilter>().sharedMesh;

            // The mesh is cloned with Instantiate so the static object's shared mesh, and anything
            // else using it, keeps its original vertices.
            Mesh cloneWorkd = Instantiate(originMesh);
            cloneWorkd.name = originMesh.name;


            List<Transform> newBones = new List<Transform>();

            SetVertexBoneWeights(ref cloneWorkd, SkinmeshforCook, out newBones, staticMeshObj);

            newSkin.bones = newBones.ToArray();
            // The root bone is the first bone added, that is, bone 0 of the skin vertex nearest
            // the static mesh's first vertex; newBones is non-empty whenever the mesh has a
            // vertex.
            newSkin.rootBone = newBones[0];
            // Materials come from the first MeshRenderer found under staticMeshObj, which can be
            // on a different child than the MeshFilter used above.
            newSkin.sharedMaterials = (staticMeshObj.GetComponentInChildren<MeshRenderer>()).sharedMaterials;
            newSkin.sharedMesh = cloneWorkd;
        }

        /// <summary>
        /// 为StaticMesh的每个顶点在所有SkinMesh的顶点中查找最近的顶点
        /// </summary>
        /// <param name="StaticMeshVertexes">staticMesh vertexes 顶点列表</param>
        /// <param name="SkinMeshVertexes"></param>
        /// <param name="VertexIndexes"></param>
        public static void FindVertexIndexsFromFoot(Vector3[] StaticMeshVertexes, Vector3[][] SkinMeshVertexes, out VertexIndexInfo[] VertexIndexes)
        {
            VertexIndexes = new VertexIndexInfo[StaticMeshVertexes.Length];
            // The skin meshes are flattened into one array for the GPU. Example: skins with 3 and
            // 2 vertices give a 5-element serachVertexes with skin 1's vertices at 3 and 4, and
            // indexVertexes = {3, 2}.
            int length = 0;
            foreach (var item in SkinMeshVertexes)
            {
                length += item.Length;
            }
            Vector3[] serachVertexes = new Vector3[length];
            // indexVertexes holds each skin's vertex count in concatenation order; with it a flat
            // position maps back to a skin and a local vertex index, the pair VertexIndexInfo
            // carries.
            int[] indexVertexes = new int[SkinMeshVertexes.Length];
            int count = 0;
            for (int i = 0; i < SkinMeshVertexes.Length; i++)
            {
                for (int j = 0; j < SkinMeshVertexes[i].Length; j++)
                {
                    int index = count + j;
                    serachVertexes[index] = SkinMeshVertexes[i][j];
                }
                indexVertexes[i] = SkinMeshVertexes[i].Length;
                count += indexVertexes[i];
            }

            // The shader is loaded from a Resources folder on each call; a missing asset makes
            // Resources.Load return null and FindKernel throw.
            ComputeShader computeShader = Resources.Load<ComputeShader>("HDAvatarPlugin/ComputerShader/FindNearstVertexCS");
            int kernelID = computeShader.FindKernel("CSMain");
            // Strides are in bytes: a Vector3 is three 4-byte floats, and each VertexIndexInfo is
            // read back as two 4-byte values.
            ComputeBuffer StaticMeshVertexBuffer = new ComputeBuffer(StaticMeshVertexes.Length, 3 * 4);
            ComputeBuffer searchVertexBuffer = new ComputeBuffer(serachVertexes.Length, 3 * 4);
            ComputeBuffer VertexInfoBuffer = new ComputeBuffer(VertexIndexes.Length, 4 * 2);
            ComputeBuffer indexVertexBuffer = new ComputeBuffer(indexVertexes.Length, 4);

            StaticMeshVertexBuffer.SetData(StaticMeshVertexes);
            searchVertexBuffer.SetData(serachVertexes);
            indexVertexBuffer.SetData(indexVertexes);
            computeShader.SetBuffer(kernelID, "OrginVertexes", StaticMeshVertexBuffer);
            computeShader.SetBuffer(kernelID, "SerachVertexes", searchVertexBuffer);
            computeShader.SetBuffer(kernelID, "VertexIndexes", VertexInfoBuffer);
            computeShader.SetBuffer(kernelID, "SkinCountIndex", indexVertexBuffer);
            computeShader.Dispatch(kernelID, 16, 8, 1);
            // GetData waits for the dispatch to finish before copying, so the buffers can be
            // released right after.
            VertexInfoBuffer.GetData(VertexIndexes);
            StaticMeshVertexBuffer.Release();
            searchVertexBuffer.Release();
            VertexInfoBuffer.Release();
            indexVertexBuffer.Release();
        }
        /// <summary>
        /// Runs the same nearest-vertex bone matching as SetVertexBoneWeights, but with the
        /// caller's matrix loc as the object-to-world transform and SkinMeshRenders[1] as the
        /// target space, so at least two renderers are needed. The mesh receives the weights passed
        /// in as MyBoneWeight, while the loop builds NewBones and the bind poses.
        /// MyShoesMeshFilter's shared mesh is changed in place.
        /// </summary>
        public void returnSetVertexBoneWeights
            (ref MeshFilter MyShoesMeshFilter, BoneWeight[] MyBoneWeight, Matrix4x4 loc
            , SkinnedMeshRenderer[] SkinMeshRenders, out List<Transform> NewBones)
        {
            VertexIndexInfo[] vertexIndexInfo;
            Vector3[] vertexes;
            Vector3[][] SkinMeshVertexes = new Vector3[SkinMeshRenders.Length][];

            for (int i = 0; i < SkinMeshRenders.Length; i++)
            {
                Mesh reMesh = SkinMeshRenders[i].sharedMesh;
                SkinMeshVertexes[i] = reMesh.vertices;
            }

            ChangeVertexesToOtherModelSpace(MyShoesMeshFilter.sharedMesh.vertices, loc
                , SkinMeshRenders[1].worldToLocalMatrix, out vertexes);
            FindVertexIndexsFromFoot(vertexes, SkinMeshVertexes, out vertexIndexInfo);

            BoneWeight[] boneWeights = new BoneWeight[MyShoesMeshFilter.sharedMesh.vertexCount];
            NewBones = new List<Transform>();
            List<Matrix4x4> bindPoses = new List<Matrix4x4>();

            for (int i = 0; i < boneWeights.Length; i++)
            {
                var Skinindex = vertexIndexInfo[i];

                //匹配bone0
                int index0 = SkinMeshRenders[Skinindex.skinIndex].sharedMesh.boneWeights[Skinindex.VertexIndexInSkin].boneIndex0;
                string boneName0 = SkinMeshRenders[Skinindex.skinIndex].bones[index0].name;
                int newBoneindex0 = FindBoneIndexInNewBones(boneName0, NewBones);
                if (newBoneindex0 == -1)
                {
                    newBoneindex0 = AddBonesToBoneArr(boneName0, SkinMeshRenders[Skinindex.skinIndex].bones, ref NewBones);
                    CaculateBindPose(index0, SkinMeshRenders[Skinindex.skinIndex].sharedMesh.bindposes, ref bindPoses);
                }

                //匹配bone1
                int index1 = SkinMeshRenders[Skinindex.skinIndex].sharedMesh.boneWeights[Skinindex.VertexIndexInSkin].boneIndex1;
                string boneName1 = SkinMeshRenders[Skinindex.skinIndex].bones[index1].name;
                int newBoneindex1 = FindBoneIndexInNewBones(boneName1, NewBones);
                if (newBoneindex1 == -1)
                {
                    newBoneindex1 = AddBonesToBoneArr(boneName1, SkinMeshRenders[Skinindex.skinIndex].bones, ref NewBones);
                    CaculateBindPose(index1, SkinMeshRenders[Skinindex.skinIndex].sharedMesh.bindposes, ref bindPoses);
                }

                //匹配bone2
                int index2 = SkinMeshRenders[Skinindex.skinIndex].sharedMesh.boneWeights[Skinindex.VertexIndexInSkin].boneIndex2;
                string boneName2 = SkinMeshRenders[Skinindex.skinIndex].bones[index2].name;
                int newBoneindex2 = FindBoneIndexInNewBones(boneName2, NewBones);
                if (newBoneindex2 == -1)
                {
                    newBoneindex2 = AddBonesToBoneArr(boneName2, SkinMeshRenders[Skinindex.skinIndex].bones, ref NewBones);
                    CaculateBindPose(index2, SkinMeshRenders[Skinindex.skinIndex].sharedMesh.bindposes, ref bindPoses);
                }

                //匹配bone3
                int index3 = SkinMeshRenders[Skinindex.skinIndex].sharedMesh.boneWeights[Skinindex.VertexIndexInSkin].boneIndex3;
                string boneName3 = SkinMeshRenders[Skinindex.skinIndex].bones[index3].name;
                int newBoneindex3 = FindBoneIndexInNewBones(boneName3, NewBones);
                if (newBoneindex3 == -1)
                {
                    newBoneindex3 = AddBonesToBoneArr(boneName3, SkinMeshRenders[Skinindex.skinIndex].bones, ref NewBones);
                    CaculateBindPose(index3, SkinMeshRenders[Skinindex.skinIndex].sharedMesh.bindposes, ref bindPoses);
                }
            }
            MyShoesMeshFilter.sharedMesh.vertices = vertexes;
            MyShoesMeshFilter.sharedMesh.boneWeights = MyBoneWeight;
            MyShoesMeshFilter.sharedMesh.bindposes = bindPoses.ToArray();
        }
        public GameObject[] StaticObj = null;
        /// <summary>
        /// Destroys each object in StaticObj with DestroyImmediate, which also works in edit mode;
        /// the array keeps its entries afterwards.
        /// </summary>
        public void DestroyStatic()
        {
            if (StaticObj != null)
            {
                for (int i = 0; i < StaticObj.Length; i++)
                {
                    DestroyImmediate(StaticObj[i]);
                }
            }
        }
    }
}

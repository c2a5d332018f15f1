/*
 * Rebuilds a character's body-part meshes and materials from loaded part data. Apply compares the
 * current body-part data with the ApplyDatas of the instance GetApplyInst returns
 * (CheckDataForApply) and destroys models that are no longer wanted (RemoveUnusedParts). It then
 * runs ApplyMesh for each remaining part. ApplyMesh merges subparts, adds morph and displacement
 * deltas to a copied mesh on the CPU or through compute shaders, skins the result with the role's
 * bone matrices, caches the geometry on the owner and assigns skin and cloth materials. Other
 * members remap a skin onto the role's skeleton and rebuild bind poses. Shared state lives on
 * Owner and in ApplyDatas.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using System.IO;
using System;
using System.Linq;
using CommonUtility;

namespace HDAvatarEditer
{
    /// <summary>
    /// Keeps no mesh data of its own besides ApplyDatas and the two option flags; everything else
    /// is read from and written to Owner and its AvatarRole.
    /// </summary>
    public class ApplyBodyParts : ApplyBase
    {
        /// <summary>
        /// Read only by RemoveUnusedParts and RemoveUnusedByParts: when false, the parts chosen for
        /// removal are still worked out, but no model is destroyed. The constructor overwrites this
        /// initializer, and its default argument is true.
        /// </summary>
        private bool isCleanOldParts = false; // whether clean the oldparts or not . default value is ture.
        /// <summary>
        /// When true, CheckDataForApply returns every current part and RemoveUnusedParts marks
        /// every previously applied part for removal. When false, only new or changed parts are
        /// rebuilt, and only parts missing from the new data are removed.
        /// </summary>
        private bool isApplyAll = false; // whether combine all this bodyparts with last time selected part. default value is false . if true,combine with all. else combine with this time && last time 's selects
        /// <summary>
        /// The base constructor receives the character; both flags are then fixed for the lifetime
        /// of this instance.
        /// </summary>
        public ApplyBodyParts(CharacterBase C , bool bCleanOldParts = true , bool bApplyAll = false) :base(C)
        {
            isCleanOldParts = bCleanOldParts;
            isApplyAll = bApplyAll;
        }
        //我们这次Apply的数据，格式和Owner的bodypartdatas一样，可以用于比较
        public LoadBodyPartResult?[] ApplyDatas = null;

        /// <summary>
        /// Groups a part name with per-vertex position, normal and tangent arrays.
        /// </summary>
        public struct MeshBaseVertexInfo
        {
            public string bodypart;
            public Vector3[] vertices;
            public Vector3[] normals;
            public Vector4[] tangents;
        }
        /// <summary>
        /// One weighted set of per-vertex offsets. Both paths add DeltaVecs[j] * persentage to
        /// element j, so weight 0.5 and offset (0,2,0) move a vertex by (0,1,0). DeltaVecs needs
        /// one entry per vertex of the target mesh.
        /// </summary>
        public struct DeltaVerticesInfo
        {
            public float persentage;
            public Vector3[] DeltaVecs;
        }


        /// <summary>
        /// Identifies this apply kind; GetApplyInst(Type) uses it to find the earlier instance of
        /// the same kind.
        /// </summary>
        public override ApplyType Type
        {
            get
            {
                return ApplyType.BodyPart;
            }
        }

        /// <summary>
        /// Leaves the role unchanged; parts are taken off through RemoveTargetApply.
        /// </summary>
        public override void RemoveApply()
        {

        }

        /// <summary>
        /// Builds one body part. It returns false without touching the role when the model has no
        /// SkinnedMeshRenderer or mesh. Otherwise it makes a new renderer copy, computes final
        /// vertices and normals, registers the copy with AvatarRole, assigns materials and blend
        /// shapes, and fills newpart. BodypartType is the key for every delta lookup and the cache
        /// name.
        /// </summary>
        protected bool ApplyMesh(CharacterBase C , string BodypartType , LoadBodyPartResult partResult , out RolePartObj newpart)//修改，只针对身体部位
        {
            // newpart is an out parameter, so it must be assigned on every path; the false returns
            // hand back this empty object.
            newpart = new RolePartObj();
            //2016-8-11 16:25:32修改，合并子部位
            List<LoadSubpartResult> subparts = partResult.SubPartsForCombine;
            // Apart from having its local position reset, the source model is only read from here;
            // all edits go to copies.
            RolePartObj modelInfo = partResult.part;
            
            //先找出对应身体部位的模型，然后根据骨架找到对应的根骨架，然后拷贝到对应的模型
            SkinnedMeshRenderer PartSkin = null;

            // 重置模型或部件的变换，以让模型刚好对应人物骨架，进行骨骼绑点计算
            modelInfo.model.transform.localPosition = Vector3.zero;
            GameObject orginSkinobj = modelInfo.model;
            // Only the first SkinnedMeshRenderer found under the model is used.
            SkinnedMeshRenderer newSkin = orginSkinobj.GetComponentInChildren<SkinnedMeshRenderer>();
            if (newSkin == null)
            {
                Debug.Log("the skinrender is null!");
                return false;
            }
            else 
            if (newSkin.sharedMesh == null)
            {
                Debug.Log("the skinrender.sharedMesh is null!");
                GameObject model = GameObject.Instantiate(modelInfo.model);
                model.name = "testhead";
                return false;
            }
            else
            {

                // 进行子部位合并，在合并之前需要使用骨骼绑点进行换算
                if (subparts != null && subparts.Count > 0)
                {
                    // With subparts, CombineSubSkin merges them into a new renderer built from a
                    // clone of the model, so PartSkin never refers to the source model's renderer.
                    PartSkin = CombineSubSkin(modelInfo.model, subparts);
                }
                else
                {
                    //2018年2月8日10:38:46 .修改，Instantiate完，name不同步
                    PartSkin = GameObject.Instantiate(newSkin);
                    // Instantiating a component clones its whole GameObject and appends "(Clone)"
                    // to the name; this line gives the copy the source renderer's name again.
                    PartSkin.name = newSkin.name;
                }
                     
                // 得到差值模型的顶点数据：
                List<DeltaVerticesInfo> VerticeInfos = new List<DeltaVerticesInfo>();
                // Vertex and normal deltas are collected separately. One source can feed one list
                // and not the other when only one of its arrays matches the vertex count.
                List<DeltaVerticesInfo> NormalsInfos = new List<DeltaVerticesInfo>();
                // 先开始计算旧顶点和法线和新模型顶点和法线在相同的空间下的值
                Mesh Apply_Mesh = GameObject.Instantiate(PartSkin.sharedMesh);
                Vector3[] OriginVertices = Apply_Mesh.vertices;
                Vector3[] originNormals = Apply_Mesh.normals;

                // Modifier-shape morphs are baked in at full weight, with no percentage, before
                // anything else. A morph is used only when its array length equals the mesh vertex
                // count.
                if (partResult.MorphForModifierShape != null && partResult.MorphForModifierShape.Count > 0)
                {
                    foreach (var mbs in partResult.MorphForModifierShape)
                    {
                        var vs = mbs.deltVerts;
                        var ns = mbs.deltNormals;
                        var ts = mbs.deltTangents;
                        if (vs != null && vs.Length == Apply_Mesh.vertexCount)
                        {
                            for(int index = vs.Length , j = 0;j < index; ++ j)
                                OriginVertices[j] += vs[j];
                        }
                        if (ns != null && ns.Length == Apply_Mesh.vertexCount)
                        {
                            for(int index = ns.Length , j = 0;j < index; ++j)
                                originNormals[j] += ns[j];
                        }
                    }
                }
                    // Writing back here makes the modifier shapes part of the base geometry that
                    // is cached below and that later deltas are added to.
                    Apply_Mesh.vertices = OriginVertices;
                    Apply_Mesh.normals = originNormals;
                
                // Looks for the first body part whose ReletiveInfo names this part type. When one
                // is found, its bone weights replace the mesh's own, but only if both counts are
                // equal; otherwise a warning is logged and the mesh's own weights stay.
                LoadBodyPartResult? realFlagResult = Owner.Data.BodyPartDatas.Datas.ToList().Find(p =>
                {
                    return p != null && p.Value.ReletiveInfo != null && p.Value.ReletiveInfo.Value.ReletivePartName.Equals(BodypartType, StringComparison.Ordinal);
                });
                if (realFlagResult != null && realFlagResult != null)
                {
                    if (Apply_Mesh.boneWeights.Length == realFlagResult.Value.ReletiveInfo.Value.BWeights.Count)
                    {
                        Apply_Mesh.boneWeights = realFlagResult.Value.ReletiveInfo.Value.BWeights.ToArray();
                    }else
                    {
                        Debug.LogWarningFormat("the boneweight is not equal to currentbodyboneweight!!! currentbwcount: {0}  RealtiveBweightCount: {1}", Apply_Mesh.boneWeights.Length, realFlagResult.Value.ReletiveInfo.Value.BWeights.Count);
                    }
                }
                // 在置顶顶点和法线之后，再把Apply的实际顶点缓存在Data中， 用于刷新。

                CacheMeshInfo cache = new CacheMeshInfo();
                // The cache entry is keyed by part type. It is written after the modifier shapes
                // and relative weights but before displacement maps, morphs and bone skinning, so
                // it holds the unposed base geometry.
                cache.Name = BodypartType; //待确定， 暂时使用部位名称
                cache.PartName = BodypartType; //说明： 这个缓存的 Mesh 是纯几何体，不含有任何绑点和Bs信息， Apply的时候，只需要从此取出顶点数据和法线数据，再设置到Mesh实际用到的bindposes即可
                List<Vector3> vertices = new List<Vector3>();
                Apply_Mesh.GetVertices(vertices);
                cache.SetVertices(vertices);
                List<Vector3> normals = new List<Vector3>();
                Apply_Mesh.GetNormals(normals);
                cache.SetNormal(normals);
                List<Vector4> tangents = new List<Vector4>();
                Apply_Mesh.GetTangents(tangents);
                cache.SetTangents(tangents);
                cache.VertexCount = Apply_Mesh.vertexCount;
                // A separate array is built here, so later changes to Apply_Mesh's weights do not
                // reach the cache entry.
                cache.BoneWeights = new List<BoneWeight>(Apply_Mesh.boneWeights).ToArray();
                cache.SetBindPoses(Apply_Mesh.bindposes);
                // ModelName records the source model's name, which is also the name used below to
                // look up displacement data for this part.
                cache.ModelName = modelInfo.model.name;

                // 先把骨骼内容拷贝下来
                List<string> Bonenames = new List<string>();
                // Bone names come from PartSkin, not from the source renderer, so after a subpart
                // merge they follow the merged bone list. Null or unnamed bones are left out, so
                // BoneNames can be shorter than the bone array.
                Transform[] Bones = PartSkin.bones;
                foreach (var bone in Bones)
                {
                    if (bone == null || string.IsNullOrEmpty(bone.name))
                        continue;
                    Bonenames.Add(bone.name);
                }
                cache.BoneNames = Bonenames.ToArray();

                // 更新缓存的模型数据，并下次存盘
                Owner.Data.CombineBodyPartDatas.UpdateData(cache);
                // Holds the vertex count of PartSkin's shared mesh. It equals Apply_Mesh's count,
                // because Apply_Mesh was instantiated from that mesh and only its contents were
                // replaced.
                int newBoneMatrixcount = PartSkin.sharedMesh.vertexCount; //拿到原模型的顶点数
                //检测每一个deltaBodyPartData 检测deltadata 的顶点数量
                //先判断模型在差值模型表中是否存在，然后把顶点和法线计算出来；
              foreach (var deltaBodypartdata in C.Data.CombineDmapDatas.Datas)
                {
                    if (deltaBodypartdata == null)
                        continue;
                    // Each displacement-map entry is asked for data that matches both this part
                    // type and the source model name. Entries with no match are skipped, and an
                    // entry's Value becomes the weight of its deltas.
                    var deltaVerticesInfo = deltaBodypartdata.Value.GetVerticesInfoByName(BodypartType,modelInfo.model.name);
                    if (deltaVerticesInfo == null)
                        continue;
                    Vector3[] verticesInfo = deltaVerticesInfo.Value.vertices;
                    // A vertex delta set is used only when it is non-empty and has exactly one
                    // offset per mesh vertex; with 3000 vertices, a 2999-entry array is dropped
                    // without a warning.
                    if (verticesInfo != null && verticesInfo.Length > 0 && newBoneMatrixcount == verticesInfo.Length)
                    {
                        List<Vector3> testTempVertices = new List<Vector3>();
                        testTempVertices.AddRange(verticesInfo);
                        DeltaVerticesInfo vInfo = new DeltaVerticesInfo();
                        vInfo.DeltaVecs = testTempVertices.ToArray();
						vInfo.persentage = deltaBodypartdata.Value.Value;
                        VerticeInfos.Add(vInfo);
                    }

                    Vector3[] normalsInfo = deltaVerticesInfo.Value.normals;
                    // Normal deltas follow the same length rule, independently of the vertex
                    // deltas from the same entry.
                    if (normalsInfo != null && normalsInfo.Length > 0 && newBoneMatrixcount == normalsInfo.Length)
                    {
                        List<Vector3> testTempNormals = new List<Vector3>();
                        testTempNormals.AddRange(normalsInfo);
                        if (normalsInfo.Length != PartSkin.sharedMesh.vertexCount)
                            continue;
                        DeltaVerticesInfo nInfo  =new DeltaVerticesInfo();
                        nInfo.DeltaVecs = testTempNormals.ToArray();
                        nInfo.persentage = deltaBodypartdata.Value.Value;
                        NormalsInfos.Add(nInfo);
                    }
                  
                }

                // Morph data are applied only to parts whose style descriptor sets isAcceptMorph;
                // a missing descriptor skips all morphs.
                var combineModeldatas = C.AvatarRole.GetPartDescriptor(BodypartType);
                if (combineModeldatas != null && combineModeldatas != null)
                {
                    if (combineModeldatas.Value.isAcceptMorph)
                    {
                        foreach (var morphData in C.Data.CombineMorphdatas.Datas)
                        {
                            // A morph is skipped with a warning when it is null or its vertex
                            // delta count differs from the mesh vertex count. Its normal deltas
                            // are taken as they are, with the same MorphValue weight.
                            if (!(morphData != null && morphData.Value.BSInfo.deltVerts != null && PartSkin.sharedMesh.vertexCount == morphData.Value.BSInfo.deltVerts.Length))
                            {
                                Debug.LogWarningFormat("[ApplyMesh] morph 条件不符合 {0} ", morphData != null ? morphData.Value.Name : "null");
                                continue;
                            }
                            List<Vector3> tempvec = new List<Vector3>();
                            tempvec.AddRange(morphData.Value.BSInfo.deltVerts);

                            List<Vector3> tempnorm = new List<Vector3>();
                            tempnorm.AddRange(morphData.Value.BSInfo.deltNormals);
                            DeltaVerticesInfo dInfo = new DeltaVerticesInfo();
                            dInfo.persentage = morphData.Value.MorphValue;
                            dInfo.DeltaVecs = tempvec.ToArray();
                            VerticeInfos.Add(dInfo);
                            DeltaVerticesInfo dsInfo = new DeltaVerticesInfo();
                            dsInfo.DeltaVecs = tempnorm.ToArray();
                            dsInfo.persentage = morphData.Value.MorphValue;
                            NormalsInfos.Add(dsInfo);
                        }
                    }
                }
                
                //Determine whether to use gpu to caclute new vertexes and normals
                //use the new vertices to caculate newvertexes' position struct. and then combine with position info;
                Vector3[] currentVertices = Apply_Mesh.vertices;
                // Both arrays hold the modifier-adjusted base geometry written back above; the
                // weighted deltas are added on top of it.
                Vector3[] currentNormals = Apply_Mesh.normals;

                //caculate the vertices data .
                Vector3[] finalVertices = null;
                Vector3[] finalNormal = null;
                // GlobalConfig.isEnableComputeShader picks the same path for vertices, normals and
                // the bone skinning step below. When an exception is thrown inside their dispatch
                // loop, the GPU helpers return the input arrays.
                if (GlobalConfig.isEnableComputeShader)
                {
                    CaculateMeshDeltaVerticesData_GPU(currentVertices, VerticeInfos, out finalVertices);
                    CaculateMeshNormals_GPU(currentNormals, NormalsInfos, out finalNormal);
                }
                else
                {
                    CaculateMeshDeltaVerticesData_CPU(currentVertices, VerticeInfos, out finalVertices);
                    CaculateMeshNormals_CPU(currentNormals, NormalsInfos, out finalNormal);
                }

                //2016年8月10日17:10:58添加，把谁apply了，记录到身体部位里面
                newpart.model = PartSkin.gameObject;
                // newpart points at the new renderer's GameObject and copies the identifying
                // fields of the source part, so the role holds the copy, not the loaded model.
                newpart.PartName = modelInfo.PartName;
                newpart.layer = modelInfo.layer;
                newpart.pType = modelInfo.pType;
                newpart.SubPartName = modelInfo.SubPartName;
                // Decides which of the two stored bind poses CaculateAllBonesMatrixes reads for
                // every bone of this part.
                newpart.isinflueceByModelBone = IsInflueceByModelBone(newpart.PartName);
                
                // The role is updated before the skinning step; bone data for skinning is fetched
                // by bone name through Owner.AvatarRole.QueryBoneInfo.
                C.AvatarRole.AddSkinPartToRole(newpart);
                C.AvatarRole.SetMeshBindPose(Apply_Mesh, Bones);
                C.AvatarRole.AttachBones(PartSkin);
                //produce resultvertexes
                var boneWeight = Apply_Mesh.boneWeights;
                Vector3[] resultVertexes = null;
                if (!GlobalConfig.isEnableComputeShader)
                {
                    CaculateMeshByBone_CPU(Matrix4x4.identity, Bones, finalVertices, boneWeight,newpart.isinflueceByModelBone, out resultVertexes);
                }
                else
                {
                    CaculateMeshByBone_GPU(Matrix4x4.identity, Bones, finalVertices, boneWeight, newpart.isinflueceByModelBone, out resultVertexes);
                }

                //set the final vertices to skinmesh
                Apply_Mesh.vertices = resultVertexes;
                // Vertices now hold skinned positions, while the normals only carry the added
                // deltas and are not transformed by bones.
                Apply_Mesh.normals = finalNormal;
                // Only now does PartSkin receive the edited copy; until this line it still renders
                // the mesh it was cloned or merged with.
                PartSkin.sharedMesh = Apply_Mesh;
                 // partguid is passed as the part-model name, which the cloth colouring code
                 // compares with the partguid values in BodyPartDatas.
                 ApplyMaterials(C.CharacterStyle, PartSkin.gameObject, BodypartType, partResult.partguid);
                List<BlendShapeData> Shapes = null;
                // Extra blend shapes stored for this part type are added to the role after the
                // mesh swap.
                if (Owner.ExtraBSInfos.TryGetValue(BodypartType, out Shapes))
                {
                    Owner.AddBlendShapeToRole(BodypartType, Shapes);
                }

                return true;
            }
        }

        /// <summary>
        /// 部位是否受模型骨骼影响。
        /// 判断的方法先简单的依赖ShoesBoneDatas是否为空。
        /// </summary>
        /// <param name="PartName"></param>
        /// <returns></returns>
        private bool IsInflueceByModelBone(string PartName)
        {
            // The result depends only on whether Owner.Data.ShoesBoneDatas exists. It is false
            // when that list exists, and true when Owner, its Data or the list is null.
            if (Owner!=null && Owner.Data != null &&
                Owner.Data.ShoesBoneDatas != null)
                return false;
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 获取各个骨骼的旋转矩阵数值，后续要使用根据他们两个的数值差值计算顶点数据
        /// </summary>
        /// <returns></returns>
        private BoneInfo[] GetBoneMatrixs(Transform[] bones)
        {
            // Builds one BoneInfo per bone, in the same order as bones, so index i of the result
            // pairs with bone index i in the mesh's bone weights.
            int bonecount = bones.Length;
            BoneInfo[] sourceBoneMatrixs = new BoneInfo[bonecount];
            for (int i = 0; i < bonecount; i++)
            {
                // bones[i] must not be null; its name is the only key passed to QueryBoneInfo.
                var BoneName = bones[i].name;
                var boneMI = Owner.AvatarRole.QueryBoneInfo(BoneName);
                if (boneMI == null || boneMI == null)
                {
                    Debug.Log("The Boneinfo is Empty!!");
                    continue;
                }
                // When a bone has no info, a Debug.Log message is written and its entry keeps the
                // default value.
                sourceBoneMatrixs[i] = boneMI.Value;
            }
            return sourceBoneMatrixs;
        }

        /// <summary>
        /// 计算顶点数据
        /// 将差值go作为刚性体叠加到 方法所考虑的网格上
        /// </summary>
        /// <param name="oldvertexes">原始顶点数据</param>
        /// <param name="deltavecs">顶点为置信息</param>
        /// <returns></returns>
        private void CaculateMeshDeltaVerticesData_CPU(Vector3[] oldvertexes, List<DeltaVerticesInfo> deltavecs , out Vector3[] finalveretexes)
        {
            // With no deltas the input array itself is returned, not a copy, so the caller then
            // holds the same array.
            if( deltavecs == null || deltavecs.Count == 0)
            {

                finalveretexes = oldvertexes;
                return;
            }
            // Works on a copy, so the input array stays unchanged when deltas exist.
            finalveretexes = new Vector3[oldvertexes.Length];

            for (int i = 0; i < finalveretexes.Length; i++)
            {
                finalveretexes[i] = oldvertexes[i];
            }


            foreach (var d in deltavecs)
            {

                // A delta set with the wrong length is skipped with a warning rather than partly
                // applied.
                if (d.DeltaVecs.Length != finalveretexes.Length)
                {
                    Debug.LogWarning("顶点不一致！：原始顶点：" + finalveretexes.Length + "差值顶点：" + d.DeltaVecs.Length);

                    continue;
                }

                //生成最终顶点
                for (int j = 0; j < (int)finalveretexes.Length; j++)
                {
                    // Deltas add up linearly. Two sets with weights 0.5 and 1 and offsets (0,2,0)
                    // and (1,0,0) move a vertex by (1,1,0).
                    finalveretexes[j] += d.DeltaVecs[j] * d.persentage;
                }
            }
        }


        /// <summary>
        /// Produces the same sums as the CPU path but sends at most 25 delta sets per compute
        /// dispatch. Each pass uploads the running result, adds its batch on the GPU and reads it
        /// back, so each pass builds on the one before. On an exception in the loop, the input
        /// vertex array is returned.
        /// </summary>
        private void CaculateMeshDeltaVerticesData_GPU(Vector3[] oldvertexes, List<DeltaVerticesInfo> deltavecs, out Vector3[] finalveretexes)
        {
            if (deltavecs == null || deltavecs.Count == 0)
            {
                finalveretexes = oldvertexes;
                return;
            }
            finalveretexes = new Vector3[oldvertexes.Length];
            // The shader asset is loaded from Resources by path on every call. A null result makes
            // FindKernel throw inside the try, which leads to the fallback.
            ComputeShader Caculatedeltacs = Resources.Load<ComputeShader>("HDAvatarPlugin/ComputerShader/CalculateVertexWithDmap");
            // 每组动画处理个数，确定最大的位移数据一次能不能在25个顶点数据以内
            int maxCDPC = 25;
            //每次能处理的DMAP 数据个数
            int MaxDmapcount = (deltavecs.Count > maxCDPC) ? maxCDPC : deltavecs.Count;
            //一共有多少个MaxDMapCount
            int PasstimePercomputer = (deltavecs.Count - 1) / MaxDmapcount + 1;
            //一共还有多少个位移向量数据需要做参与运算
            int RemaindDataCount = deltavecs.Count;
            //一次的数据量=MaxComputeCount* 点个数
            int onePassDatacount = oldvertexes.Length * MaxDmapcount;
            //准备参与运算的原始数组，这个数组的长度是确定的，后面用Array.clear 初始化
            Vector3[] AddedDataPerPass = new Vector3[onePassDatacount];
            // The pass count rounds up. 60 delta sets give MaxDmapcount 25 and (60 - 1) / 25 + 1 =
            // 3 passes, carrying 25, 25 and 10 sets. The batch arrays are sized for a full pass of
            // vertexCount * 25 offsets.
            Vector3[] finaldeltavecsdata = new Vector3[onePassDatacount];
            Vector3[] TempVertex = new Vector3[oldvertexes.Length];
            // TempVertex carries the running result between passes; it starts as a copy, so the
            // input array is not written.
            oldvertexes.CopyTo(TempVertex, 0);
            //顶点数据赋值
            ComputeBuffer _cbvertexes = new ComputeBuffer(oldvertexes.Length, sizeof(float) * 3);//顶点数据的buffer
            ComputeBuffer FinalVertexBuffer = new ComputeBuffer(oldvertexes.Length, sizeof(float) * 3);//最终结果数据的buffer
            ComputeBuffer DeltadataBuffer = new ComputeBuffer(AddedDataPerPass.Length, sizeof(float) * 3);
            // The weight buffer is sized for all delta sets, but each pass fills only its first
            // MaxDmapcount entries.
            ComputeBuffer DeltaPerstageBuffer = new ComputeBuffer(deltavecs.Count, sizeof(float));

            try
            {
                int k = Caculatedeltacs.FindKernel("CSMain");
                //创建DmapPerstage 数据
                for (int Pid = 0; Pid < PasstimePercomputer; Pid++)
                {
   
                    // On the last pass MaxDmapcount shrinks to what remains, 10 in the 60-set
                    // example. That also shrinks the weight array and the AddedVertexCount the
                    // kernel is given.
                    MaxDmapcount = (RemaindDataCount > MaxDmapcount) ? MaxDmapcount : RemaindDataCount;
                    RemaindDataCount = RemaindDataCount - MaxDmapcount;
                    //将数组内容清0
                    System.Array.Clear(AddedDataPerPass, 0, AddedDataPerPass.Length);
                    float[] Dmapweightdata = new float[MaxDmapcount];
                    //往数组填充内容！准备传递。
                    for (int DmapIndex = 0; DmapIndex < MaxDmapcount; DmapIndex++)
                    {
                        // Set indices advance by the fixed batch size maxCDPC, not by the
                        // shrinking MaxDmapcount, so pass 2 of 60 sets reads indices 50 to 59.
                        int id = Pid * maxCDPC + DmapIndex;
                        // Sets are packed back to back, set k starting at offset k * vertexCount.
                        // The cleared array leaves the unused slots of a short final pass at zero.
                        int temp = DmapIndex * deltavecs[id].DeltaVecs.Length;
                        System.Array.Copy(deltavecs[id].DeltaVecs, 0, AddedDataPerPass, temp, deltavecs[id].DeltaVecs.Length);
                    }
                    for (int index = 0; index < MaxDmapcount; index++)
                    {
                        Dmapweightdata[index] = deltavecs[Pid * maxCDPC + index].persentage;
                    }
                    // The running positions are uploaded on every pass, so this pass adds its
                    // deltas to the result of the earlier passes.
                    _cbvertexes.SetData(TempVertex);
                    List<float> distance = new List<float>();
                    DeltadataBuffer.SetData(AddedDataPerPass);
                    DeltaPerstageBuffer.SetData(Dmapweightdata.ToArray());
                    Caculatedeltacs.SetInt("AddedVertexCount", MaxDmapcount);
                    Caculatedeltacs.SetInt("CaclulateVertexCount", oldvertexes.Length);
                    //根据Finalvertex 的个数决定要不要产生
                    int threadid = finalveretexes.Length / 4096 + 1;
                    Caculatedeltacs.SetBuffer(k, "OldVertexbuffer", _cbvertexes);
                    Caculatedeltacs.SetBuffer(k, "AddedDeltaVecsBuffer", DeltadataBuffer);
                    Caculatedeltacs.SetBuffer(k, "FinalVertexBuffer", FinalVertexBuffer);
                    Caculatedeltacs.SetBuffer(k, "AddedVecsPersentageBuff", DeltaPerstageBuffer);
                    // Dispatches 16 groups in X and vertexCount / 4096 + 1 in Y, so 10000 vertices
                    // give 16 by 3 groups. How groups map to vertices is set by the kernel's
                    // thread layout.
                    Caculatedeltacs.Dispatch(k, 16, threadid, 1);
                    // Reading back into finalveretexes and copying into TempVertex makes the next
                    // pass start from this pass's output.
                    FinalVertexBuffer.GetData(finalveretexes);

                    Array.Copy(finalveretexes, TempVertex, finalveretexes.Length);
                }
            }
            catch (Exception e)
            {
                // A failure logs only the message and returns the input array; any partial results
                // from earlier passes are discarded.
                UnityEngine.Debug.Log(e.Message);
                finalveretexes = oldvertexes;
            }
            finally
            {
                // The buffers are released in finally, so they are freed on both the normal and
                // the exception path.
                _cbvertexes.Release();
                FinalVertexBuffer.Release();
                DeltadataBuffer.Release();
                DeltaPerstageBuffer.Release();
            }
        }
        /// <summary>
        /// Adds weighted normal deltas like the vertex path, then renormalises every normal. Unlike
        /// the vertex path it does not check lengths, so each delta set needs at least as many
        /// entries as there are normals.
        /// </summary>
        private void CaculateMeshNormals_CPU(Vector3[] originnormals, List<DeltaVerticesInfo> deltanormals , out Vector3[] newnormals)
        {
            if ( deltanormals == null || deltanormals.Count == 0)
            {
                // With no deltas the input is returned as it is, without renormalising.
                newnormals = originnormals;
                return;
            }
            newnormals = new Vector3[originnormals.Length];
            for (int i = 0; i < newnormals.Length; i++)
            {
                newnormals[i] = originnormals[i];
            }
            foreach (var d in deltanormals)
            {

                for (int j = 0; j < newnormals.Length; j++)
                {
                    newnormals[j] += d.DeltaVecs[j] * d.persentage;
                }
            }
            // Normalising once after all sums keeps the weighted blend: normal (0,1,0) plus delta
            // (1,0,0) at weight 1 gives (1,1,0), stored as about (0.707,0.707,0).
            for (int index = 0; index < newnormals.Length; index++)
            {
                newnormals[index] = newnormals[index].normalized;
            }
        }

        /// <summary>
        /// Batches normal deltas 25 at a time, like the vertex GPU path. The running normals are
        /// uploaded straight into FinalNormalBuffer, which the kernel reads and writes. No
        /// normalisation is done in this C# code.
        /// </summary>
        private void CaculateMeshNormals_GPU(Vector3[] originnormals, List<DeltaVerticesInfo> deltavecs ,out Vector3[] newnormals)
        {
            if (deltavecs == null || deltavecs.Count == 0)
            {
                newnormals = originnormals;
                return;
            }
            newnormals = new Vector3[originnormals.Length];
            // Shader loading and FindKernel run before the try block, so a failure there reaches
            // the caller instead of falling back.
            ComputeShader Caculatenormalscs = Resources.Load<ComputeShader>("HDAvatarPlugin/ComputerShader/CaculateNormal");
            int k = Caculatenormalscs.FindKernel("CSMain");
            // 每组动画处理个数，确定最大的位移数据一次能不能在25个顶点数据以内
            int maxCDPC = 25;
            //每次能处理的DMAP 数据个数
            int MaxDmapcount = (deltavecs.Count > maxCDPC) ? maxCDPC : deltavecs.Count;
            //一共有多少个MaxDMapCount
            int PasstimePercomputer = 0;
            PasstimePercomputer = (deltavecs.Count - 1) / MaxDmapcount + 1;
            //一共还有多少个位移向量数据需要做参与运算
            int RemaindDataCount = deltavecs.Count;
            //一次的数据量=MaxComputeCount* 点个数
            int onePassDatacount = originnormals.Length * MaxDmapcount;
            //准备参与运算的原始数组，这个数组的长度是确定的，后面用Array.clear 初始化
            Vector3[] AddedDataPerPass = new Vector3[onePassDatacount];

            Vector3[] TempNormal = new Vector3[originnormals.Length];
            TempNormal = originnormals;
            //顶点数据赋值
            ComputeBuffer AddedNormalBuffer = new ComputeBuffer(AddedDataPerPass.Length, sizeof(float) * 3);
             ComputeBuffer FinalNormalBuffer = new ComputeBuffer(originnormals.Length, sizeof(float) * 3);
            ComputeBuffer AddedNormalPerBuffer = new ComputeBuffer(deltavecs.Count, sizeof(float));
            try
            {
                //计算输出结果
                //首先用DMapcount 次来计算所有的新值
                for (int Pid = 0; Pid < PasstimePercomputer; Pid++)
                {
                    //将数组内容清0
                    System.Array.Clear(AddedDataPerPass, 0, AddedDataPerPass.Length);
                    // Batch size and index stepping follow the vertex path: indices are Pid * 25 +
                    // DmapIndex, and the last pass carries the remainder.
                    MaxDmapcount = (RemaindDataCount > MaxDmapcount) ? MaxDmapcount : RemaindDataCount;
                    RemaindDataCount = RemaindDataCount - MaxDmapcount;
                    float[] AddNormalPer = new float[MaxDmapcount];
                    //往数组填充内容！准备传递。
                    for (int DmapIndex = 0; DmapIndex < MaxDmapcount; DmapIndex++)
                    {
                        int id = Pid * maxCDPC + DmapIndex;
                        int temp = DmapIndex * deltavecs[id].DeltaVecs.Length;
                        System.Array.Copy(deltavecs[id].DeltaVecs, 0, AddedDataPerPass, temp, deltavecs[id].DeltaVecs.Length);
                        AddNormalPer[DmapIndex] = deltavecs[id].persentage;
                    }
                    // Seeding the output buffer with the running normals lets the kernel add this
                    // pass's deltas to the previous result.
                    FinalNormalBuffer.SetData(TempNormal);
                    AddedNormalPerBuffer.SetData(AddNormalPer.ToArray());
                    AddedNormalBuffer.SetData(AddedDataPerPass);
                    Caculatenormalscs.SetInt("CaclulateVertexCount", originnormals.Length);
                    Caculatenormalscs.SetInt("AddNormalCount", MaxDmapcount);
                    Caculatenormalscs.SetBuffer(k, "AddedNormalVecsBuff", AddedNormalBuffer);
                    Caculatenormalscs.SetBuffer(k, "FinalNormalBuff", FinalNormalBuffer);
                    Caculatenormalscs.SetBuffer(k, "AddNorPerstage", AddedNormalPerBuffer);
                    //根据Finalvertex 的个数决定要不要产生多少个线程
                    int threadid = newnormals.Length / 4096 + 1;
                    // Group counts are 16 by normalCount / 4096 + 1, as in the vertex path.
                    Caculatenormalscs.Dispatch(k, 16, threadid, 1);
                    FinalNormalBuffer.GetData(newnormals);
                    Array.Copy(newnormals, TempNormal, newnormals.Length);
                }
            }
            catch (Exception e)
            {
                // On failure the input normals are returned and only the message is logged.
                newnormals = originnormals;
                UnityEngine.Debug.Log(e.Message);
            }
            finally
            {
                AddedNormalBuffer.Release();
                FinalNormalBuffer.Release();
                AddedNormalPerBuffer.Release();
            }
        }

        // 骨骼绑点的计算实际上可以转移到GPU中去，取决于项目需求
        private void CaculateMeshByBone_CPU(Matrix4x4 MeshWorldToLocalM, Transform[] bones, Vector3[] originVertices, BoneWeight[] MeshBoneWeights,bool isUseAnimPose, out Vector3[] NewVertexes)
        {
            // CPU skinning: CaculateAllBonesMatrixes builds one matrix per bone, and
            // VertexProcessHelper.SkinVertex fills NewVertexes from the positions, weights and
            // matrices. isUseAnimPose chooses which stored bind pose each matrix uses.
            NewVertexes = new Vector3[originVertices.Length];
                List<Matrix4x4> allbones;
                CaculateAllBonesMatrixes(bones, isUseAnimPose, out allbones);
                VertexProcessHelper.SkinVertex(originVertices, MeshBoneWeights, allbones.ToArray(), ref NewVertexes);
        }

        /// <summary>
        /// Runs the same bone skinning on the GPU. The bone matrices are uploaded with
        /// MeshWorldToLocalM appended as one extra last matrix, the kernel is given that matrix's
        /// index, and the results come back in NewVertexes.
        /// </summary>
        private void CaculateMeshByBone_GPU(Matrix4x4 MeshWorldToLocalM, Transform[] bones, Vector3[] originVertices, BoneWeight[] MeshBoneWeights, bool isUseAnimPose,out Vector3[] NewVertexes)
        {
            NewVertexes = new Vector3[originVertices.Length];
            List<Matrix4x4> BonesMatrixInMesh;
            CaculateAllBonesMatrixes(bones,isUseAnimPose, out BonesMatrixInMesh);
            ComputeShader Caculatecs = Resources.Load<ComputeShader>("HDAvatarPlugin/ComputerShader/CaculateFinalVertex");
            int k = Caculatecs.FindKernel("CSMain");
            // Appending makes the mesh matrix's index equal to the bone count; for example, 60
            // bones give index 60, passed below as MeshmatrixIndex.
            BonesMatrixInMesh.Add(MeshWorldToLocalM);
            ComputeBuffer cbBoneMatrix = new ComputeBuffer(BonesMatrixInMesh.Count, sizeof(float) * 16);
            // Each weight record is sized for four floats and four ints, the size of a Unity
            // BoneWeight that SetData copies per vertex.
            ComputeBuffer _cbboneweight = new ComputeBuffer(originVertices.Length, sizeof(float) * 4 + sizeof(int) * 4);
            ComputeBuffer _cbOriginVertex = new ComputeBuffer(originVertices.Length, sizeof(float) * 3);
            ComputeBuffer _cbFinalvertex = new ComputeBuffer(originVertices.Length, sizeof(float) * 3);
            _cbOriginVertex.SetData(originVertices);
            cbBoneMatrix.SetData(BonesMatrixInMesh);
            _cbboneweight.SetData(MeshBoneWeights);
            Caculatecs.SetBuffer(k, "OldVertexbuffer", _cbOriginVertex);
            Caculatecs.SetBuffer(k, "FinalVertexBuffer", _cbFinalvertex);
            Caculatecs.SetBuffer(k, "BoneMatrixBuffer", cbBoneMatrix);
            Caculatecs.SetBuffer(k, "OldBindPosBuffer", _cbboneweight);
            Caculatecs.SetInt("MeshmatrixIndex", BonesMatrixInMesh.Count - 1);
            // Sized like the other kernels: 16 by vertexCount / 4096 + 1 groups.
            int vertexThreadCount = originVertices.Length / 4096 + 1;
            Caculatecs.Dispatch(k, 16, vertexThreadCount, 1);
            _cbFinalvertex.GetData(NewVertexes);
            // The buffers are released only after GetData has copied the results out.
            _cbOriginVertex.Release();
            _cbFinalvertex.Release();
            cbBoneMatrix.Release();
            _cbboneweight.Release();
        }

        /// <summary>
        /// Works out which previously applied parts are gone from FinalParts and, when
        /// isCleanOldParts is set, destroys their models on the role. The previous list is the
        /// ApplyDatas of the instance GetApplyInst returns, or the character's current body-part
        /// data when there is none.
        /// </summary>
        private void RemoveUnusedParts(CharacterBase C, LoadBodyPartResult?[] FinalParts)
        {
            IApply ia = C.GetApplyInst(this.Type);
            ApplyBodyParts applybodypart = ia == null ? null : ia as ApplyBodyParts;

            var orginPartList = new List<LoadBodyPartResult?>(applybodypart == null ? C.Data.BodyPartDatas.Datas : applybodypart.ApplyDatas);
            var finalpartlist = new List<LoadBodyPartResult?>(FinalParts);
            List<LoadBodyPartResult?> PartforRemove = new List<LoadBodyPartResult?>();
            //关联移除部件
            if (isApplyAll)
            {
                // With isApplyAll every previous part is removed, including parts that appear
                // again in FinalParts; Apply rebuilds those afterwards.
                PartforRemove = orginPartList;
            }
            else
            {
                // A previous part is kept only if some final part has the same partguid and
                // matching subparts.
                PartforRemove = orginPartList.FindAll(p => {

                    return !finalpartlist.Exists(fp => {

                       if(fp.Value.partguid == p.Value.partguid)
                            {
                            var fplist = (fp.Value.SubPartsForCombine as List<LoadSubpartResult>);
                            var plist = (p.Value.SubPartsForCombine as List<LoadSubpartResult>);

                            // Both lists null counts as a match, but null against an empty list
                            // does not, so GetSubpartinfo returning null or an empty list gives
                            // different results here.
                            if (fplist == null && plist == null)
                            {
                                return true;
                            }
                            else if (fplist != null && plist != null)
                            {
                                // Subpart lists are compared by model name and in one direction
                                // only: each subpart of the final part must exist in the previous
                                // part. Final {A,B} against previous {A,B,C} finds 2 of 2 and
                                // matches, while final {A,D} finds 1 of 2 and does not.
                                var nolist = fplist.FindAll(spart =>
                                {
                                    return plist.Exists(sp => sp.SubpartModel.name.Equals(spart.SubpartModel.name, StringComparison.Ordinal));
                                });
                                if (nolist == null || nolist.Count != fplist.Count)
                                {
                                    return false;
                                }else
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                return false;
                            }


                        }
                        else
                        {
                            return false;
                        }
                    });
                });
            }
            if (isCleanOldParts)
            {
                foreach (var p in PartforRemove)
                {
                    if (p == null || p == null)
                        continue;
                    // The model is found by GetPartName. Every ModelsInBody entry with that part
                    // name on layer 0 is dropped, and entries on other layers stay.
                    var partname = p.Value.part.GetPartName();
                    var model = C.AvatarRole.GetSkinModelByType(partname);
                    if (model != null)
                    {
                        // Object.Destroy is deferred to the end of the frame, unlike the
                        // DestroyImmediate used by RemoveUnusedByParts.
                        UnityEngine.Object.Destroy(model);
                        C.AvatarRole.ModelsInBody.RemoveAll(part => {
                            return part.PartName == partname && part.layer == 0;
                        });
                    }
                }

            }


        }

        /// <summary>
        /// Destroys the current layer-0 model of each listed part at once when isCleanOldParts is
        /// set. Unlike RemoveUnusedParts, it compares nothing and treats every listed part as one
        /// to replace or remove.
        /// </summary>
        private void RemoveUnusedByParts(CharacterBase C, LoadBodyPartResult?[] FinalParts)//修改，只移除最上层的部位
        {
            foreach (var p in FinalParts)
            {


                // The flag is checked for each element, so with isCleanOldParts false the loop
                // does nothing.
                if (isCleanOldParts)
                {
                    if (p == null || p == null)
                        continue;
                    var partname = p.Value.part.PartName;
                    var model = C.AvatarRole.GetSkinModelByType(partname);//修改，只取最上层的部位
                    if (model != null)
                    {
                        Debug.LogFormat("DestroyImmediate(model) {0} ", model.name);
                        // DestroyImmediate removes the model at once, so in RemoveTargetApply the
                        // old model is gone before ApplyMesh adds its replacement.
                        UnityEngine.Object.DestroyImmediate(model);
                        C.AvatarRole.ModelsInBody.RemoveAll(part => {
                            return part.PartName == partname && part.layer == 0;
                        });
                    }
                }
            }
        }
        /*
   *  v3.0.limited code
   */
      public LoadBodyPartResult?[] CheckDataForApply(CharacterBase C)
        {
            // Chooses which parts need a rebuild. It takes all current parts when there is no
            // earlier instance or isApplyAll is set. Otherwise it takes parts whose partguid is
            // new or whose configured subparts differ from those applied last time. Every returned
            // entry then gets SubPartsForCombine from GetSubpartinfo.
            var finalpartlist = new List<LoadBodyPartResult?>();
            //使用上一次的datas与当前的datas做对比，为了得到最后正确的datalist
            IApply thisapply = C.GetApplyInst(this.Type);
            ApplyBodyParts parts = thisapply == null ? null : thisapply as ApplyBodyParts;
            if (parts == null || isApplyAll)
            {
                finalpartlist = new List<LoadBodyPartResult?>(C.Data.BodyPartDatas.Datas);
            }
            else
            {
                // lastdatas comes from the earlier instance's ApplyDatas, which Apply fills with
                // the subpart lists used for combining.
                var lastdatas = new List<LoadBodyPartResult?>(parts.ApplyDatas);
                var cdatas = new List<LoadBodyPartResult?>(C.Data.BodyPartDatas.Datas);
                List<LoadBodyPartResult?> newpartdata = cdatas.FindAll(a =>
                {
                    // A partguid that was not present last time is always taken.
                    if (!lastdatas.Exists(lp => lp.Value.partguid.Equals(a.Value.partguid, StringComparison.Ordinal)))
                    {
                        return true;
                    }
                    else
                    {
                        // For a known partguid, the subparts now configured are compared with last
                        // time's. Both null means unchanged and one null means changed; otherwise
                        // the part is changed unless every configured subpart name appears in the
                        // last list.
                        var subpart = GetSubpartinfo(a.Value.part.PartName) as List<LoadSubpartResult>;
                        var lastdata = lastdatas.Find(lp => lp.Value.partguid.Equals(a.Value.partguid, StringComparison.Ordinal));
                        if (subpart == null & lastdata.Value.SubPartsForCombine == null)
                        {
                            return false;
                        }
                        else if (subpart != null && lastdata.Value.SubPartsForCombine != null)
                        {
                            var list = subpart.FindAll(spart =>
                            {
                                return lastdata.Value.SubPartsForCombine.Exists(sp => sp.SubpartModel.name == spart.SubpartModel.name);
                            });
                            // Configured {A,B} against last {A,B,C} finds 2 of 2 and counts as
                            // unchanged; configured {A,D} finds 1 of 2 and is taken.
                            if (list == null || list.Count != subpart.Count)
                            {
                                return true;
                            }else
                            {
                                return false;
                            }
                        }else
                        {
                            return true;
                        }
                        
                    }
                });

                {
                    //剔除上一次已应用且子部位未变化的旧数据
                    var faparrypartlist = newpartdata;
                    // This second filter drops entries whose own SubPartsForCombine are all found
                    // in last time's list, and keeps entries whose list is null or empty. It
                    // checks the list stored on the current data, not the configured list used
                    // above.
                    faparrypartlist.RemoveAll(part =>
                    {
                        if (lastdatas.Exists(lp => lp.Value.partguid.Equals(part.Value.partguid, StringComparison.Ordinal)))
                        {
                            var sublslist = part.Value.SubPartsForCombine as List<LoadSubpartResult>;
                            if (sublslist == null || sublslist.Count == 0)
                                return false;
                            bool canRemove = false;
                            var lastdata = lastdatas.Find(lp => lp.Value.partguid.Equals(part.Value.partguid, StringComparison.Ordinal));
                            foreach (var item in sublslist)
                            {
                                // A single subpart missing from the last list keeps the entry;
                                // canRemove stays true only when every subpart was found.
                                if (lastdata.Value.SubPartsForCombine != null && lastdata.Value.SubPartsForCombine.Exists(lpsp => lpsp.SubpartModel.name.Equals(item.SubpartModel.name, StringComparison.Ordinal)))
                                {
                                    canRemove = true;
                                }
                                else
                                {
                                    canRemove = false;
                                    break;
                                }
                            }
                            return canRemove;
                        }
                        else
                        {
                            return false;
                        }
                    });

                    finalpartlist = newpartdata;
                }
            }
            //把subparts 插入进去
            for (int i = 0; i < finalpartlist.Count; i++)
            {
                // Each entry's SubPartsForCombine is replaced with the configured subparts. The
                // modified copy is written back because LoadBodyPartResult is a struct held in a
                // nullable.
                var subpart = GetSubpartinfo(finalpartlist[i].Value.part.PartName) as List<LoadSubpartResult>;
                var finalpart = finalpartlist[i].Value;
                finalpart.SubPartsForCombine = subpart;
                finalpartlist[i] = finalpart;
            }

            return finalpartlist.ToArray();
        }
        public override void Apply(Action callback)
        {
            // Runs one full apply: take the current data, choose parts to rebuild, drop unwanted
            // old models, rebuild meshes, register them and hand this instance to the character.
            // The callback, when given, runs synchronously at the end.
            CharacterBase C = Owner;

            // ApplyDatas holds what Datas returns, and that value is assigned straight back to
            // Datas.
            ApplyDatas = C.Data.BodyPartDatas.Datas;
            C.Data.BodyPartDatas.Datas = ApplyDatas;
            // Runs before ApplyDatas gains subpart lists; the comparison uses the ApplyDatas of
            // whatever instance GetApplyInst returns.
            LoadBodyPartResult?[] FinalpartforDeal = CheckDataForApply(C);
           
            // Every entry must be non-null, because .Value is read without a check; each modified
            // struct copy is written back into the array.
            for (int i = 0; i < ApplyDatas.Length; i++)
            {
                var subpart = GetSubpartinfo(ApplyDatas[i].Value.part.PartName) as List<LoadSubpartResult>;
                var data = ApplyDatas[i].Value;
                data.SubPartsForCombine = subpart;
                ApplyDatas[i] = data;

            }
            //应用的时候去除不需要部件
            RemoveUnusedParts(C, ApplyDatas);

            List<RolePartObj> newparts = new List<RolePartObj>();
            // Parts whose loaded model is null are skipped, and a part whose ApplyMesh returns
            // false is left out of newparts.
            foreach (var p in FinalpartforDeal)
            {
                if (p.Value.part.model == null)
                    continue;
                RolePartObj newpart = new RolePartObj();
                // The part's Name becomes BodypartType, the key for relative weights, displacement
                // maps, morph descriptors and extra blend shapes.
                if (ApplyMesh(C, p.Value.Name, p.Value, out newpart))
                {
                    newparts.Add(newpart);
                }
            }

            // Each ApplyMesh call already added its part singly; here the parts are passed to the
            // role again, grouped by part name.
            AddPartsToRole(newparts);

            if (C.IsSupportEdit)
            {
                //加上数据处理
                //deal with  modify and delete
                C.UpdateApplyInst(this);
            }

            if (callback == null)
                return;
            callback();

        }

        /*
       *  V2.0.limited code
       */
        #region apply the target bodypart

        /// <summary>
        /// 获取对应模型部位、对应色彩系的材质球
        /// </summary>
        /// <param name="style">主题系</param>
        /// <param name="partmodel">加载好的模型部位</param>
        /// <param name="partType">模型部位名称</param>


        //material apply

        protected void ApplyMaterials(string style, GameObject partmodel, string partType, string partname)
        {

            // At least one cached material resource is needed; with none, neither skin nor cloth
            // materials are touched.
            if (Owner.CacheData.MatsReses == null || Owner.CacheData.MatsReses.Datas == null || Owner.CacheData.MatsReses.Datas.Length == 0)
            {
                Debug.Log("the material is null!!!");
                return;
            }
            else if (partmodel == null)
            {
                Debug.Log("the partmodel is null!!!");
                return;
            }
            else
            {
                // Skin materials are resolved and swapped in first, then cloth materials are
                // instanced and textured. SetClothTexIntoMaterial reads skin.sharedMaterials after
                // that swap.
                SkinnedMeshRenderer skin = partmodel.GetComponentInChildren<SkinnedMeshRenderer>();
                // 首先，确定一个领域内所用到的材质球，包括替身、皮肤、布料高光等四五种系统材质
                if (skin == null)
                {
                    return;
                }

                    // 1.先获取对应身体材质
                    List<Material> SkinMats = SetSkinMatAndTex(style, partType);
                    UpdateSkinMats(skin, SkinMats);
                SetClothTexIntoMaterial(style, skin, partType, partname);
                   
                
            }
        }
        /// <summary>
        /// 加载、本地化、赋值【皮肤/肤色】材质球（不赋值服装材质球）
        /// </summary>
        /// <param name="style"></param>
        /// <param name="PartName"></param>
        /// <returns></returns>
        private List<Material> SetSkinMatAndTex(string style, string PartName)
        {
            // Returns null when the part's descriptor is missing or does not accept skin
            // materials, or when no skin-material info matches the owner's RolePhysique.
            // UpdateSkinMats treats null as nothing to swap.
            var realtivePartInfo = Owner.AvatarRole.StyleConfig.QueryPartDescriptor(PartName);

            if (realtivePartInfo == null || !realtivePartInfo.Value.isAcceptSkinMat)
                return null;
            var matinfo = realtivePartInfo.Value.QuerySkinMatInfo(mat => mat.RoleType.Equals(Owner.RolePhysique, StringComparison.Ordinal));

            if (matinfo == null || matinfo.Value.Skinmats == null)
                return null;
            List<Material> result = new List<Material>();
            int skinMatCount = matinfo.Value.Skinmats.Length;
            for (int index = 0; index < skinMatCount; index++)
            {
                var info = matinfo.Value.Skinmats[index];
                string SkinMaterialName = info.SkinMat;
                // Cached material resources are matched by "<SkinMat>.assetbundle" against
                // Resid.LocalResName, so a SkinMat of "Body" looks for "Body.assetbundle".
                string SkinMaterResName = string.Format("{0}.assetbundle", info.SkinMat);//加载时

                if (string.IsNullOrEmpty(SkinMaterialName) || Owner.CacheData.MatsReses == null)
                    continue;
                 var loaderinfo = Owner.CacheData.MatsReses.FindData(m =>m != null && m.Value.Resid.LocalResName.Equals(SkinMaterResName, StringComparison.Ordinal));

                if (loaderinfo == null || loaderinfo == null)
                {
                    Debug.LogFormat("cannot find materialinfo in CacheData! ,MaterialName:{0} ", SkinMaterResName);
                    continue;
                }
                MatInstInfo matins = loaderinfo.Value.Matinfo;
                Material ameterial;
                // Owner.ShareMaterials keeps one instance per skin material name across parts.
                // Textures are assigned only when an instance is created, so a reused instance
                // keeps the textures it got first.
                int loadeMatIndex = Owner.ShareMaterials.FindIndex(m => m.MaterialName.Equals(SkinMaterialName, StringComparison.Ordinal));
                if (loadeMatIndex == -1)
                {//如果脸部材质球不存在缓存中，则创建
                    ameterial = GameObject.Instantiate(matins.MatIns);
                    // Instantiate appends "(Clone)"; keeping the source name lets UpdateSkinMats
                    // match renderer slots by name.
                    ameterial.name = matins.MatIns.name;
                    Owner.ShareMaterials.Add(new MatInstInfo(SkinMaterialName, ameterial));
                    //检测是否相关联的贴图复制给材质球
                    SetSkinMatTexIntoMaterial(style, ameterial, SkinMaterResName,info.TexCombineName);
                }
                else
                {
                    ameterial = Owner.ShareMaterials[loadeMatIndex].MatIns;
                }
                // Materials are returned in Skinmats order. Entries that cannot be found are
                // skipped, so the list can be shorter than Skinmats or empty.
                result.Add(ameterial);
            }
            return result;
        }

        /// <summary>
        /// 设置皮肤材质 & 贴图
        /// </summary>
        /// <param name="style"></param>
        /// <param name="mat"></param>
        private void SetSkinMatTexIntoMaterial(string style, Material mat, string SkinMatFullResName, string SkinMatTexCombineName)
        {
            // Fills the texture slots of a newly created skin material from
            // Owner.CacheData.TexReses. It uses the material's relative-texture map when
            // GetMatInfo finds one, and otherwise derives names per shader property. Properties
            // with no cached texture, or absent from the material, are left as they are.
            if (mat == null)
                return;
            if (mat.shader == null)
                return;
            var MatRealtiveinfo = GetMatInfo(SkinMatFullResName);
            if (MatRealtiveinfo == null || MatRealtiveinfo == null)
            {//如果找不到，则自动加载
                // The property list comes from the resource manager for this style and shader
                // name. Each property name is turned into a texture resource name using the role
                // physique and the combine name.
                List<string> propertyNames = HDAvartarModule.HDModuleHandle.ResMgr.GetShaderProptery(style, mat.shader.name);
                foreach (var propname in propertyNames)
                {
                    string texname = CharacterInfo.GetSkinTexResNameByShaderProperty(Owner.RolePhysique, SkinMatTexCombineName, propname);
                    // 皮肤材质修改的同时，会通过伴生事务将由MatsRealtiveInfo_v3.xml 部分控制的贴图 进行修改，所以由 CacheData.TexReses 进行存放
                    var TexCache = Owner.CacheData.TexReses.FindData(t => t != null && t.Value.Resid.Equal(texname));

                    if (TexCache == null || TexCache == null)
                    {
                        continue;
                    }
                    if (mat.HasProperty(propname))
                    {
                        mat.SetTexture(propname, TexCache.Value.texinst);
                    }
                }
            }
            else
            {
                // A found entry with an empty map sets nothing and does not fall back to derived
                // names.
                if (MatRealtiveinfo.Value.PropertiesToTex == null || MatRealtiveinfo.Value.PropertiesToTex.Count == 0)
                    return;
                
                foreach (var texinfo in MatRealtiveinfo.Value.PropertiesToTex)
                {
                    var TexCache = Owner.CacheData.TexReses.FindData(t => t!=null && t.Value.Resid.Equal(texinfo.Value));

                    if (TexCache == null || TexCache == null)
                    {
                        continue;
                    }

                    if (mat.HasProperty(texinfo.Key))
                    {
                        mat.SetTexture(texinfo.Key, TexCache.Value.texinst);
                    }
                }
            }
        }

        /// <summary>
        /// 填清布料区域色
        /// </summary>
        /// <param name="style">主题</param>
        /// <param name="mat">服装材质</param>
        /// <param name="partModelName">模型名称</param>
        /// <param name="SkinMatFullResName">材质球名</param>
        /// <param name="roleMatColorInfos">色彩信息</param>
        private void SetClothAreaColor(string style, Material mat, string partModelName, string SkinMatFullResName, int matIndex, List<AreaIDColorInfo> roleMatColorInfos)
        {
            // Sets every texture except _MainTex, then builds the main texture. When colour data
            // exist for this part guid and material index, AreaPaint paints the mask areas with
            // roleMatColorInfos; otherwise the cached main texture is used as it is.
            List<string> propertyNames = HDAvartarModule.HDModuleHandle.ResMgr.GetShaderProptery(style, mat.shader.name);
            var MatRealtiveinfo = GetMatInfo(SkinMatFullResName);
            string colorPro = "_MainTex";
            //设置其它贴图
            var exceptmainTexInfo = propertyNames.FindAll(pro => !pro.Equals(colorPro, StringComparison.Ordinal));

            if (exceptmainTexInfo != null && exceptmainTexInfo.Count > 0)
            {
                foreach (var pname in exceptmainTexInfo)
                {
                    Texture tex = this.GetClothTextureFromCache(MatRealtiveinfo, pname, partModelName, matIndex);
                    if (tex == null || !mat.HasProperty(pname))
                    {
                        continue;
                    }
                    mat.SetTexture(pname, tex);
                }
            }

            // Without a _MainTex property no recolouring is done, though the other textures above
            // are already set.
            if (!mat.HasProperty(colorPro))//不存在再去为主贴图做色彩计算
            {
                return;
            }
            //1.先找遮罩对应的主贴图
            var maintex = GetClothTextureFromCache(MatRealtiveinfo, colorPro, partModelName, matIndex);
            if (maintex == null)
                return;
            //获取色彩ID表
            var colorInfos = Owner.Data.BodyPartDatas.Datas.Where(body => (body != null && body.Value.partguid.Equals(partModelName, StringComparison.Ordinal) && body.Value.colorInfos != null)).SelectMany(b => b.Value.colorInfos).ToList();

            var canleInfo = colorInfos != null ? colorInfos.Where(p => p.MatIndex == matIndex).Select(a => a).FirstOrDefault() : null;

            if (colorInfos != null && canleInfo != null)
            {
                // The mask area count from the colour data sizes the painter. PaintArea returns a
                // texture that replaces the main texture on this material instance.
                var areaPaint = new AreaPaint(canleInfo.maskInfo.MaskAreaCount, true);
                //遮罩用色彩贴图   mask      原始贴图    主贴图
                Texture tempMainTex = areaPaint.PaintArea(canleInfo.mainTex, canleInfo.colorMask, roleMatColorInfos);
                tempMainTex.name = canleInfo.mainTex.name;
                tempMainTex.name = maintex.name;
                mat.SetTexture(colorPro, tempMainTex);
                // A RenderTexture main texture is destroyed once it is replaced, unless the
                // texture cache still holds it.
                if (maintex.GetType() == typeof(RenderTexture) && Owner.CacheData.TexReses.FindData(t => t != null && t.Value.texinst == maintex) == null)
                    GameObject.Destroy(maintex);
            }
            else
            {
                UnityEngine.Debug.LogWarningFormat("no mask tex {0} ".ToYellow(), mat.name);
                // Without colour data the plain cached texture is assigned and a warning is
                // logged.
                mat.SetTexture(colorPro, maintex);
            }
        }


        /// <summary>
        /// Maps a shader property to a cached texture. With relative info, the name is the map
        /// value for that property, or null when the property is absent. Otherwise it is derived
        /// from partModelName's file name without extension, the material slot index and the
        /// property. Cache entries match through Resid.Equal, and the method returns null when none
        /// matches.
        /// </summary>
        private Texture GetClothTextureFromCache(MatRelativeTex? MatRealtiveinfo, string propName, string partModelName, int matIndex)
        {
            string texname = null;
            if (MatRealtiveinfo != null && MatRealtiveinfo != null && MatRealtiveinfo.Value.PropertiesToTex != null && !(MatRealtiveinfo.Value.PropertiesToTex.Count < 0))
            {
                texname = MatRealtiveinfo.Value.PropertiesToTex.Where(pro => pro.Key.Equals(propName, StringComparison.Ordinal)).Select(info => info.Value).ToList().FirstOrDefault();
            }
            else
            {
                string modelname = System.IO.Path.GetFileNameWithoutExtension(partModelName);
                texname = CharacterInfo.GetClothTexResNameByShaderProperty(modelname, matIndex, propName);
            }

            var TexCache = Owner.CacheData.TexReses.FindData(t=> t!=null && t.Value.Resid.Equal(texname));

            if (TexCache== null || TexCache == null)
            {
               return null;
            }
            return TexCache.Value.texinst;
        }


        /// <summary>
        /// The same lookup for skin textures, with three differences: the fallback name comes from
        /// the role physique and the combine name, entries match on LocalResName equality, and a
        /// miss logs a warning.
        /// </summary>
        private Texture GetSkinTextureFromCache(MatRelativeTex? MatRealtiveinfo, string propName, string SkinMatTexCombineName)
        {
            string texname = null;
            if (MatRealtiveinfo != null && MatRealtiveinfo!=null && MatRealtiveinfo.Value.PropertiesToTex != null && !(MatRealtiveinfo.Value.PropertiesToTex.Count < 0))
            {
                texname = MatRealtiveinfo.Value.PropertiesToTex.Where(pro => pro.Key.Equals(propName, StringComparison.Ordinal)).Select(info => info.Value).ToList().FirstOrDefault();
            }
            else
                texname = CharacterInfo.GetSkinTexResNameByShaderProperty(Owner.RolePhysique, SkinMatTexCombineName, propName);

            var TexCache=Owner.CacheData.TexReses.FindData(t=> t!=null && t.Value.Resid.LocalResName == texname);

            if (TexCache == null || TexCache == null)
            {
                UnityEngine.Debug.LogWarningFormat("cannot find tex: {0} ".ToRed(), texname);
                return null;
            }
            return TexCache.Value.texinst;
        }
        /// <summary>
        /// 布料处理，用于实时改变布料颜色 
        /// </summary>
        /// <param name="skin">当前部位的蒙皮渲染器</param>
        /// <param name="PartName">部位名称</param>
        /// <param name="partModelName">部位模型名称</param>

        private void SetClothTexIntoMaterial(string style, SkinnedMeshRenderer skin, string PartName, string partModelName)
        {
            // Rebuilds the renderer's material array. Materials that IsSkinMat reports as skin
            // materials stay shared. Every other material is instantiated, so colour and texture
            // edits stay on this renderer. It is then textured by SetClothAreaColor when the part
            // has colour data for that slot index, or by SetClothTex otherwise.
            if (skin == null)
            {
                Debug.LogWarningFormat("[SetClothTexIntoMaterial] skin is null ! return ! PartName {0}", PartName);
                return;
            }
            else if (string.IsNullOrEmpty(partModelName))
            {
                Debug.LogWarningFormat("[SetClothTexIntoMaterial] partModelName is null ! return ! PartName {0}", PartName);
                return;
            }
            Material[] partMats = skin.sharedMaterials;
            if (partMats == null || partMats.Length == 0)
            {
                return;
            }

            RoleStyleConfig rsc = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleConfig(style);

            List<Material> SkinMats = new List<Material>();
            for (int index = 0; index < partMats.Length; index++)
            {
                // Null slots are left out of the new array, so materials after a null slot move
                // down one place there, while index still counts the source slots.
                if (partMats[index] == null)
                {//如果材质是空材质，则进行跳过。
                    continue;
                }
                //找到对应的服装材质，并同时为其赋上贴图

                if (Owner.IsSkinMat(rsc, partMats[index].name, PartName))
                {
                    SkinMats.Add(partMats[index]);
                    continue;
                }

                Material instMat = GameObject.Instantiate(partMats[index]);
                // Keeping the source name lets GetMatInfo in SetClothTex find the relative-texture
                // entry for this instance.
                instMat.name = partMats[index].name;


                // Colour data are looked up per part and keyed by the source material slot index.
                var partcolorinfos = Owner.GetRolePartColorInfos(PartName);
                if (partcolorinfos != null && partcolorinfos.Count > 0 && partcolorinfos.ContainsKey(index))
                {
                    SetClothAreaColor(style, instMat, partModelName, instMat.name, index, partcolorinfos[index]);
                }
                else
                    SetClothTex(style, instMat, partModelName, index);
                SkinMats.Add(instMat);

            }
            skin.sharedMaterials = SkinMats.ToArray();
        }

        /// <summary>
        /// 设置各个顶点绑定的材质球上的贴图信息
        /// </summary>
        /// <param name="style"></param>
        /// <param name="mat"></param>
        /// <param name="partModelName"></param>
        /// <param name="matIndex"></param>
        private void SetClothTex(string style, Material mat, string partModelName, int matIndex)
        {
            // Fills only properties that have no texture yet, so textures already on the material
            // are kept. Without relative info, names are derived from the part model name minus
            // ".assetbundle", the slot index and each shader property; with it, the map's values
            // are matched against LocalResName.
            var MatRealtiveinfo = GetMatInfo(mat.name);
            if (MatRealtiveinfo == null || MatRealtiveinfo == null)
            {//如果找不到，则自动加载
                List<string> propertyNames = HDAvartarModule.HDModuleHandle.ResMgr.GetShaderProptery(style, mat.shader.name);
                foreach (var propname in propertyNames)
                {
                    if (mat.GetTexture(propname) != null)
                        continue;
                        string texname = CharacterInfo.GetClothTexResNameByShaderProperty(partModelName.Replace(".assetbundle",""), matIndex, propname);
                        //服装的修改不伴随着贴图改变，所以放在Data.BodyPartDatas 修改
                        
                        var TexCache = Owner.CacheData.TexReses.FindData(t=> t!=null && t.Value.Resid.Equal(texname));
                        if (TexCache == null || TexCache == null)
                        {
                            continue;
                        }
                        mat.SetTexture(propname, TexCache.Value.texinst);
                    
                }
            }
            else
            {
                if (MatRealtiveinfo.Value.PropertiesToTex == null || MatRealtiveinfo.Value.PropertiesToTex.Count == 0)
                    return;
                foreach (var texinfo in MatRealtiveinfo.Value.PropertiesToTex)
                {//kv pair
                    if (mat.HasProperty(texinfo.Key) && mat.GetTexture(texinfo.Key) != null)
                    {
                        continue;
                    }
                    else
                    {
                        // 服装的修改不伴随着贴图改变，所以放在Data.BodyPartDatas 修改
                        
                        var TexCache = Owner.CacheData.TexReses.FindData(t=>t!=null && t.Value.Resid.LocalResName == texinfo.Value);
                        
                        if (TexCache==null|| TexCache == null)
                        {
                            continue;
                        }
                        mat.SetTexture(texinfo.Key, TexCache.Value.texinst);
                    }

                }
            }
        }

        /// <summary>
        /// 更新有可能替换了的皮肤材质球
        /// </summary>
        /// <param name="skin">更新对象</param> 
        /// <param name="NewMats">从Owner.ShareMaterials 获取</param>
        private void UpdateSkinMats(SkinnedMeshRenderer skin, List<Material> NewMats)
        {
            // Swaps skin materials into the renderer slot by slot. Slots named
            // RetargetAvatar.RoleDefaltMatInClothName get the first new material, slots named like
            // a new material get that material, and all other slots keep theirs. The slot count
            // never changes: slots [X, Cloth, Skin] with new [Skin] become [Skin, Cloth, Skin]
            // when X carries that default name.
            if (skin == null || NewMats == null || NewMats.Count == 0)
                return;
            //让存在的需要更新的材质球与NewMats 替换掉。
            Material[] Partsmats = skin.sharedMaterials;
            Material[] instmaterials = new Material[Partsmats.Length];
            for (int i = 0; i < Partsmats.Length; i++)
            {
                // Partsmats entries must not be null here, because .name is read without a check.
                if (Partsmats[i].name.Equals(RetargetAvatar.RoleDefaltMatInClothName, StringComparison.Ordinal))
                {
                    instmaterials[i] = NewMats[0];
                }
                else
                {
                    int index = NewMats.FindIndex(m => m.name.Equals(Partsmats[i].name, StringComparison.Ordinal));
                    if (index == -1)
                        instmaterials[i] = Partsmats[i];
                    else
                    {
                        instmaterials[i] = NewMats[index];
                    }
                }
            }
            skin.sharedMaterials = instmaterials;
        }
        #endregion

        #region BonesMatrix--->VertexMatrix
        /// <summary>
        /// 对当前皮肤的所有骨骼产生一个与骨架矩阵均匀混合的矩阵（）
        /// 注意： 这里需要根据骨架id 进行分类，使用两套矩阵，一套用绝对值，（角色本身的矩阵），一套用相对值。（shoe或者other）
        /// </summary>
        /// <param name="bones"></param>
        /// <param name="BonesMatrixInMesh"></param>
        private void CaculateAllBonesMatrixes(Transform[] bones, bool isUseBposeWithouModelBone, out List<Matrix4x4> BonesMatrixInMesh)
        {
            // Builds one skinning matrix per bone: the 90° X rotation times the bone's to-world
            // matrix times a bind pose. Bones that the style config does not map as human use
            // OrginBoneMatrixToWorld, and human bones use BoneMatrixToWorld. The bind pose is
            // BPoseForShapeWithoutModelBone when the flag is set, else BindPoseForShapeMatrix.
            // Missing owner or style config gives an empty list.
            BoneInfo[] sourceBoneMatrixs = GetBoneMatrixs(bones);
            // Columns (1,0,0), (0,cos,sin) and (0,-sin,cos) with angle π/2 become (1,0,0), (0,0,1)
            // and (0,-1,0) up to float rounding: a rotation that maps +Y to +Z and +Z to −Y.
            Matrix4x4 eulertrans90 = new Matrix4x4();
            float angle = Mathf.PI * 0.5f;
            eulertrans90.SetColumn(0, new Vector4(1f, 0, 0, 0));
            eulertrans90.SetColumn(1, new Vector4(0, Mathf.Cos(angle), Mathf.Sin(angle), 0));
            eulertrans90.SetColumn(2, new Vector4(0, -Mathf.Sin(angle), Mathf.Cos(angle), 0));
            eulertrans90.SetColumn(3, new Vector4(0, 0, 0, 1));
            // GetBoneMatrixs always returns an array as long as the bone list, so this returns
            // early only for an empty bone list.
            if (sourceBoneMatrixs == null || sourceBoneMatrixs.Length == 0)
            {
                BonesMatrixInMesh = new List<Matrix4x4>();
                return;
            }
            //矩阵复制，以便使用，矩阵运算是不可变的。
            if (Owner == null)
            {
                Debug.LogFormat("CharacterBase is null ! ");
                BonesMatrixInMesh = new List<Matrix4x4>();
                return;
            }
            RoleStyleConfig rsc = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleConfig(Owner.CharacterStyle);
            if (rsc == null)
            {
                Debug.LogFormat("StyleConfig is null ! :{0}",Owner.CharacterStyle);
                BonesMatrixInMesh = new List<Matrix4x4>();
                return;
            }
            BonesMatrixInMesh = new List<Matrix4x4>();
            for (int i = 0; i < sourceBoneMatrixs.Length; i++)
            {
                // A bone with no stored info keeps default BoneInfo fields, whose matrices are all
                // zero, so its entry here becomes a zero matrix.
                Matrix4x4 bposeOfRole = isUseBposeWithouModelBone ? sourceBoneMatrixs[i].BPoseForShapeWithoutModelBone : sourceBoneMatrixs[i].BindPoseForShapeMatrix;
               
                if (!rsc.BoneMappingHumanBone.Value.IsHumanBone(sourceBoneMatrixs[i].BoneName))
                {
                    Matrix4x4 oldY90Matrix = eulertrans90 * sourceBoneMatrixs[i].OrginBoneMatrixToWorld * bposeOfRole;
                    BonesMatrixInMesh.Add(oldY90Matrix);
                }
                else
                {
                    Matrix4x4 newY90Matrix = eulertrans90 * sourceBoneMatrixs[i].BoneMatrixToWorld * bposeOfRole;
                    BonesMatrixInMesh.Add(newY90Matrix);
                }
            }
        }

        /// <summary>
        /// 根据绑点信息和矩阵信息对顶点进行变化值变化，最终迁移到新模型上
        /// </summary>
        /// <param name="VPosInMesh"></param>
        /// <param name="bw"></param>
        /// <param name="matrixs"></param>
        private Vector3 ChangeMeshVertextoWorld(Vector3 VPosInMesh, BoneWeight bw, Matrix4x4[] matrixs)
        {
            // Linear blend skinning of one vertex: each of the four bone matrices transforms the
            // point, and the results are summed by weight. With weights 0.75 and 0.25 on matrices
            // that send the point to (1,0,0) and (0,1,0), the result is (0.75,0.25,0). Indexes are
            // clamped below at 0.
            int boneIndex0 = Mathf.Clamp(bw.boneIndex0, 0, matrixs.Length);
            int boneIndex1 = Mathf.Clamp(bw.boneIndex1, 0, matrixs.Length);
            int boneIndex2 = Mathf.Clamp(bw.boneIndex2, 0, matrixs.Length);
            int boneIndex3 = Mathf.Clamp(bw.boneIndex3, 0, matrixs.Length);
            float weight0 = bw.weight0;
            float weight1 = bw.weight1;
            float weight2 = bw.weight2;
            float weight3 = bw.weight3;

            Vector3 newVPos = (matrixs[boneIndex0]).MultiplyPoint(VPosInMesh) * weight0 +
                                matrixs[boneIndex1].MultiplyPoint(VPosInMesh) * weight1 +
                                matrixs[boneIndex2].MultiplyPoint(VPosInMesh) * weight2 +
                                matrixs[boneIndex3].MultiplyPoint(VPosInMesh) * weight3;
            return newVPos;
        }
        #endregion
        #region 合并子部位
        /// <summary>
        /// Merges subpart meshes into a clone of the part model and returns the merged renderer.
        /// Each subpart is instanced, placed at its attach bone, baked into that pose and passed
        /// with its per-vertex bone info to UCombineSkinnedMgr.CombineObject. Blend shapes are then
        /// rebuilt so every head shape also covers subpart vertices, and the temporary instances
        /// and the clone's root are destroyed.
        /// </summary>
        private SkinnedMeshRenderer CombineSubSkin(GameObject orginSkinobj, List<LoadSubpartResult> subparts)
        {
            if (subparts == null)
                return orginSkinobj.GetComponentInChildren<SkinnedMeshRenderer>();
            // Head blend shapes are read from the untouched source model before anything is
            // merged, so their arrays keep the head's own vertex count.
            Dictionary<string, BSInfo> headbsinfo = GetHeadOriginBS(orginSkinobj);
            GameObject baseObj = GameObject.Instantiate(orginSkinobj);
            baseObj.name = orginSkinobj.name;


            SkinnedMeshRenderer BaseRenderer = baseObj.GetComponentInChildren<SkinnedMeshRenderer>();
            List<SkinnedMeshRenderer> Children = new List<SkinnedMeshRenderer>();

            List<SkinnedMeshRenderer> copysMesh = new List<SkinnedMeshRenderer>();
            List<Transform> baseSkinedtrans = new List<Transform>(BaseRenderer.bones);
            Dictionary<string, List<VirtualVertexInfo_Bone>> vertexboneinfos = new Dictionary<string, List<VirtualVertexInfo_Bone>>();
            List<GameObject> instMesh = new List<GameObject>();
            for (int i = 0; i < subparts.Count; i++)
            {
                // The bool conversion is Unity's object check, which is also false for destroyed
                // objects.
                if (!(bool)subparts[i].SubpartModel)
                {
                    continue;
                }
                var subpart = subparts[i];
                if (subpart.SubpartModel == null)
                {
                    Debug.LogWarningFormat("subpart is null!! {0} ", subpart.PartName);
                    continue;
                }
                // An empty AttachBoneName falls back to "Bip001 Head"; the bone is searched by
                // exact name among the clone's renderer bones.
                string attachboneName = (string.IsNullOrEmpty(subpart.AttachBoneName)) ? "Bip001 Head" : subpart.AttachBoneName;
                SkinnedMeshRenderer copyiedSkin = null;
                SkinnedMeshRenderer orginSkin = subpart.SubpartModel.GetComponentInChildren<SkinnedMeshRenderer>();
                if (orginSkin != null)
                {
                    GameObject orginobj = GameObject.Instantiate(subpart.SubpartModel);
                    copyiedSkin = orginobj.GetComponentInChildren<SkinnedMeshRenderer>();
                    copyiedSkin.name = string.Format("{0}test", orginSkin.name);
                    Transform bone = baseSkinedtrans.Find(b => b.name.Equals(attachboneName, StringComparison.Ordinal));
                    //记录所有的安装骨骼
                    orginobj.transform.SetParent(bone);
                    orginobj.transform.localPosition = Vector3.zero;
                    orginobj.transform.localRotation = Quaternion.identity;
                    orginobj.transform.localScale = Vector3.one;
                    //使用可通用的方法处理子部位网格
                    RefreshBindPosForMeshVertex(copyiedSkin);
                    orginobj.transform.parent = null;
                    copysMesh.Add(copyiedSkin);

                    instMesh.Add(orginobj);
                }
                
                // Bone info is keyed by the baked mesh's name, so two subparts whose meshes have
                // the same name make Dictionary.Add throw.
                if (copyiedSkin != null)
                    vertexboneinfos.Add(copyiedSkin.sharedMesh.name,subpart.VertexBoneInfos);
            }
            UCombineSkinnedMgr.CombineObject(baseObj.transform, baseObj.transform, BaseRenderer, copysMesh, vertexboneinfos);
            if (instMesh != null)
            {
                // The temporary subpart instances are no longer needed once CombineObject has run,
                // and are destroyed at once.
                for (int index = instMesh.Count - 1; index >= 0; index--)
                {
                    if (instMesh[index] != null)
                        GameObject.DestroyImmediate(instMesh[index]);
                }
            }
            Dictionary<string, SubpartBSInfo> bSInfoslist = new Dictionary<string, SubpartBSInfo>();

            // For each head shape name, each subpart contributes its own shape of that name, or
            // zero deltas sized to its vertex count, so shapes cover every merged vertex. Entries
            // are keyed by shape name alone, and Add throws when a key repeats.
            foreach (var keyvalue in headbsinfo.Keys)
            {
                if (string.IsNullOrEmpty(keyvalue))
                    continue;
                foreach (var sub in subparts)
                {
                    if (sub.SubpartModel == null)
                        continue;
                    SkinnedMeshRenderer subrender = sub.SubpartModel.GetComponentInChildren<SkinnedMeshRenderer>();
                    if (subrender == null)
                    {
                        Debug.Log("the subspart SkinnedMeshRenderer is null!" + sub.SubpartModel.name);
                    }
                    else if (subrender.sharedMesh == null)
                    {
                        Debug.Log("the subspart sharemesh is null!" + sub.SubpartModel.name);
                    }else
                    {
                        var subradial = sub.GetBsinfoByName(keyvalue);
                        if (subradial == null)
                        {
                            int vertexcount = subrender.sharedMesh.vertexCount;
                            SubpartBSInfo subbsinfo = new SubpartBSInfo();
                            subbsinfo.ByteName = keyvalue;
                            subbsinfo.DeltaVertices = new Vector3[vertexcount];
                            subbsinfo.DeltaNormals = new Vector3[vertexcount];
                            subbsinfo.DeltaTagents = new Vector3[vertexcount];
                            bSInfoslist.Add(keyvalue, subbsinfo);
                        }else
                        {
                            bSInfoslist.Add(keyvalue, subradial.Value);
                        }
                        
                    }
                }
            }
            // CombineBSVertices places subpart deltas before head deltas; CombineBSInfos then
            // builds the returned renderer from the clone and these shapes.
            List<SubpartBSInfo> combinedBSInfos = CombineBSVertices(headbsinfo, bSInfoslist);
            SkinnedMeshRenderer mmMerghMesh = UCombineSkinnedMgr.CombineBSInfos(baseObj, combinedBSInfos);
            // The base renderer is detached before the clone's root is destroyed, so Destroy,
            // which runs at frame end, does not take the renderer with it.
            BaseRenderer.transform.parent = null;
            GameObject.Destroy(baseObj);

            
            return mmMerghMesh;
        }


        /// <summary>
        /// 根据骨骼和绑点，得到骨骼旋转矩阵
        /// </summary>
        /// <param name="bones"></param>
        /// <param name="BonesMatrixInMesh"></param>
        private void CaculateAllBonesMatrixes(Transform[] bones, Matrix4x4[] bindposes, out List<Matrix4x4> BonesMatrixInMesh)
        {
            // Builds one matrix per bone: ApplySkeleton's mesh rotation times the bone's current
            // localToWorldMatrix times its bind pose. bindposes needs at least as many entries as
            // bones.
            Matrix4x4 eulermatrix = ApplySkeleton.GetMeshRotationMatrix();
            BonesMatrixInMesh = new List<Matrix4x4>();
            for (int i = 0; i < bones.Length; i++)
            {

                BonesMatrixInMesh.Add(eulermatrix* bones[i].localToWorldMatrix * bindposes[i]);
            }
        }

        /// <summary>
        /// 按当前骨骼位置刷新网格顶点，并重新生成绑定姿势
        /// </summary>
        public void RefreshBindPosForMeshVertex(SkinnedMeshRenderer meshRender)
        {
            // Bakes the current bone pose into the mesh. Each vertex p is skinned with the old
            // bind poses and rotated by R = ApplySkeleton.GetMeshRotationMatrix(), and the new
            // bind poses become bone.worldToLocal × R⁻¹. Skinning again at the same pose gives
            // bone.localToWorld × bone.worldToLocal × R⁻¹ × R × skinned(p) = skinned(p), so the
            // mesh keeps its world position while its bind poses match the current bones.
            int VertexCount = meshRender.sharedMesh.vertexCount;
            Vector3[] oldverticsTMP = new Vector3[VertexCount];
            // The edit goes to an instantiated mesh that is assigned back to the renderer, so the
            // shared asset is not changed.
            Mesh instMesh = GameObject.Instantiate<Mesh>(meshRender.sharedMesh);
            List<Matrix4x4> BonesMatrixInMesh = new List<Matrix4x4>();
            Vector3[] oldvertics = meshRender.sharedMesh.vertices;
            BoneWeight[] oldboneweights = meshRender.sharedMesh.boneWeights;
            Matrix4x4[] oldbinposes = meshRender.sharedMesh.bindposes;
            Transform[] Bones = meshRender.bones;
            for (int i = 0; i < VertexCount; i++)
            {
                Vector3 oldversion = oldvertics[i];
                List<Matrix4x4> vertexBoneMatrixes = null;
                CaculateAllBonesMatrixes(Bones, oldbinposes, out vertexBoneMatrixes);//这个矩阵可以将模型的顶点从原始模型转换到衣服模型的世界坐标下。
                Vector3 newversion = ChangeMeshVertextoWorld(oldversion, oldboneweights[i], vertexBoneMatrixes.ToArray());
                oldverticsTMP[i] = newversion;

            }
            var invermatrix = ApplySkeleton.GetMeshRotationMatrix().inverse;
            for (int i = 0; i < Bones.Length; i++)
            {
                Matrix4x4 newmatrix = new Matrix4x4();
                newmatrix = Bones[i].worldToLocalMatrix * invermatrix;
                BonesMatrixInMesh.Add(newmatrix);
            }
            instMesh.bindposes = BonesMatrixInMesh.ToArray();
            // Bone weights are carried over unchanged; only positions and bind poses change, and
            // normals stay as they were in the copied mesh.
            instMesh.boneWeights = meshRender.sharedMesh.boneWeights;
            instMesh.vertices = oldverticsTMP;
            meshRender.sharedMesh = instMesh;

        }
        #region  顶点数据从输入集合中弄出来
        /// <summary>
        /// Concatenates the two arrays, first then second, into a new list; CombineNormals does the
        /// same for normals.
        /// </summary>
        List<Vector3> CombineVertices(Vector3[] vecticetoCombine1, Vector3[] vecticetoCombine2)
        {
            List<Vector3> result = new List<Vector3>();
            result.AddRange(vecticetoCombine1);
            result.AddRange(vecticetoCombine2);
            return result;
        }

        List<Vector3> CombineNormals(Vector3[] NormalstoCombine1, Vector3[] NormalstoCombine2)
        {
            List<Vector3> result = new List<Vector3>();
            result.AddRange(NormalstoCombine1);
            result.AddRange(NormalstoCombine2);
            return result;
        }
        #endregion
        /// <summary>
        /// Reads frame 0 of every blend shape on the first SkinnedMeshRenderer under headObj into a
        /// dictionary keyed by shape name. Each array has the mesh's vertex count, and later frames
        /// of multi-frame shapes are not read.
        /// </summary>
        public Dictionary<string, BSInfo> GetHeadOriginBS(GameObject headObj)
        {

            Dictionary<string, BSInfo> HeadBSInfos = new Dictionary<string, BSInfo>();
            SkinnedMeshRenderer skin = headObj.GetComponentInChildren<SkinnedMeshRenderer>();
            if (skin == null) skin = headObj.GetComponentInChildren<SkinnedMeshRenderer>();
            Mesh headMesh = skin.sharedMesh;
            int bsCount = headMesh.blendShapeCount;
            int vertexCount = headMesh.vertexCount;
            for (int i = 0; i < bsCount; i++)
            {
                Vector3[] deltaVertices = new Vector3[vertexCount];
                Vector3[] deltaNormals = new Vector3[vertexCount];
                Vector3[] deltaTagents = new Vector3[vertexCount];

                string bsName = headMesh.GetBlendShapeName(i);

                headMesh.GetBlendShapeFrameVertices(i, 0, deltaVertices, deltaNormals, deltaTagents);
                BSInfo getBSInfo = new BSInfo();
                getBSInfo.name = bsName;
                getBSInfo.deltaVertices = deltaVertices;
                getBSInfo.deltaNormals = deltaNormals;

                getBSInfo.deltaTagents = deltaTagents;
                HeadBSInfos.Add(bsName, getBSInfo);
            }
            return HeadBSInfos;
        }

        /// <summary>
        /// Groups per-file arrays into blend shapes by name. The key's file name without extension
        /// is split at '_': the last piece picks the slot, "Vertex" for vertices, "Normal" for
        /// normals and anything else for tangents, and the rest is the shape name. So
        /// "Smile_Vertex.bytes" and "Smile_Normal.bytes" both feed shape Smile. Keys of one shape
        /// must be adjacent in veclist's enumeration order.
        /// </summary>
        public void GetBS(Dictionary<string, Vector3[]> veclist, out Dictionary<string, BSInfo> allBSInfoList)
        {
            string oldname = "";
            allBSInfoList = new Dictionary<string, BSInfo>();
            BSInfo bSInfonew = new BSInfo();

            int i = 0;
            foreach (var p in veclist)
            {
                var orginPath = Path.GetFileNameWithoutExtension(p.Key);
                var separ = orginPath.Split('_');
                var bsname = orginPath.Replace("_" + separ[separ.Length - 1], "");
                // The empty oldname marks the first entry; after that, each change of name stores
                // the finished shape and starts a new one.
                if (oldname == "")
                {
                    oldname = bsname;
                    bSInfonew = new BSInfo();
                    bSInfonew.name = bsname;
                }
                else
                {
                    if (oldname != bsname)
                    {

                        allBSInfoList.Add(bSInfonew.name, bSInfonew);
                        Debug.LogFormat("bs name : {0} ", bSInfonew.name);
                        bSInfonew = new BSInfo();
                        bSInfonew.name = bsname;
                        oldname = bsname;
                    }

                }
                string valueType = separ[separ.Length - 1];

                if (valueType.Contains("Vertex"))
                {
                    bSInfonew.deltaVertices = p.Value;
                }
                else if (valueType.Contains("Normal"))
                {
                    bSInfonew.deltaNormals = p.Value;
                }
                else
                    bSInfonew.deltaTagents = p.Value;
                i++;
                // The last group is stored when the counter reaches veclist.Count; an empty
                // veclist gives an empty dictionary.
                if (i == veclist.Count)
                    allBSInfoList.Add(bSInfonew.name, bSInfonew);
            }
        }

        /// <summary>
        /// 将两个部位的数据相加
        /// </summary>
        /// <param name="BSInfosHead"></param>
        /// <param name="BSInfosPlugin"></param>
        /// <returns></returns>
        public List<SubpartBSInfo> CombineBSVertices(Dictionary<string,BSInfo> BSInfosHead ,Dictionary<string,SubpartBSInfo> BSInfosPlugin)
        {
            // For each head shape name, concatenates the second dictionary's deltas, placed first,
            // with the head's, for vertices, normals and tangents. The second dictionary must hold
            // every head shape name, because its indexer throws on a missing key. A 10-vertex
            // subpart and a 100-vertex head give 110-entry arrays, with the subpart at indices 0
            // to 9.
            List<SubpartBSInfo> result = new List<SubpartBSInfo>();
            foreach (var info in BSInfosHead)
            {
                string bsname = info.Key;
                Vector3[] combinevert = new Vector3[BSInfosHead[bsname].deltaVertices.Length + BSInfosPlugin[bsname].DeltaVertices.Length];
                Vector3[] combinenom = new Vector3[BSInfosHead[bsname].deltaNormals.Length + BSInfosPlugin[bsname].DeltaNormals.Length];
                Vector3[] combinetran = new Vector3[BSInfosHead[bsname].deltaTagents.Length + BSInfosPlugin[bsname].DeltaTagents.Length];

                List<Vector3> combinevlist = new List<Vector3>();
                combinevlist.AddRange(BSInfosPlugin[bsname].DeltaVertices);
                combinevlist.AddRange(BSInfosHead[bsname].deltaVertices);
                combinevert = combinevlist.ToArray();
                List<Vector3> combinenorlist = new List<Vector3>();
                combinenorlist.AddRange(BSInfosPlugin[bsname].DeltaNormals);
                combinenorlist.AddRange(BSInfosHead[bsname].deltaNormals);
                combinenom = combinenorlist.ToArray();
                List<Vector3> combinetanlist = new List<Vector3>();
                combinetanlist.AddRange(BSInfosPlugin[bsname].DeltaTagents);
                combinetanlist.AddRange(BSInfosHead[bsname].deltaTagents);
                combinetran = combinetanlist.ToArray();
                SubpartBSInfo combininginfo = new SubpartBSInfo();
                combininginfo.ByteName = bsname;
                combininginfo.DeltaVertices = combinevert;
                combininginfo.DeltaNormals = combinenom;
                combininginfo.DeltaTagents = combinetran;
                result.Add(combininginfo);
            }
            return result;
        }

        #endregion
        #region  皮肤数据的修改，重写。
        /// <summary>
        /// 添加身体部位，根据parentname分类找到对应的根骨骼，
        /// 更改执行方式。只从Modelsinbody 中查询。
        /// </summary>
        /// <param name="newparts"></param>
        public void AddPartsToRole(List<RolePartObj> newparts)
        {
            // Groups parts by PartName. Within a group it keeps one part per GetPartName, and a
            // later part replaces an earlier one in its slot. Each group goes to
            // AvatarRole.AddSkinPartToRole in first-seen order: parts (Head,a), (Head,b) and
            // (Head,a') give Head = [a', b].
            Dictionary<string, List<RolePartObj>> classifyParts = new Dictionary<string, List<RolePartObj>>();
            foreach (var part in newparts)
            {
                if (!classifyParts.ContainsKey(part.PartName))
                {
                    List<RolePartObj> newRPO = new List<RolePartObj>();
                    newRPO.Add(part);
                    classifyParts.Add(part.PartName, newRPO);
                }
                else
                {
                    if (classifyParts[part.PartName] == null)
                        continue;
                    if (!classifyParts[part.PartName].Exists(p => p.GetPartName() == part.GetPartName()))
                    {
                        classifyParts[part.PartName].Add(part);
                    }
                    else
                    {
                        int Index = classifyParts[part.PartName].FindIndex(p => p.GetPartName() == part.GetPartName());
                        if (Index == -1)
                            continue;
                        else
                        {
                            classifyParts[part.PartName][Index] = part;
                        }
                    }
                }
            }
            foreach (var c in classifyParts)
            {
                Owner.AvatarRole.AddSkinPartToRole(c.Key, c.Value.ToArray());
            }

            return;
        }

        public virtual void RemoveTargetApply(List<LoadBodyPartResult?> finalPartsToApply ,List<String> RemoveSubNames)
        {
            // Rebuilds only the given parts. It fills their subpart lists and refreshes those in
            // ApplyDatas, destroys their current layer-0 models when isCleanOldParts is set, then
            // runs ApplyMesh and AddPartsToRole as Apply does. ApplyDatas must already be set,
            // because it is read without a null check.
            CharacterBase C = Owner;

            for (int i = 0; i < finalPartsToApply.Count; i++)
            {
                var subpart = GetSubpartinfo(finalPartsToApply[i].Value.part.PartName) as List<LoadSubpartResult>;
                var finalpart = finalPartsToApply[i].Value;
                finalpart.SubPartsForCombine = subpart;

                finalPartsToApply[i] = finalpart;
            }
            for (int i = 0; i < ApplyDatas.Length; i++)
            {
                var subpart = GetSubpartinfo(ApplyDatas[i].Value.part.PartName) as List<LoadSubpartResult>;
                var data = ApplyDatas[i].Value;
                data.SubPartsForCombine = subpart;
                ApplyDatas[i] = data;
            }
            //应用的时候去除不需要部件
            RemoveUnusedByParts(C, finalPartsToApply.ToArray());

            List<RolePartObj> newparts = new List<RolePartObj>();
            for (int i = 0; i < finalPartsToApply.Count; i++)
            {
                if (finalPartsToApply[i].Value.part.model == null)
                { UnityEngine.Debug.LogWarningFormat("[model is null !!!!]"); continue; }
                RolePartObj newpart = new RolePartObj();
                // Name.ToString() serves as the BodypartType key, as in Apply.
                if (ApplyMesh(C, finalPartsToApply[i].Value.Name.ToString(),finalPartsToApply[i].Value, out newpart))
                {
                    newparts.Add(newpart);
                }
            }

            AddPartsToRole(newparts);

            if (C.IsSupportEdit)
            {
                //加上数据处理
                //deal with  modify and delete
                C.UpdateApplyInst(this);
            }
        }




        public virtual void RemoveTargetApply(List<LoadBodyPartResult?> PartsToRemoveApply)
        {
            // Destroys the current layer-0 models of the listed parts through RemoveUnusedByParts,
            // which acts only when isCleanOldParts is set; no new model is built.
            CharacterBase C = Owner;
            ApplyDatas.ToList().RemoveAll( data => {
                return PartsToRemoveApply.Exists(part => part.Value.part.PartName.Equals(data.Value.part.PartName,StringComparison.Ordinal));
            });
            //应用的时候去除不需要部件
            RemoveUnusedByParts(C, PartsToRemoveApply.ToArray());
            if (C.IsSupportEdit)
            {
                //加上数据处理
                //deal with  modify and delete
                C.UpdateApplyInst(this);
            }
        }







        #endregion

        #region Bind Poses 在骨骼和衣服绑定发生变化时，重新刷新其中<"parentname">子件的BindPose
        // 传入骨骼列表可以用来合并多份皮肤模型
        public void BindPosToNewModel(SkinnedMeshRenderer NewMesh, Transform[] bones = null)
        {
            // Sets bind poses so that each bone's current world pose becomes its rest pose, with
            // the inverse of a 90° X rotation on the mesh side: bone.worldToLocal × identity ×
            // inverse(rotation). Without a bones argument the renderer's own bones are used. It
            // writes to sharedMesh, so every renderer that shares the mesh gets these bind poses.
            if (bones == null)
            {
                bones = NewMesh.bones;
            }
            Matrix4x4 Trasformas = Matrix4x4.identity;
            Matrix4x4 eulertrans90 = new Matrix4x4();
            ///这是 重点
            float angle = Mathf.PI * 0.5f;
            /// 计算旋转矩阵
            eulertrans90.SetColumn(0, new Vector4(1f, 0, 0, 0));
            eulertrans90.SetColumn(1, new Vector4(0, Mathf.Cos(angle), Mathf.Sin(angle), 0));
            eulertrans90.SetColumn(2, new Vector4(0, -Mathf.Sin(angle), Mathf.Cos(angle), 0));
            eulertrans90.SetColumn(3, new Vector4(0, 0, 0, 1));
            //
            List<Matrix4x4> binpos = new List<Matrix4x4>();
            for (int i = 0; i < bones.Length; i++)
            {
                Matrix4x4 matrix = new Matrix4x4();
                matrix = bones[i].worldToLocalMatrix * Trasformas * eulertrans90.inverse;
                binpos.Add(matrix);
            }
            NewMesh.sharedMesh.bindposes = binpos.ToArray();
        }
        #endregion




        #region 新版本多球合一，优化模型，当前版本用于动态换装
        /// <summary>
        /// 1.第一步：降低多球骨骼个数，将模型上不存在的骨骼尽量降低
        /// 2.使用一个骨骼，只有少数骨骼
        /// </summary>
        public void OptimizeBones(CharacterBase role, SkinnedMeshRenderer skin)
        {
            // Re-targets a skin onto bones that exist under the role's RootBone. Each skin bone
            // maps to the role bone of the same name, or else to its nearest ancestor in the
            // character's skeleton that has one, and the root bone is resolved through the old
            // root's parents. Bone weights are then remapped; an index with no match becomes 0
            // with weight 0, and the other weights are not rescaled.
            Transform[] finalFrames = role.Data.Skeleton.Value.Skeleton.GetComponentsInChildren<Transform>();
            List<Transform> SkeletonBones = new List<Transform>(finalFrames);
            Transform[] allbonesinRole = role.AvatarRole.RootBone.GetComponentsInChildren<Transform>();
            List<Transform> currenFrames = new List<Transform>(allbonesinRole); //渲染器新的骨骼列表
            List<Transform> allBones = new List<Transform>();  //骨骼 列表
            List<string> allBonesTreansnames = new List<string>();

            foreach (var b in allbonesinRole)
            {//先赋值能找到的骨骼到总骨骼列表中
                if (b == null)
                    continue;
                allBones.Add(b);
            }
            //过滤骨骼 开始↓
            Debug.Log("Start::" + skin.gameObject.name);
            List<Transform> NewBones = new List<Transform>();  //骨骼 列表
            Transform oldRootBone = skin.rootBone;
            for (int i = 0; i < skin.bones.Length; i++)
            {
                string Bonename = skin.bones[i].name;
                // NewBones holds each resolved bone once, in the order bones were first resolved,
                // so several skin bones can collapse onto one ancestor.
                if (!NewBones.Exists(b => b.name == Bonename))
                {
                    Transform newbone = FindBoneToAdd(Bonename, allBones, SkeletonBones);
                    if (newbone != null)
                    {
                        if (!NewBones.Exists(b => b.name == newbone.name))
                            NewBones.Add(newbone);
                    }
                }
            }
            //处理骨骼表 2016年9月8日. 找到对应骨骼列表中存在的骨骼节点，赋值
            skin.rootBone = FindSkinRootBone(oldRootBone, NewBones);
            // The old bone array is kept because the existing weights index into it.
            Transform[] oldSkinBones = skin.bones;
            skin.bones = NewBones.ToArray();
            //顶点重新进行映射
            Mesh sharedMesh = skin.sharedMesh;
            BoneWeight[] boneweights = sharedMesh.boneWeights;
            List<BoneWeight> boneWeightArrayNew = new List<BoneWeight>();
            foreach (var BW in boneweights)
            {
                // Each weight's bone is taken from the old array, then looked up in NewBones by
                // name, walking up its parents until one matches.
                Transform boneT0 = oldSkinBones[BW.boneIndex0];
                Transform boneT1 = oldSkinBones[BW.boneIndex1];
                Transform boneT2 = oldSkinBones[BW.boneIndex2];
                Transform boneT3 = oldSkinBones[BW.boneIndex3];
                int[] boneindexinBone = new int[4] { -1, -1, -1, -1 };
                // FindNewBoneIndex has no stop for a null parent, so every weighted bone needs a
                // same-named bone in NewBones or an ancestor with one.
                boneindexinBone[0] = FindNewBoneIndex(SkeletonBones, NewBones.ToArray(), boneT0);
                boneindexinBone[1] = FindNewBoneIndex(SkeletonBones, NewBones.ToArray(), boneT1);
                boneindexinBone[2] = FindNewBoneIndex(SkeletonBones, NewBones.ToArray(), boneT2);
                boneindexinBone[3] = FindNewBoneIndex(SkeletonBones, NewBones.ToArray(), boneT3);

                float[] boneWeights = new float[4] { BW.weight0, BW.weight1, BW.weight2, BW.weight3 };
                BoneWeight newbw = new BoneWeight();
                // A weight of 0.3 on a bone with no match becomes index 0 with weight 0, leaving
                // that vertex with a total weight of 0.7.
                newbw.boneIndex0 = boneindexinBone[0] == -1 ? 0 : boneindexinBone[0];
                newbw.boneIndex1 = boneindexinBone[1] == -1 ? 0 : boneindexinBone[1];
                newbw.boneIndex2 = boneindexinBone[2] == -1 ? 0 : boneindexinBone[2];
                newbw.boneIndex3 = boneindexinBone[3] == -1 ? 0 : boneindexinBone[3];
                newbw.weight0 = boneindexinBone[0] == -1 ? 0 : boneWeights[0];
                newbw.weight1 = boneindexinBone[1] == -1 ? 0 : boneWeights[1];
                newbw.weight2 = boneindexinBone[2] == -1 ? 0 : boneWeights[2];
                newbw.weight3 = boneindexinBone[3] == -1 ? 0 : boneWeights[3];
                boneWeightArrayNew.Add(newbw);
            }
            // Writes to the renderer's shared mesh, so every renderer using that mesh sees the
            // remapped weights.
            skin.sharedMesh.boneWeights = boneWeightArrayNew.ToArray();
            Debug.Log("Finished:" + skin.gameObject.name);
        }

        private Transform FindSkinRootBone(Transform OldSkinRootBone, List<Transform> NewBones)
        {
            // Walks from the old root up through its parents until a bone of the same name is in
            // NewBones; there is no stop for a null parent, so some ancestor must match.
            string RootSkinBoneName = OldSkinRootBone.name;
            Transform newRootBone = NewBones.Find(b => b.name == RootSkinBoneName);
            if (newRootBone == null)
            {

                Transform parentBone = OldSkinRootBone.parent;
                return FindSkinRootBone(parentBone, NewBones);

            }
            else
            {
                return newRootBone;
            }
        }

        private Transform FindBoneToAdd(string BoneName, List<Transform> Newbonelist, List<Transform> OldBoneList)
        {
            // Returns the role bone with this name; otherwise it repeats with the parent name of
            // the same-named skeleton bone, and returns null once that chain ends. When no role
            // bone matches, the name must exist in OldBoneList.
            Transform BoneToAddIn_List = Newbonelist.Find(b => b.name == BoneName);
            if (BoneToAddIn_List == null)
            {
                Transform TarBone = OldBoneList.Find(b => b.name == BoneName);
                //如果不存在，则找到父节并进行迭代
                Transform parentBone = TarBone.parent;
                if (parentBone == null)
                {
                    return null;
                }
                return FindBoneToAdd(parentBone.name, Newbonelist, OldBoneList);
            }
            else
            {
                return BoneToAddIn_List;
            }
        }

        /// <summary>
        /// 不考虑根节点的情况下找到对应列表中的索引
        /// </summary>
        /// <param name="OldBoneList"></param>
        /// <param name="NewBones"></param>
        /// <param name="OldBone"></param>
        /// <returns></returns>
        public int FindNewBoneIndex(List<Transform> OldBoneList, Transform[] NewBones, Transform OldBone)
        {
            // Returns the index in NewBones of the bone named like OldBone, or else of its nearest
            // ancestor by name; a new list is built from NewBones on every call, recursive ones
            // included.
            List<Transform> Temp_NewBoneList = new List<Transform>(NewBones);
            int result = -1;
            string BoneName = OldBone.name;
            result = Temp_NewBoneList.FindIndex(b => b.name == BoneName);
            if (result == -1)             //如果不存在，则找到父节并进行迭代
            {
                Transform parentBone = OldBone.parent;
                return FindNewBoneIndex(OldBoneList, NewBones, parentBone);
            }
            else
            {
                return result;
            }
        }
        #endregion


        #region 一些与材质有关的项，移动到这里
        /// <summary>
        /// Matches by file name without extension, so "Cloth01.assetbundle" and "Cloth01" find the
        /// same entry. Skin entries are searched before cloth entries and the first match wins. It
        /// returns null for an empty name, when both lists are empty, or when nothing matches.
        /// </summary>
        protected MatRelativeTex? GetMatInfo(string MatResName)
        {
            if (string.IsNullOrEmpty(MatResName))
                return null;
            var MatName = Path.GetFileNameWithoutExtension(MatResName);
            if (Owner.CharacterSerializedata.SkinMatRelatives.Count == 0 && Owner.CharacterSerializedata.ClothMatRelatives.Count == 0)
            {
                return null;
            }
            List<MatRelativeTex?> allmRelativeInfo = new List<MatRelativeTex?>();
            allmRelativeInfo.AddRange(Owner.CharacterSerializedata.SkinMatRelatives);
            allmRelativeInfo.AddRange(Owner.CharacterSerializedata.ClothMatRelatives);
            // Each entry's Value is read, so neither list may contain null entries.
            int index = allmRelativeInfo.FindIndex(minfo => Path.GetFileNameWithoutExtension(minfo.Value.Matname).Equals(MatName, StringComparison.Ordinal));

            if (index == -1)
                return null;
            else
            {
                return allmRelativeInfo[index];
            }
        }
        #endregion
        #region 找出当前部位对应的相关子部位，如果没有，返回空
        /// <summary>
        /// Returns the loaded subparts that the style config lists for this part, in config order,
        /// skipping names that are not loaded or have no model. It returns null when there is no
        /// owner, descriptor, configured subparts or loaded subpart data. It returns an empty list
        /// when subparts are configured but none are loaded; RemoveUnusedParts and
        /// CheckDataForApply treat these two results differently.
        /// </summary>
        protected List<LoadSubpartResult> GetSubpartinfo(string PartName)
        {
            if (Owner == null)
            {
                Debug.LogFormat("CharacterBase is null ! ");
                return null;
            }
            // rsc is used without a null check, so the owner's style must have a config.
            RoleStyleConfig rsc = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleConfig(Owner.CharacterStyle);
            RolePartDescriptor? rpd = rsc.QueryPartDescriptor(PartName);
            if (rpd == null)
            {
                Debug.LogFormat("the partname:{0} can not find describle in styleconfig!!", PartName);
                return null;
            }
            if (rpd.Value.SubPartsForCombine == null || rpd.Value.SubPartsForCombine.Length == 0)
            {
                return null;
            }

            if (Owner.Data.Subparts == null || Owner.Data.Subparts.Datas == null)
            {
                Debug.LogFormat("cannot find subparts in partname: {0}", PartName);
                return null;
            }
            else
            {
                List<LoadSubpartResult> subresult = new List<LoadSubpartResult>();
                var subParsList = new List<LoadSubpartResult?>(Owner.Data.Subparts.Datas);
                foreach (var subpart in rpd.Value.SubPartsForCombine)
                {
                    // Names are compared with string ==, which is ordinal, and the first loaded
                    // entry for each name is taken.
                    var loadinfo = subParsList.Find(info => info !=null && info.Value.PartName == subpart);
                    if (loadinfo != null && loadinfo != null && loadinfo.Value.SubpartModel!=null)
                    {
                        subresult.Add(loadinfo.Value);
                    }
                   
                }
                return subresult;
            }



        }
        #endregion
    }
}

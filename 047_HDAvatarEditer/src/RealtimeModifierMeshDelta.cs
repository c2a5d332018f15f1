/*
 * Applies weighted mesh deltas (dmap pairs and morph targets) and bone offsets to an avatar's body
 * parts in real time, then commits the chosen weights. Cache gathers a weight for each id from
 * already-combined data or loads what is missing. It then merges the owner's data, and
 * CacheVerties builds one CachedPartData per part: a skinned base mesh with the unselected deltas
 * baked in, plus the selected ids kept as per-vertex delta arrays or blend-shape channels.
 * ModifyDeltaWeight stores a signed weight per id and, once bCacheFinished is set, CaculateMesh
 * re-applies the weights to each part. Apply writes the weights back into the owner's data,
 * rebuilds the skeleton and avatar through ApplyBone, and bakes the final vertices into the shared
 * meshes. A positive weight selects the fatty half of a dmap and a negative one the thin half;
 * ModifiedBoneInfos holds the bone hierarchy in parent-first order for all skinning and bind-pose
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using CommonUtility;
using static HDAvatarEditer.HDAvartarModule;
using UnityEngine;

namespace HDAvatarEditer
{
    /// <summary>
    /// 快捷建模改动meshdelta
    /// </summary>
    public class RealtimeModifierMeshDelta : RealtimeModifierBase<RealtimeModifierMeshDelta.CachedDataType, RealtimeModifierMeshDelta.ModifiedDataType>
    {
        /// <summary>
        /// Set to true only at the end of CacheVerties. Until then ModifyDeltaWeight just stores
        /// weights, and Apply sets IsCleanCached and returns instead of committing anything.
        /// </summary>
        public bool bCacheFinished = false;

        /// <summary>
        /// 是否清空了缓存 ，缓存没有完成时使用
        /// </summary>
        public bool IsCleanCached = false;

        /// <summary>
        /// 使用的HDA ID
        /// </summary>
        public string[] MeshDeltaIDs;
        /// <summary>
        /// 使用装备库数据中其装备库中使用的关键数据ID
        /// </summary>
        public string MeshDeltaIDInData;


        /// <summary>
        /// 标记是否已经修改骨骼
        /// </summary>
        private bool isModifyBones = false;


        /// <summary>
        /// CacheDeltaWeights keeps the caller's array reference itself. It must therefore have one
        /// entry per MeshDeltaIDs element in the same order, because GetDeltaWeight indexes it by
        /// an id's position in MeshDeltaIDs. Before caching ends the weights are only stored;
        /// CacheVerties later calls UpdateVertices, which uses whatever array is held at that
        /// point.
        /// </summary>
        public void ModifyDeltaWeight(float[] InPercentages)
        {
            CacheDeltaWeights = InPercentages;
            if (!bCacheFinished) return;
            UpdateVertices();
        }
        #region Cache datas

        /// <summary>
        /// Signed weight per entry of MeshDeltaIDs, at the same index. For a dmap id, a positive
        /// value drives the fatty half and a negative one drives the thin half, scaled by its
        /// magnitude; a morph id uses the value as is. Cache replaces the array with zeros when it
        /// is null or its length differs from MeshDeltaIDs.
        /// </summary>
        public float[] CacheDeltaWeights { get; set; }


        /// <summary>
        /// Finds the name by linear search in MeshDeltaIDs and returns the weight at the same
        /// index; an unknown name yields 0. Example: ids a and b with weights 0.3 and -0.5 give
        /// -0.5 for b and 0 for c.
        /// </summary>
        public float GetDeltaWeight(string name)
        {
            int temp = MeshDeltaIDs.ToList().FindIndex(w => w == name);
            if (temp < 0) return 0f;
            else return CacheDeltaWeights[temp];
        }


        #endregion


        #region Modify Datas

        /// <summary>
        ///  目前存储的 root  到 最底层 的 一条管线的 骨骼
        /// </summary>
        private List<ModifiedBoneData> ModifiedBoneInfos = new List<ModifiedBoneData>();

        /// <summary>
        /// dmap每个ID对应的骨头的偏移
        /// </summary>
        private List<MeshDeltaBoneOffset> MeshDeltaBoneOffsets = new List<MeshDeltaBoneOffset>();


	
        /// <summary>
        /// Returns one entry per transform, matched by transform name against ModifiedBoneInfos and
        /// kept in input order so that it lines up with the bone list it was built from. A name
        /// with no collected bone leaves a null entry. The overload below, which takes names, works
        /// the same way.
        /// </summary>
        ModifiedBoneData[] GetBoneInfos(Transform[] Bones)
        {
            var result = new List<ModifiedBoneData>();
            foreach (var bone in Bones)
            {
                var tempresult = ModifiedBoneInfos.Find(i => i.BoneName == bone.name);
                result.Add(tempresult);
            }
            return result.ToArray();
        }
        ModifiedBoneData[] GetBoneInfos(string[] BonesName)
        {
            var result = new List<ModifiedBoneData>();
            foreach (var bonename in BonesName)
            {
                var tempresult = ModifiedBoneInfos.Find(i => i.BoneName == bonename);
                result.Add(tempresult);
            }
            return result.ToArray();
        }

        /// <summary>
        /// 计算dmap影响的骨骼的长度
        /// </summary>
        /// <param name="BottomBoneName"></param>
        /// <returns></returns>
        float CaculateDeltaPos(string BottomBoneName, List<BoneInfo> boneinfos,out float distanceInBone)
        {
            // Compares the vector from the given bone to the bone named Bip_root in the original
            // pose (OrginBoneMatrix) with the same vector in the current BoneMatrixToWorld of the
            // passed list. It returns the change along y and outputs the current length. Example:
            // original root (0,1,0) and bottom (0,0,0); current root (0,1.2,0) and bottom (0,0,0):
            // the result is 0.2 and distanceInBone is 1.2. Both bones must be present in
            // ModifiedBoneInfos and in boneinfos.
            string MidlleBoneName = "Bip_root";
            var indexInOrigin = ModifiedBoneInfos.FindIndex(i => i.BoneName == MidlleBoneName);
            var Root = ModifiedBoneInfos[indexInOrigin];
            // MultiplyPoint of the zero vector yields the matrix's translation, which is where the
            // bone's origin sits in that space.
            Vector3 RootPosInorigin = Root.OrginBoneMatrix.MultiplyPoint(Vector3.zero);
            var index = boneinfos.FindIndex(i => i.BoneName == MidlleBoneName);
            Vector3 RootPosInNow = boneinfos[index].BoneMatrixToWorld.MultiplyPoint(Vector3.zero);
            var indexInOrigin1 = ModifiedBoneInfos.FindIndex(i => i.BoneName == BottomBoneName);
            Vector3 BottomPosInorigin = ModifiedBoneInfos[indexInOrigin1].OrginBoneMatrix.MultiplyPoint(Vector3.zero);
            BoneInfo bottom= boneinfos.Find(i => i.BoneName == BottomBoneName);
            Vector3 BottomPosInNow = bottom.BoneMatrixToWorld.MultiplyPoint(Vector3.zero);
            Vector3 rootdistance= RootPosInorigin - BottomPosInorigin;
            Vector3 bonedistance = RootPosInNow - BottomPosInNow;
            Vector3 deltaDistance = bonedistance - rootdistance;
            distanceInBone = bonedistance.magnitude;
            return deltaDistance.y;
        }

        /// <summary>
        /// 更换Avatar  该方法必须重写 外部调用
        /// </summary>
        public void ChangeAvatar()
        {
            // Builds a new Avatar from a copy of the role's current BoneInfos and assigns it to
            // the role. Root motion is switched off during the swap and set to true afterwards,
            // whatever its earlier value was. ApplyBone calls this right after saving the
            // skeleton, so the new avatar is built from the saved bone data.
            List<BoneInfo> BoneInfos = new List<BoneInfo>(Owner.AvatarRole.BoneInfos);
            Animator animator = Owner.AvatarRole.GetComponent<Animator>();
            animator.applyRootMotion = false;
            Avatar TempAvatar = Owner.AvatarRole.CreateNewAvatar(BoneInfos.ToArray());
            Owner.AvatarRole.avatar = TempAvatar;
            animator.applyRootMotion = true;
        }



		
        /// <summary>
        /// 更新Dmap骨骼数据
        /// </summary>
        private void UpdateModifiedBoneInfo()
        {
            // Collection appends to the existing list, so the list is cleared first.
            ModifiedBoneInfos.Clear();
            // The walk starts at the role's root bone and visits each parent before its children,
            // so the list is parent-first. The loop below depends on that order to read a parent's
            // matrix that has already been rebuilt in this pass.
            CollectModifiedBoneInfo(ref ModifiedBoneInfos, Owner.AvatarRole.RootBone);

            foreach (var data in ModifiedBoneInfos)
            {
                // A bone with no collected parent uses its local TRS as its full matrix.
                // BoneMatrix comes from the current local values and OrginBoneMatrix from the
                // original ones, so the two chains can later be chosen per bone or compared.
                if (data.Parent == null)
                {
                    data.BoneMatrix = Matrix4x4.TRS(data.BonePosition, data.BoneRotation, data.BoneScale);
                    data.OrginBoneMatrix = Matrix4x4.TRS(data.OrginPosition, data.OrginRotation, data.OrginScale);
                }
                else
                {
                    // Parent matrix times local TRS gives the bone's matrix relative to the top of
                    // the collected hierarchy. Because ModifiedBoneData is a class, assigning
                    // through the foreach variable updates the entry in the list.
                    data.BoneMatrix = data.Parent.BoneMatrix * Matrix4x4.TRS(data.BonePosition, data.BoneRotation, data.BoneScale);
                    data.OrginBoneMatrix = data.Parent.OrginBoneMatrix * Matrix4x4.TRS(data.OrginPosition, data.OrginRotation, data.OrginScale);
                }
            }
        }

        /// <summary>
        /// Adds one ModifiedBoneData for the node and then recurses into its children. If the role
        /// has no BoneInfo with the node's name, the node and its whole subtree are left out. The
        /// parent link is found by name among entries already added, so a node whose parent was not
        /// collected gets a null Parent and is treated as a root.
        /// </summary>
        private void CollectModifiedBoneInfo(ref List<ModifiedBoneData> datalist, Transform node)
        {
            var oldbone = Owner.AvatarRole.QueryBoneInfo(info => info.BoneName == node.name);
            if (!oldbone.HasValue) return;
            if (!oldbone.HasValue) return;
            var bone = oldbone.Value;
            var result = new ModifiedBoneData()
            {
                BoneName = node.gameObject.name,
                BonePosition = bone.LocalTranslate,
                BoneRotation = bone.LocalRotation,
                BoneScale = bone.LocalScale,
                OrginPosition = bone.OriginTranslation,
                OrginRotation = bone.OriginRotation,
                OrginScale = bone.OriginScale,
                ShapeBindPose = bone.BindPoseForShapeMatrix,
                AnimBindPose = bone.BindPoseForAnimMatrix,
                Parent = node.parent == null ? null :datalist.Find(d => d.BoneName == node.parent.gameObject.name),
                BposeWithoutModelBone=bone.BPoseForShapeWithoutModelBone
            };
            // The entry is added before recursing so that each child can find it as its parent.
            datalist.Add(result);
            int childcount = node.childCount;
            for (int i = 0; i < childcount; i++)
            {
                CollectModifiedBoneInfo(ref datalist, node.GetChild(i));
            }
        }

        /// <summary>
        /// 加载dmap配置表
        /// </summary>
        /// <param name="Finished"></param>
        public void LoadDmapRes(Action Finished)
        {
            // For each id, an entry that already exists in the combined dmap data only copies its
            // Value into the weight slot at the same index. Otherwise two loads are started, for
            // the id with the suffix _1 and with the suffix _0; each passes the current weight to
            // ChangeDmap and resolves when its callback fires. CacheDeltaWeights must already hold
            // one slot per id.
            var promises = new List<IPromise>();
            for (int Index = 0; Index < MeshDeltaIDs.Length; Index++)
            {
                var MeshDeltaID = MeshDeltaIDs[Index];

                Debug.Log("Meshid: " + MeshDeltaID);
                //0 为际瘦 1 为际胖
                var data = Owner.Data.CombineDmapDatas.GetData(MeshDeltaID);
				
                if (data.HasValue)
                {
                    this.CacheDeltaWeights[Index] = data.Value.Value;
                }
                else
                {
                    var p1 = new Promise<object>((fp, data1) =>
                    {
                        string fattyid = MeshDeltaID + "_1";
                        var resId = new ResId("", fattyid, RESTYPE.XmlFile.ToString());
                        Owner.ChangeDmap(resId, () => { fp.Resolve(null); }, this.CacheDeltaWeights[Index]);
                    });
                    p1.Start();

                    var p2 = new Promise<object>((tp, data1) =>
                    {
                        string thiid = MeshDeltaID + "_0";
                        var resId = new ResId("", thiid, RESTYPE.XmlFile.ToString());
                        Owner.ChangeDmap(resId, () => { tp.Resolve(null); },this.CacheDeltaWeights[Index]);
                    });
                    p2.Start();

                    promises.Add(p1);
                    promises.Add(p2);
                }
            }
            // Finished is handed to Promise.all over the loads collected above.
            var pall = Promise.all<object>((allp, data) => { Finished(); }, promises.ToArray());

        }

        /// <summary>
        /// Starts a DownLoadMorph request with weight 0 for every id in MeshDeltaIDs, whatever its
        /// kind, and hands Finished to Promise.all over those requests. Cache calls this when a
        /// single morph id has no data, so every id is requested again.
        /// </summary>
        public void LoadMorphRes(Action Finished)
        {

            var promises = new List<IPromise>();
            for (int Index = 0; Index < MeshDeltaIDs.Length; Index++)
            {
                var MeshDeltaID = MeshDeltaIDs[Index];
                var resId = new ResId("", MeshDeltaID, RESTYPE.XmlFile.ToString());
                var p1 = new Promise<object>((p, data1) =>
                {
                    Owner.DownLoadMorph(resId, () => { p.Resolve(null); }, 0f);
                });
                p1.Start();
                promises.Add(p1);
            }
            var pall = Promise.all<object>((allp, data) => { Finished(); }, promises.ToArray());
        }

        /// <summary>
        /// 缓存最后顶点数据
        /// </summary>
        private void CacheVerties()
        {
            // When Apply ran before caching finished, IsCleanCached is set and nothing is cached
            // here. bCacheFinished then stays false, and later weight changes are only stored.
            if (this.IsCleanCached)
            {

            }
            else
            {
                if (Owner == null)
                {
                    Debug.LogFormat("CharacterBase is null ! ");
                    return;
                }
                // Rebuilds ModifiedBoneInfos and its matrices from the role's current bone data;
                // the skinning matrices further down are read from it.
                UpdateModifiedBoneInfo();

                // isModifyBones ends up holding the value for the last dmap id in MeshDeltaIDs
                // that has combined data: true when that dmap has bone adjustments. Example: ids A
                // (adjusts bones) followed by B (does not) leave it false. The flag then applies
                // to every part and every dmap below.
                for (int i = 0; i < MeshDeltaIDs.Length; i++)
                {
                    string MeshDeltaID = MeshDeltaIDs[i];
                   
                    if (IsDmapID(MeshDeltaID))
                    {
                        var datalist = new List<DMapLoadResult?>(Owner.Data.CombineDmapDatas.Datas);
                        var result =
                            datalist.Find(dmap => dmap.HasValue && dmap.Value.DMapID == MeshDeltaID);
                        if (result.HasValue)
                        {
                            isModifyBones = result.Value.AdjustBonesInDmap != null && result.Value.AdjustBonesInDmap.Count > 0 ? true : false;
                        }
                    }
                }


                // Without a style config for the owner's CharacterStyle, caching stops here before
                // bCacheFinished is set, just as it does when Owner is missing.
                var StyleConfig = HDModuleHandle.ResMgr.GetRoleStyleConfig(Owner.CharacterStyle);
                if (StyleConfig == null)
                {
                    Debug.LogFormat("StyleConfig is null ! :{0}", Owner.CharacterStyle);
                    return;
                }

                // One entry per body part name; a part name seen a second time is skipped.
                var cachedDataList = new List<CachedPartData>();

                var combineDatas = Owner.Data.CombineBodyPartDatas;
				
                // For each part the code starts from the original vertices and normals and bakes
                // in the deltas that MeshDeltaIDs does not select. It records the selected ones as
                // delta arrays or blend-shape channels, skins the result to the current bones and
                // writes it to the part's mesh.
                foreach (var part in combineDatas.Datas)
                {
                    var BodypartType = part.Value.PartName;
                    var desc = StyleConfig.QueryPartDescriptor(BodypartType);
                    if (!desc.HasValue)
                    {
                        Debug.LogWarningFormat("cannot find desc in part:{0}", BodypartType);
                        continue;
                    }
                    // Parts that accept neither dmaps nor morphs get no cache entry, so
                    // CaculateMesh and ApplyVertices leave them alone.
                    if (!desc.Value.isAcceptDMap && !desc.Value.isAcceptMorph)
                    {
                        Debug.LogWarningFormat("the part {0} is has not dmap or morph!", BodypartType);
                        continue;
                    }
                    //建模后的vert数据
                    CachedPartData cachedData = new CachedPartData();
					
                    //判断是否已有数据缓存
                    var index = cachedDataList.FindIndex(d => d.PartName == BodypartType);
                    // A new entry copies the part's source arrays and is added to the list now.
                    // The local struct is written back at the end of the part because the list
                    // holds its own copy.
                    if (index == -1)
                    {
                        cachedData = new CachedPartData();
                        cachedData.PartName = BodypartType;
                        cachedData.SetInputVertices(part.Value.Vertices);
                        cachedData.SetInputNormals(part.Value.Normals);
                        cachedDataList.Add(cachedData);
                        index = cachedDataList.Count - 1;
                    }
                    else
                    {
                        Debug.Log("has exist cachedata!!!!");
                        continue;
                    }

                    // TempMeshDeltaIDs is the selection test. A dmap whose Name equals the fatty
                    // or thin name of one of these ids becomes an effective delta; any other dmap
                    // is baked into the base.
                    var TempMeshDeltaIDs = new List<string>(MeshDeltaIDs);
                    var EffectiveDeltaIDs = new List<DeltaIDInfo>();

                    if (desc.Value.isAcceptDMap)
                    {
                        //建模用到的所有Dmap中属于datalist这一块的顶点
                        var InputVerts = new Vector3[part.Value.VertexCount];
                        // InputVerts and InputNorms collect the baked offsets of the non-bone
                        // branch. They start at zero and are added to the cache once, after the
                        // loop.
                        var InputNorms = new Vector3[part.Value.VertexCount];
                        foreach (var item in Owner.Data.CombineDmapDatas.Datas)
                        {
                            if (!item.HasValue)
                                continue;

                            // Dmaps that have no data for this part and model are ignored.
                            var verticesinfo = item.Value.GetVerticesInfoByName(BodypartType , part.Value.ModelName);
							
                            if (!verticesinfo.HasValue)
                                continue;
							
                            // With bone adjustments, the selected halves are kept as raw
                            // per-vertex arrays so that CaculateMesh can add them on the CPU.
                            // Without bone adjustments, each selected half becomes a blend-shape
                            // channel on the part.
                            if (isModifyBones)
                            {
                                // A match against the fatty name of a selected id fills the
                                // positive arrays of the entry keyed by DMapID, and a match
                                // against the thin name below fills the negative arrays. Both
                                // halves of one dmap therefore end up in a single DeltaIDInfo,
                                // whichever half is met first.
                                if (TempMeshDeltaIDs.Exists(id =>
                                {
                                    var name = DMapLoadResult.GetDmapNameByDmapId(id,true);
                                    return item.Value.Name == name;
                                }))
                                {
                                    var i = EffectiveDeltaIDs.FindIndex(info => info.DeltaIDName == item.Value.DMapID);
                                    if (i == -1)
                                    {
                                        EffectiveDeltaIDs.Add(new DeltaIDInfo()
                                        {
                                            DeltaIDName = item.Value.DMapID,
                                            isMorph = false,
                                            isModifyBone = isModifyBones,
                                            PositiveDeltaVertex = verticesinfo.Value.vertices,
                                            PositiveDeltaNormal = verticesinfo.Value.normals,
                                            NegativeDeltaVertex = null,
                                            NegativeDeltaNormal = null,
                                        });
                                    }
                                    else
                                    {
                                        // DeltaIDInfo is a struct, so the entry is copied out,
                                        // changed and stored back; changing only the copy would
                                        // leave the list unchanged.
                                        var t = EffectiveDeltaIDs[i];
                                        t.PositiveDeltaVertex = verticesinfo.Value.vertices;
                                        t.PositiveDeltaNormal = verticesinfo.Value.normals;
                                        EffectiveDeltaIDs[i] = t;
                                    }
                                }
                                else if (TempMeshDeltaIDs.Exists(id =>
                                {
                                    var name = DMapLoadResult.GetDmapNameByDmapId(id,false);
                                    return item.Value.Name == name;

                                }))
                                {
                                    var i = EffectiveDeltaIDs.FindIndex(info => info.DeltaIDName == item.Value.DMapID);
                                    if (i == -1)
                                    {
                                        EffectiveDeltaIDs.Add(new DeltaIDInfo()
                                        {
                                            DeltaIDName = item.Value.DMapID,
                                            isMorph = false,
                                            isModifyBone = isModifyBones,
                                            PositiveDeltaVertex = null,
                                            PositiveDeltaNormal = null,
                                            NegativeDeltaVertex = verticesinfo.Value.vertices,
                                            NegativeDeltaNormal = verticesinfo.Value.normals,
                                        });
                                    }
                                    else
                                    {
                                        var t = EffectiveDeltaIDs[i];
                                        t.NegativeDeltaVertex = verticesinfo.Value.vertices;
                                        t.NegativeDeltaNormal = verticesinfo.Value.normals;
                                        EffectiveDeltaIDs[i] = t;
                                    }
                                }
                                else
                                {
                                    //累加vert偏移
                                    if (verticesinfo.Value.vertices != null && verticesinfo.Value.vertices.Length > 0)
                                    {
                                        // Unselected dmaps are added straight into the cached
                                        // vertices, scaled by their own Value. The delta array is
                                        // indexed up to the cache's vertex count, so it must be at
                                        // least that long.
                                        for (int i = 0; i < cachedData.InputVertices.Length; i++)
                                        {
                                            cachedData.InputVertices[i] += verticesinfo.Value.vertices[i] * item.Value.Value;
                                        }
                                    }
                                    if (verticesinfo.Value.normals != null && verticesinfo.Value.normals.Length > 0)
                                    {
                                        for (int i = 0; i < cachedData.InputNormals.Length; i++)
                                        {
                                            cachedData.InputNormals[i] += verticesinfo.Value.normals[i] * item.Value.Value;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (TempMeshDeltaIDs.Exists(id =>
                                {
                                    var name = DMapLoadResult.GetDmapNameByDmapId(id,true);
                                    return item.Value.Name == name;
                                }))
                                {
                                    var i = EffectiveDeltaIDs.FindIndex(e => e.DeltaIDName == item.Value.DMapID);
                                    if (i == -1)
                                    {
                                        // AddBlendShape returns the channel index that
                                        // CaculateMesh later drives with the positive weight.
                                        // isModifyBone is false on this branch, so the GPU step
                                        // and the vertex path in CaculateMesh skip these entries.
                                        EffectiveDeltaIDs.Add(new DeltaIDInfo()
                                        {
                                            DeltaIDName = item.Value.DMapID,
                                            isMorph = false,
                                            isModifyBone = isModifyBones,
                                            PositiveDeltaVertex = null,
                                            NegativeDeltaVertex = null,
                                            PositiveBlendShapeChannel =
                                                Owner.AvatarRole.AddBlendShape(BodypartType, item.Value.Name,
                                                    verticesinfo.Value.vertices, verticesinfo.Value.normals)
                                        });
                                    }
                                    else
                                    {
                                        var t = EffectiveDeltaIDs[i];
                                        t.PositiveBlendShapeChannel =
                                                Owner.AvatarRole.AddBlendShape(BodypartType, item.Value.Name,
                                                    verticesinfo.Value.vertices, verticesinfo.Value.normals);
                                        EffectiveDeltaIDs[i] = t;
                                    }
                                }
                                else if (TempMeshDeltaIDs.Exists(id =>
                                {
                                    var name = DMapLoadResult.GetDmapNameByDmapId(id, false);
                                    return item.Value.Name == name;

                                }))
                                {
                                    var i = EffectiveDeltaIDs.FindIndex(e => e.DeltaIDName == item.Value.DMapID);
                                    if (i == -1)
                                    {
                                        EffectiveDeltaIDs.Add(new DeltaIDInfo()
                                        {
                                            DeltaIDName = item.Value.DMapID,
                                            isMorph = false,
                                            isModifyBone = isModifyBones,
                                            PositiveDeltaVertex = null,
                                            NegativeDeltaVertex = null,
                                            NegativeBlendShapeChannel =
                                                Owner.AvatarRole.AddBlendShape(BodypartType, item.Value.Name,
                                                    verticesinfo.Value.vertices, verticesinfo.Value.normals)
                                        });
                                    }
                                    else
                                    {
                                        var t = EffectiveDeltaIDs[i];
                                        t.NegativeBlendShapeChannel =
                                                Owner.AvatarRole.AddBlendShape(BodypartType, item.Value.Name,
                                                    verticesinfo.Value.vertices, verticesinfo.Value.normals);
                                        EffectiveDeltaIDs[i] = t;
                                    }
                                }
                                else
                                {
                                    //MeshDelta卡形变值为0 不进行形变 
                                    if (item.Value.Value <= 0f)
                                    {
                                        continue;
                                    }
                                    //累加vert偏移
                                    if (verticesinfo.Value.vertices != null && verticesinfo.Value.vertices.Length > 0 && cachedData.InputVertices.Length == verticesinfo.Value.vertices.Length)
                                    {
                                        // Offsets are accumulated only when the delta has exactly
                                        // the part's vertex count; an array of another length is
                                        // left out without a message.
                                        for (int i = 0; i < InputVerts.Length; i++)
                                        {
                                            InputVerts[i] += verticesinfo.Value.vertices[i] * item.Value.Value;
                                        }
                                    }
                                    if (verticesinfo.Value.normals != null && verticesinfo.Value.normals.Length > 0 && cachedData.InputNormals.Length==verticesinfo.Value.normals.Length)
                                    {
                                        for (int i = 0; i < InputNorms.Length; i++)
                                        {
                                            InputNorms[i] += verticesinfo.Value.normals[i] * item.Value.Value;
                                        }
                                    }
                                }
                            }


                        }

                        // Adds the summed offsets of all baked dmaps to the cached base in a
                        // single pass.
                        cachedData.AddInputVertices(InputVerts);
                        cachedData.AddInputNormals(InputNorms);
                    }
                    else
                    {
                        // A part that accepts only morphs stops here. It keeps its unmodified
                        // vertices in the list and gets no skinning and no mesh write.
                        Debug.LogFormat("the part:{0} cannot accept dmap!", BodypartType);
                        continue;
                    }

					
                    if (desc.HasValue)
                    {
                        // Morph data is used only when the part accepts morphs and the combined
                        // morph set is non-empty.
                        if (desc.Value.isAcceptMorph && Owner.Data.CombineMorphdatas.Datas != null && Owner.Data.CombineMorphdatas.Datas.Length > 0)
                        {
                            var MorphInputVerts = new Vector3[part.Value.VertexCount];
                            var MorphInputNorms = new Vector3[part.Value.VertexCount];
                            foreach (var item in Owner.Data.CombineMorphdatas.Datas)
                            {
                                if (!item.HasValue)
                                    continue;
                                //顶点形变
                                if (TempMeshDeltaIDs.Exists(id => item.Value.Name == id))
                                {
                                    // A morph whose Name equals a selected id becomes a
                                    // blend-shape channel with vertex, normal and tangent deltas.
                                    // It is marked as a morph and never as bone-modifying, and
                                    // every part it applies to adds its own channel.
                                    EffectiveDeltaIDs.Add(new DeltaIDInfo()
                                    {
                                        DeltaIDName = item.Value.Name,
                                        isMorph = true,
                                        isModifyBone = false,
                                        PositiveDeltaVertex = null,
                                        NegativeDeltaVertex = null,
                                        PositiveBlendShapeChannel = Owner.AvatarRole.AddBlendShape(BodypartType, item.Value.Name, item.Value.BSInfo.deltVerts, item.Value.BSInfo.deltNormals, item.Value.BSInfo.deltTangents)
                                    });
                                }
                                else
                                {
                                    //累加vert偏移
                                    if (cachedData.InputVertices.Length==item.Value.BSInfo.deltVerts.Length&&item.Value.BSInfo.deltVerts.Length>0 && item.Value.BSInfo.deltVerts.Length==cachedData.InputNormals.Length&&item.Value.BSInfo.deltVerts.Length==item.Value.BSInfo.deltNormals.Length)
                                    {
                                        // Unselected morphs are baked in, scaled by MorphValue,
                                        // but only when their delta vertices and normals both
                                        // match the cached vertex and normal counts.
                                        for (int i = 0; i < cachedData.InputNormals.Length; i++)
                                        {
                                            MorphInputVerts[i] += item.Value.BSInfo.deltVerts[i] * item.Value.MorphValue ;
                                            MorphInputNorms[i] += item.Value.BSInfo.deltNormals[i] * item.Value.MorphValue;
                                        }
                                    }
                                }

                            }
                            cachedData.AddInputVertices(MorphInputVerts);
                            cachedData.AddInputNormals(MorphInputNorms);

                        }
                    }


                    // Stored before skinning because the GPU step walks these entries.
                    cachedData.EffectiveDeltaIDs = EffectiveDeltaIDs.ToArray();

                   
                    //new part
                    if (GlobalConfig.isEnableComputeShader)
                    {
                        // Both paths replace InputVertices with the vertices skinned by the
                        // current bone matrices; GlobalConfig.isEnableComputeShader picks the
                        // compute-shader path.
                        UpdateMeshCacheByBone_GPU(part.Value, ref cachedData);
                    }
                    else
                    {
                        UpdateMeshCacheByBone_CPU(part.Value, ref cachedData);
                    }
                    // ModelsInBody is searched by part name. When no model is found the mesh is
                    // not written, but the cache entry is still kept.
                    var one = Owner.AvatarRole.ModelsInBody.Find(p => p.PartName == BodypartType);
                    if (one.model != null)
                    {
                        var renderer = one.model.GetComponent<SkinnedMeshRenderer>();
                        // New lists are passed to the mesh, so the cache arrays stay the base that
                        // CaculateMesh starts from.
                        renderer.sharedMesh.SetVertices(new List<Vector3>(cachedData.InputVertices));
                        renderer.sharedMesh.SetNormals(new List<Vector3>(cachedData.InputNormals));

                       

                        renderer.sharedMesh.RecalculateBounds();
                        NormalSolver.RecalculateNormals(renderer.sharedMesh, 60f);
                    }
                    // Writes the finished struct back into the list; until this line,
                    // EffectiveDeltaIDs and any replaced arrays exist only on the local copy.
                    cachedDataList[index] = cachedData;
                }


             

                //缓存最后顶点数据
                var CachedData = new CachedDataType();
                // The cache is published and bCacheFinished is set before UpdateVertices runs, so
                // the weights held in CacheDeltaWeights are applied right away through
                // CaculateMesh.
                CachedData.PartDatas = cachedDataList.ToArray();
                this.CachedData = CachedData;
                bCacheFinished = true;
                UpdateVertices();
            }
        }

        /// <summary>
        /// Gathers a weight for each id, loads missing data, then combines the owner's data and
        /// builds the vertex cache. The weight array is replaced with zeros only when it is null or
        /// the wrong length, so correctly sized weights set through ModifyDeltaWeight survive. Ids
        /// containing the fixed substring tested below are skipped and keep their current weight.
        /// Each remaining id gets one promise, and CacheVerties runs after CombineDatas from
        /// Promise.all over them.
        /// </summary>
        public override void Cache()
        {
            Debug.Log(CommonUtility.CommonUtility.ToYellow("entercache id: ") + MeshDeltaIDs);
            if (this.CacheDeltaWeights == null || this.CacheDeltaWeights.Length != MeshDeltaIDs.Length)
            {
                this.CacheDeltaWeights = new float[MeshDeltaIDs.Length];
                for (int i = 0; i < this.CacheDeltaWeights.Length; i++)
                {
                    this.CacheDeltaWeights[i] = 0f;
                }
            }

            var promises = new List<IPromise>();
            for (int Index = 0; Index < MeshDeltaIDs.Length; Index++)
            {
                bool bshoe = MeshDeltaIDs[Index].Contains("WomenXieXuan");
				if (bshoe) continue;
                var promise = new Promise<object>((p, data) =>
                {
                    string MeshDeltaID = MeshDeltaIDs[Index];
                    if (IsDmapID(MeshDeltaID) || bshoe)
                    {
                        //fattydata
                        List<IPromise> cachepromises = new List<IPromise>();

                        string fattyid = DMapLoadResult.GetDmapNameByDmapId(MeshDeltaID,true);
                        var fattydata = Owner.Data.CombineDmapDatas.GetData(fattyid);
                        // A missing fatty half is loaded with ChangeDmap; when it is present, a
                        // positive Value becomes the weight for this id.
                        if (!fattydata.HasValue)
                        {
                            var p1 = new Promise<object>((fp, fpdata) =>
                            {
                                var resId = new ResId("", fattyid, RESTYPE.XmlFile.ToString());
                                Owner.ChangeDmap(resId, () => { fp.Resolve(null); });
                            });
                            p1.Start();
                            cachepromises.Add(p1);
                        }
                        else//已有数据。设置权重
                        {
                            if (fattydata.Value.Value > 0)
                                this.CacheDeltaWeights[Index] = fattydata.Value.Value;
                        }

                        //thindata
                        string thinid = DMapLoadResult.GetDmapNameByDmapId(MeshDeltaID,false);
                        var thindata = Owner.Data.CombineDmapDatas.GetData(thinid);
                        if (!thindata.HasValue)
                        {
                            var p2 = new Promise<object>((tp, tpdata) =>
                            {
                                string thiid = MeshDeltaID + "_0";
                                var resId = new ResId("", thiid, RESTYPE.XmlFile.ToString());
                                Owner.ChangeDmap(resId, () => { tp.Resolve(null); });
                            });
                            p2.Start();
                            cachepromises.Add(p2);
                        }
                        else//已有数据。设置权重
                        {
                            // The thin half is checked after the fatty one, so when both have
                            // positive values the weight ends up negative. Example: fatty 0.3 and
                            // thin 0.2 give -0.2.
                            if (thindata.Value.Value > 0)
                                this.CacheDeltaWeights[Index] = -thindata.Value.Value;
                        }

                        // With nothing to load, the per-id promise resolves at once; otherwise it
                        // resolves through Promise.all over its own loads.
                        if (cachepromises == null || cachepromises.Count == 0)
                        {
                            p.Resolve(null);
                        }
                        else
                        {
                            Promise.all<object>(cachepromises.ToArray(), (allp, allpdata) => { p.Resolve(null); });
                        }

                    }
                    else
                    {
                        //变形体系数保存在MorphDatas里面，此处使用MorphDatas的数据作为变形体的系数
                        var morphdata = Owner.Data.CombineMorphdatas.GetData(MeshDeltaID);
                        // Morph ids take their weight from the combined MorphValue. Without that
                        // data LoadMorphRes is run and the weight keeps its previous value.
                        if (morphdata.HasValue)
                        {
                            CacheDeltaWeights[Index] = morphdata.Value.MorphValue;
                            p.Resolve(null);
                        }
                        else
                        {
                            LoadMorphRes(() => { p.Resolve(null); });
                        }
                    }
                });
                promise.Start();
                promises.Add(promise);
            }
            // CombineDatas runs first so that CacheVerties reads Owner.Data's combined sets only
            // after every per-id promise of this call has resolved.
            var pAll = Promise.all<object>(promises.ToArray(), (ap, data) =>
            {
                Owner.Data.CombineDatas(Owner.CharacterStyle);


                CacheVerties();
            });

        }

        /// <summary>
        /// 判断是否是dmapid
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        bool IsDmapID(string id)
        {
            // An id counts as a dmap when the resource manager returns dmap info for it under the
            // owner's style and physique; an id that parses to -1 is rejected before that lookup.
            // Most callers treat every other id as a morph.
            int i = -1;
            int.TryParse(id, out i);
            if (i == -1)
            {
                return false;
            }

            var info = HDModuleHandle.ResMgr.GetDmapInfoByID(Owner.CharacterStyle, Owner.RolePhysique, id);
            
            if (info == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 查询该部位缓存的顶点信息
        /// </summary>
        /// <param name="name">部位名称</param>
        /// <returns></returns>
        CachedPartData? QueryPartCache(string name)
        {
            // Returns a copy of the first entry with that part name, or null. CachedData is filled
            // only at the end of CacheVerties, so this is meant for use after bCacheFinished is
            // set.
            foreach (var part in CachedData.PartDatas)
            {
                if (part.PartName == name)
                    return part;
            }
            return null;
        }
        /// <summary>
        /// 更新一个部位数据的缓存 CPU
        /// </summary>
        /// <param name="data"></param>
        private void UpdateMeshCacheByBone_CPU(CacheMeshInfo part, ref CachedPartData data)
        {
            // Looks up the model by part name to learn whether to use the bind poses without model
            // bones. It then builds one matrix per bone name and skins the cached vertices with
            // the part's bone weights on the CPU; the result replaces InputVertices.
            var VertexInput = new List<Vector3>(data.InputVertices);
            var TempPart = Owner.AvatarRole.ModelsInBody.Find(p => p.PartName == part.PartName);
            var Matrixes = CaculateAllBonesMatrixes(part.BoneNames, TempPart.isinflueceByModelBone);
            Vector3[] outputvertices = new Vector3[data.InputVertices.Length];
            VertexProcessHelper.SkinVertex(data.InputVertices, part.BoneWeights, Matrixes, ref outputvertices);
            data.SetInputVertices(outputvertices);
        }
        /// <summary>
        /// 更新一个部位数据的缓存 GPU
        /// </summary>
        /// <param name="part"></param>
        /// <param name="data"></param>
        private void UpdateMeshCacheByBone_GPU(CacheMeshInfo part, ref CachedPartData data)
        {
            // Loads the compute shader from Resources on every call and uses its CSMain kernel.
            var shader = Resources.Load<ComputeShader>("HDAvatarPlugin/ComputerShader/VertexPositionByBone");
            int kernelHandle = shader.FindKernel("CSMain");
            var VertexInput = new List<Vector3>(data.InputVertices);
            Vector3[] outputvertices = new Vector3[VertexInput.Count];
            Vector3[] PositiveVertices = new Vector3[VertexInput.Count];
            Vector3[] NagitiveVertices = new Vector3[VertexInput.Count];

           // Here the model is matched by model name rather than by part name; its flag picks the
           // bind-pose set, as in the CPU path.
           var ss= Owner.AvatarRole.ModelsInBody.Find(p => p.model.name == part.ModelName);
            var Matrixes = CaculateAllBonesMatrixes(part.BoneNames, ss.isinflueceByModelBone);
            // Strides: 64 bytes for a Matrix4x4, 32 bytes per bone-weight element and 12 bytes for
            // a Vector3. The matrix count comes from BoneNames, the same list the matrices were
            // built from.
            ComputeBuffer BoneMatrixBuffer = new ComputeBuffer(part.BoneNames.Length, 64);
            BoneMatrixBuffer.SetData(Matrixes);
            ComputeBuffer BoneWeightBuffer = new ComputeBuffer(part.BoneWeights.Length, 8 * 4);
            BoneWeightBuffer.SetData(part.BoneWeights);
            ComputeBuffer BoneVertexInBuffer = new ComputeBuffer(data.InputVertices.Length, 12);
            BoneVertexInBuffer.SetData(data.InputVertices);
            ComputeBuffer BoneVertexOutBuffer = new ComputeBuffer(data.InputVertices.Length, 12);
            shader.SetBuffer(kernelHandle, "BoneMatrix", BoneMatrixBuffer);
            shader.SetBuffer(kernelHandle, "InputVertices", BoneVertexInBuffer);
            shader.SetBuffer(kernelHandle, "VertexBoneWeight", BoneWeightBuffer);
            shader.SetBuffer(kernelHandle, "VertexOutput", BoneVertexOutBuffer);
            // Integer ceiling of the vertex count over 4096: 4096 vertices give 1, 4097 give 2 and
            // 10000 give 3. The dispatch uses 16 groups on x and this many groups on y.
            int dispatratedvalue = (data.InputVertices.Length - 1) / 4096 + 1;
            shader.Dispatch(kernelHandle, 16, dispatratedvalue, 1);
            BoneVertexOutBuffer.GetData(outputvertices);
            data.SetInputVertices(outputvertices);

            // The pre-skin positions plus each half delta are skinned, and the skinned base is
            // subtracted, so the deltas now live in skinned space. The positive array must be
            // non-null and sized to the vertex count; a null negative array is skipped.
            foreach (var deltaid in data.EffectiveDeltaIDs)
            {
                if (!deltaid.isModifyBone)
                {
                    continue;
                }
                for (int v = 0; v < PositiveVertices.Length; ++v)
                {
                    PositiveVertices[v] = VertexInput[v] + deltaid.PositiveDeltaVertex[v];
                }
                BoneVertexInBuffer.SetData(PositiveVertices.ToArray());
                shader.SetBuffer(kernelHandle, "InputVertices", BoneVertexInBuffer);
                shader.Dispatch(kernelHandle, 16, dispatratedvalue, 1);

                BoneVertexOutBuffer.GetData(PositiveVertices);
                for (int v = 0; v < PositiveVertices.Length; ++v)
                {
                    // DeltaIDInfo is a struct copy in this loop, but its arrays are references, so
                    // these writes land in the arrays held by data.EffectiveDeltaIDs.
                    deltaid.PositiveDeltaVertex[v] = PositiveVertices[v] - data.InputVertices[v];
                }

                if (deltaid.NegativeDeltaVertex == null) continue;
                for (int v = 0; v < NagitiveVertices.Length; ++v)
                {
                    NagitiveVertices[v] = VertexInput[v] + deltaid.NegativeDeltaVertex[v];
                }
                BoneVertexInBuffer.SetData(NagitiveVertices.ToArray());
                shader.SetBuffer(kernelHandle, "InputVertices", BoneVertexInBuffer);
                shader.Dispatch(kernelHandle, 16, dispatratedvalue, 1);
                BoneVertexOutBuffer.GetData(NagitiveVertices);
                for (int v = 0; v < NagitiveVertices.Length; ++v)
                {
                    deltaid.NegativeDeltaVertex[v] = NagitiveVertices[v] -
                                                                data.InputVertices[v];
                }
            }

            // All four buffers are released once the readbacks above are done.
            BoneMatrixBuffer.Release();
            BoneWeightBuffer.Release();
            BoneVertexInBuffer.Release();
            BoneVertexOutBuffer.Release();
        }
        /// <summary>
        /// Builds a rotation of 90 degrees about the x axis, column by column. With cos about 0 and
        /// sin 1, y maps to z and z maps to -y: (0,1,0) becomes (0,0,1) and (0,0,1) becomes
        /// (0,-1,0). The skinning matrices and the anim bind poses are built with this matrix or
        /// its inverse.
        /// </summary>
        private Matrix4x4 GetMeshRotationMatrix()
        {
            Matrix4x4 result = new Matrix4x4();
            
            float angleInRad = 90f * Mathf.Deg2Rad;

            result.SetColumn(0, new Vector4(1, 0, 0, 0));
            result.SetColumn(1, new Vector4(0, Mathf.Cos(angleInRad), Mathf.Sin(angleInRad), 0));
            result.SetColumn(2, new Vector4(0, -Mathf.Sin(angleInRad), Mathf.Cos(angleInRad), 0));
            result.SetColumn(3, new Vector4(0, 0, 0, 1));
            return result;
        }
        
        /// <summary>
        /// Builds one skinning matrix per transform, in input order. For human bones it is the mesh
        /// rotation times the bone's current BoneMatrix times ShapeBindPose; for other bones
        /// OrginBoneMatrix replaces BoneMatrix, so they skin as in the original pose even after
        /// edits.
        /// </summary>
        private Matrix4x4[] CaculateAllBonesMatrixes( Transform[] bones)
        {
            
            Matrix4x4 rotationMatrix = GetMeshRotationMatrix();
            ModifiedBoneData[] AllBonesData = GetBoneInfos(bones);
            List<Matrix4x4> ReturnResult = new List<Matrix4x4>();
            for (int i = 0; i < AllBonesData.Length; ++i)
            {
                if (Owner.AvatarRole.IsHumanBone(AllBonesData[i].BoneName))
                {
                    Matrix4x4 temp = rotationMatrix * AllBonesData[i].BoneMatrix *
                                     AllBonesData[i].ShapeBindPose;
                    ReturnResult.Add(temp);

                }
                else
                {
                    Matrix4x4 temp = rotationMatrix * AllBonesData[i].OrginBoneMatrix *
                                     AllBonesData[i].ShapeBindPose;
                    ReturnResult.Add(temp);


                }
            }
            return ReturnResult.ToArray();
        }
        /// <summary>
        /// Works like the transform overload but is keyed by bone names. When
        /// isUseBposeWithoutModelBone is set, each bone's BposeWithoutModelBone replaces
        /// ShapeBindPose as the bind pose. The output order follows bonesnames.
        /// </summary>
        private Matrix4x4[] CaculateAllBonesMatrixes(string[] bonesnames, bool isUseBposeWithoutModelBone)
        {

            Matrix4x4 rotationMatrix = GetMeshRotationMatrix();
            ModifiedBoneData[] AllBonesData = GetBoneInfos(bonesnames);
            List<Matrix4x4> ReturnResult = new List<Matrix4x4>();
            for (int i = 0; i < AllBonesData.Length; ++i)
            {
                Matrix4x4 bindpose = isUseBposeWithoutModelBone ? AllBonesData[i].BposeWithoutModelBone : AllBonesData[i].ShapeBindPose;
                if (Owner.AvatarRole.IsHumanBone(AllBonesData[i].BoneName))
                {
                    Matrix4x4 temp = rotationMatrix * AllBonesData[i].BoneMatrix *
                                     bindpose;
                    ReturnResult.Add(temp);

                }
                else
                {
                    Matrix4x4 temp = rotationMatrix * AllBonesData[i].OrginBoneMatrix *
                                     bindpose;
                    ReturnResult.Add(temp);


                }
            }
            return ReturnResult.ToArray();
        }
        /// <summary>
        /// Returns the role's BoneInfo for each transform by name, in input order. Every transform
        /// must have one, since Value is read without a check.
        /// </summary>
        private BoneInfo[] GetOriginBoneInfos(Transform[] bones)
        {
            var result = new List<BoneInfo>();
            foreach (var item in bones)
            {
                var info = Owner.AvatarRole.QueryBoneInfo(bone => bone.BoneName == item.name);
                result.Add(info.Value);
            }
            return result.ToArray();
        }

        /// <summary>
        /// 计算顶点
        /// </summary>
        public void CaculateMesh(RolePartObj part)
        {
            // Parts without a cache entry are left unchanged. The vertex and normal lists are
            // fresh copies of the cached base, so each call starts from that base rather than from
            // the previous result.
            var PartCache = QueryPartCache(part.PartName);
            if (!PartCache.HasValue) return;
            var VertexInput = new List<Vector3>(PartCache.Value.InputVertices);
            var NormalInput = new List<Vector3>(PartCache.Value.InputNormals);
            bool isChange = false;
            // Each bone-modifying entry adds its offset to the vertices copied from the cache.
            // When several such entries exist, their offsets accumulate.
            foreach (var item in PartCache.Value.EffectiveDeltaIDs)
            {
                //计算骨骼偏移
                var vlaue = GetDeltaWeight(item.DeltaIDName);
                if (item.isModifyBone)
                {
                    // The sign of the weight picks the array and its magnitude scales it. For
                    // example, 0.4 adds 0.4 times the positive delta and -0.25 adds 0.25 times the
                    // negative delta, while 0 takes the negative array with weight 0 and adds
                    // nothing.
                    var PositiveWeight = vlaue > 0 ? vlaue : 0f;
                    var NegitiveWeight = vlaue > 0 ? 0f : vlaue * -1f;
                    var vert = vlaue > 0 ? item.PositiveDeltaVertex : item.NegativeDeltaVertex;
                    var normal = vlaue > 0 ? item.PositiveDeltaNormal : item.NegativeDeltaNormal;
                    // A dmap without this half has no array for it and adds nothing; the mesh is
                    // still reset to the cached base.
                    if (vert == null) { isChange = true; continue; }
                    if (vlaue > 0)
                    {
                        for (int v = 0; v < VertexInput.Count; ++v)
                        {
                            VertexInput[v] = VertexInput[v] +
                                             PositiveWeight * vert[v];
                            if (normal != null)
                            {   
                                NormalInput[v] = NormalInput[v] + normal[v] * PositiveWeight;
                            }
                        }
                    }
                    else
                    {
                        for (int v = 0; v < VertexInput.Count; ++v)
                        {
                            VertexInput[v] = VertexInput[v] +
                                             NegitiveWeight * vert[v];
                            if (normal != null)
                            {
                                NormalInput[v] = NormalInput[v] + normal[v] * NegitiveWeight;
                            }
                        }
                    }
                    
                    isChange = true;
                }
                //计算顶点
                else
                {
                    // Blend-shape entries only set channel weights on the role; they touch neither
                    // the vertex lists nor isChange.
                    if (IsDmapID(item.DeltaIDName))
                    {
                        int PositiveIndex = item.PositiveBlendShapeChannel;
                        int NegitiveIndex = item.NegativeBlendShapeChannel;
                        // For a dmap, the positive channel gets the weight when it is above 0 and
                        // the negative channel gets its magnitude otherwise: 0.7 gives 0.7 and 0,
                        // and -0.3 gives 0 and 0.3. Both channels are set on every call when their
                        // indices are non-negative, so crossing zero resets the unused side to 0.
                        float PositiveWeight = vlaue > 0 ? vlaue : 0f;
                        float NegitiveWeight = vlaue > 0 ? 0f : vlaue * -1f;
                        if (PositiveIndex >=0)
                        {
                            Owner.AvatarRole.SetBlendShapeWeight(part.PartName, PositiveIndex, PositiveWeight);
                        }
                        else
                        {
                            Debug.Log("BlendshapeIndex is negative!:" + part.PartName);
                        }

                        if (NegitiveIndex >=0)
                        {
                            Owner.AvatarRole.SetBlendShapeWeight(part.PartName, NegitiveIndex, NegitiveWeight);
                        }
                        else
                        {
                            Debug.Log("BlendshapeIndex is negative!:" + part.PartName);
                        }
                    }
                    else
                    {
                        // A morph uses only its positive channel and receives the signed weight
                        // unchanged.
                        int PositiveIndex = item.PositiveBlendShapeChannel;
                        if (PositiveIndex >= 0)
                        {
                            Owner.AvatarRole.SetBlendShapeWeight(part.PartName, PositiveIndex, vlaue);
                        }
                        else
                        {
                            Debug.Log("BlendshapeIndex is negative!:" + part.PartName);
                        }
                    }

                }
            }
            //更新网格
            if (isChange)
            {
                // The mesh is rewritten only when a bone-modifying entry was seen; parts with only
                // blend-shape entries keep their mesh as it is.
                var renderer = part.model.GetComponent<SkinnedMeshRenderer>();
                if (renderer == null) return;
                renderer.sharedMesh.SetVertices(VertexInput);
                renderer.sharedMesh.SetNormals(NormalInput);
                NormalSolver.RecalculateNormals(renderer.sharedMesh, 60f);
            }

        }


        #endregion

        #region UpdateModifySkeleton

        /// <summary>
        /// 对骨骼进行修改在传入avatar之前进行骨骼朝向的更新
        /// </summary>
        /// <param name="BoneOffsets"></param>
        private void ApplyModificationToBone(ModifiedBoneOffset[] BoneOffsets)
        {
            var allbone = Owner.AvatarRole.GetComponentsInChildren<Transform>();
            var temp = new List<Transform>(allbone);
            // copyOffsets is the working set: scale entries are expanded into position entries for
            // the bone's direct children, and all other entries pass through unchanged.
            List<ModifiedBoneOffset> copyOffsets = new List<ModifiedBoneOffset>();
            //unity中的人体模型的坐标系和max中的人体坐标不同，max中默认人体参考坐标是右手坐标系，而模型文件导入后是左手坐标系，且绕x轴旋转90度。而剖线中的参考系仍然是max中的右手坐标系，因此传入的传入数据需要转换到unity中的坐标系
            foreach (var info in BoneOffsets)
            {
                if (info.type == RealtimeModifierAdjustBone.AdjustType.Scale)
                {
                    var boneinfo = this.ModifiedBoneInfos.Find(i => i.BoneName == info.BoneName);
                    // Scale entries for bones that are not collected in ModifiedBoneInfos are
                    // dropped.
                    if (boneinfo == null)
                    {
                        continue;
                    }
                    var boneChildren = this.ModifiedBoneInfos.FindAll(
                        i => i.Parent != null && i.Parent.BoneName == info.BoneName);
                    // A scale change moves each direct child by its original local position times
                    // the scale difference, component by component. Example: original scale
                    // (1,1,1), multiplier (1.2,1,1) and a child at (0.5,0.1,0) give an offset of
                    // (0.1,0,0). Offsets that land on a child that already has a position entry
                    // are summed into that entry.
                    Vector3 deltaScale = info.LocalScaleMultiplier - boneinfo.OrginScale;
                    if (boneChildren != null && boneChildren.Count > 0)
                    {
                        foreach (var item in boneChildren)
                        {
                            var tempDelta = new Vector3(item.OrginPosition.x * deltaScale.x,
                                item.OrginPosition.y * deltaScale.y, item.OrginPosition.z * deltaScale.z);
                            var index = copyOffsets.FindIndex(o => o.BoneName == item.BoneName && o.type == RealtimeModifierAdjustBone.AdjustType.Position);
                            if (index == -1)
                            {
                                ModifiedBoneOffset tempOffset = new ModifiedBoneOffset();
                                tempOffset.BoneName = item.BoneName;
                                tempOffset.LocalPositionOffset = tempDelta;
                                tempOffset.type = RealtimeModifierAdjustBone.AdjustType.Position;
                                copyOffsets.Add(tempOffset);
                            }
                            else
                            {
                                var toffset = copyOffsets[index];
                                toffset.LocalPositionOffset += tempDelta;
                                copyOffsets[index] = toffset;
                            }
                        }
                    }
                }
                else
                {
                    copyOffsets.Add(info);
                }
            }

            foreach (var info in copyOffsets)
            {
                var index = this.ModifiedBoneInfos.FindIndex(i => i.BoneName == info.BoneName);
                // Offsets are resolved by name against ModifiedBoneInfos. The first one that names
                // an uncollected bone ends the method, leaving the later offsets, the matrix
                // rebuild and ApplyBone undone.
                if (index == -1) return;

                var data = this.ModifiedBoneInfos[index];
                switch (info.type)
                {
                    // Offsets are applied relative to the original pose, not to the previous edit:
                    // position is original plus offset, rotation is original times offset, and
                    // scale is original times multiplier per axis. Applying the same offsets twice
                    // therefore gives the same result.
                    case RealtimeModifierAdjustBone.AdjustType.Position:
                        data.BonePosition = data.OrginPosition + info.LocalPositionOffset;
                        break;
                    case RealtimeModifierAdjustBone.AdjustType.Rotation:
                        data.BoneRotation = data.OrginRotation * info.LocalRotationOffset;
						
                        break;
                    case RealtimeModifierAdjustBone.AdjustType.Scale:
                        data.BoneScale = new Vector3()
                        {
                            x = data.OrginScale.x * info.LocalScaleMultiplier.x,
                            y = data.OrginScale.y * info.LocalScaleMultiplier.y,
                            z = data.OrginScale.z * info.LocalScaleMultiplier.z
                        };
                        break;
                }
                this.ModifiedBoneInfos[index] = data;
            }

            // The same rotation as GetMeshRotationMatrix; its inverse is used for the anim bind
            // poses below.
            var rotationMatrix = new Matrix4x4();
            
            float angle = 90f * Mathf.Deg2Rad;

            rotationMatrix.SetColumn(0, new Vector4(1, 0, 0, 0));
            rotationMatrix.SetColumn(1, new Vector4(0, Mathf.Cos(angle), Mathf.Sin(angle), 0));
            rotationMatrix.SetColumn(2, new Vector4(0, -Mathf.Sin(angle), Mathf.Cos(angle), 0));
            rotationMatrix.SetColumn(3, new Vector4(0, 0, 0, 1));
            var rotationMatrixInverse = rotationMatrix.inverse;

            foreach (var data in this.ModifiedBoneInfos)
            {
                // Human bones keep a scale of one in their own matrix. Their scale reaches the
                // skeleton only as position shifts of their children, which are computed next.
                var boneScale = Owner.AvatarRole.IsHumanBone(data.BoneName) ? Vector3.one : data.BoneScale;
                Vector3 PositionOffset = Vector3.zero;
                if (data.Parent != null && Owner.AvatarRole.IsHumanBone(data.Parent.BoneName))
                {
                    // A child of a human bone is shifted by its original position times (the
                    // parent's BoneScale minus the child's own original scale). Example: parent
                    // scale (1.1,1,1) and child original scale (1,1,1): a child at (0,2,0) gets no
                    // shift and a child at (2,0,0) gets (0.2,0,0). The shift is also stored in
                    // ScaleOffset.
                    var tempScale = data.Parent.BoneScale - data.OrginScale;
                    PositionOffset = new Vector3(data.OrginPosition.x * tempScale.x,
                        data.OrginPosition.y * tempScale.y, data.OrginPosition.z * tempScale.z);
                    data.ScaleOffset = PositionOffset;
                }
                // Parents come before children in ModifiedBoneInfos, so the parent's BoneMatrix
                // used here has already been rebuilt.
                if (data.Parent == null)
                {
                    data.BoneMatrix = Matrix4x4.TRS(data.BonePosition + PositionOffset, data.BoneRotation, boneScale);
                }
                else
                {
                    data.BoneMatrix = data.Parent.BoneMatrix *
                                            Matrix4x4.TRS(data.BonePosition + PositionOffset,
                                                            data.BoneRotation, boneScale);
                }
                // The anim bind pose inverts the new bone matrix and undoes the mesh rotation;
                // ApplyBone then saves these values into the role's bone infos.
                data.AnimBindPose = data.BoneMatrix.inverse * rotationMatrixInverse;
            }
            ApplyBone();
        }
        /// <summary>
        /// Returns one bind pose per renderer bone, in the renderer's order, taken from
        /// AnimBindPose. A renderer bone that is not in ModifiedBoneInfos keeps the default
        /// Matrix4x4, with every element zero.
        /// </summary>
        private Matrix4x4[] CaculateBindPose(SkinnedMeshRenderer renderer)
        {
            Matrix4x4[] result = new Matrix4x4[renderer.bones.Length];
            Matrix4x4 rotationMatrix = GetMeshRotationMatrix();
            Matrix4x4 Avatarmatrix = Owner.AvatarRole.transform.localToWorldMatrix;
            var bones = renderer.bones;
            for (int i = 0; i < bones.Length; i++)
            {
                string bonename = bones[i].name;
                var index = ModifiedBoneInfos.FindIndex(info => info.BoneName == bonename);
                if (index == -1) continue;
                var info = ModifiedBoneInfos[index];
                result[i] = info.AnimBindPose;
            }
            return result;
        }

        /// <summary>
        /// Runs ApplyModificationToBone for each stored MeshDeltaBoneOffsets entry; each run
        /// rebuilds the bone matrices and calls ApplyBone. It then recomputes every BoneMatrix and
        /// AnimBindPose once more, using unit scale for human bones.
        /// </summary>
        private void UpdateDmapBoneInfo()
        {
            Matrix4x4 rotationMatrix = GetMeshRotationMatrix();
            if (this.MeshDeltaBoneOffsets == null)
            {
            }
            else
            {
                Matrix4x4 Avatarmatrix = Owner.AvatarRole.transform.localToWorldMatrix;


                foreach (var item in this.MeshDeltaBoneOffsets)
                {
                    ApplyModificationToBone(item.OffsetDatas);
                }
                
            }
            foreach (var data in ModifiedBoneInfos)
            {
                var boneScale = Owner.AvatarRole.IsHumanBone(data.BoneName) ? Vector3.one : data.BoneScale;
                if (data.Parent == null)
                {
                    data.BoneMatrix = Matrix4x4.TRS(data.BonePosition, data.BoneRotation, boneScale);
                }
                else
                {
                    data.BoneMatrix = data.Parent.BoneMatrix * Matrix4x4.TRS(data.BonePosition, data.BoneRotation, boneScale);
                }
                data.AnimBindPose = data.BoneMatrix.inverse * ((rotationMatrix).inverse);
            }
            
        }

        /// <summary>
        /// 更新顶点
        /// </summary>
        private void UpdateVertices()
        {
            // Re-applies CacheDeltaWeights to every model in the body through CaculateMesh. The
            // callers invoke it only once bCacheFinished is set, since CaculateMesh reads
            // CachedData.
            foreach (var part in Owner.AvatarRole.ModelsInBody)
            {
                CaculateMesh(part);
			
            }
        }
        #endregion


        public override void Clean()
        {
            // Only the role's blend shapes are cleared; the cache, weights and bone data stay as
            // they are.
            Owner.AvatarRole.ClearBlendShapesForModify();
        }

        private void ApplyBone()
        {
            // Builds a new BoneInfo list in the role's existing order. Bones without a
            // ModifiedBoneData entry are copied unchanged. Edited bones take the current local
            // position, rotation and scale, the parent's BoneMatrix as the parent-to-world matrix
            // (identity at a root) and both bind poses; they keep their original values and copy
            // the original parent matrix and BPoseForShapeWithoutModelBone from the old info. The
            // list is saved and the avatar is rebuilt from it.
            var List = new List<BoneInfo>();
            foreach (var info in Owner.AvatarRole.BoneInfos)
            {
                var temp = ModifiedBoneInfos.Find(i => i.BoneName == info.BoneName);
                if (temp == null || temp.Equals(null))
                {
                    List.Add(info);
                    continue;
                }
                var tempinfo = new BoneInfo()
                {
                    BoneName = temp.BoneName,
                    LocalTranslate = temp.BonePosition,
                    LocalRotation = temp.BoneRotation,
                    LocalScale = temp.BoneScale,
                    BoneParentMatrixToWorld = temp.Parent == null ? Matrix4x4.identity : temp.Parent.BoneMatrix,
                    BindPoseForShapeMatrix = temp.ShapeBindPose,
                    BindPoseForAnimMatrix = temp.AnimBindPose,
                    OriginTranslation = temp.OrginPosition,
                    OriginRotation = temp.OrginRotation,
                    OriginScale = temp.OrginScale,
                    OrginParentMatrixToWorld = info.OrginParentMatrixToWorld,
                    BPoseForShapeWithoutModelBone = info.BPoseForShapeWithoutModelBone,
                };
                List.Add(tempinfo);
            }

            Owner.AvatarRole.SaveSkeletonInfos(List.ToArray());
            ChangeAvatar();
        }

        private void ApplyVertices()
        {
            // Writes the final shape into each part's shared mesh: the cached skinned base plus
            // each id's current delta, added on the CPU. This includes the dmaps and morphs that
            // CaculateMesh drove through blend-shape channels.
            foreach (var part in Owner.AvatarRole.ModelsInBody)
            {
                var partbone = QueryPartCache(part.PartName);
                if (!partbone.HasValue)
                    continue;
                var desc = Owner.AvatarRole.StyleConfig.QueryPartDescriptor(part.PartName);
                if (!desc.HasValue)
                {
                    Debug.LogFormat("cannot find desc in rolestyleconfig partname:{0}", part.PartName);
                    continue;
                }
                var renderer = part.model.GetComponent<SkinnedMeshRenderer>();
                // A part whose model has no SkinnedMeshRenderer ends the whole method, so later
                // parts are not written.
                if (renderer == null) return;
                var vertexcount = renderer.sharedMesh.vertexCount;
                var VertexInput = new List<Vector3>(partbone.Value.InputVertices);
                var NormalInput = new List<Vector3>(partbone.Value.InputNormals);



                for (int i = 0; i < MeshDeltaIDs.Length; i++)
                {
                    var id = MeshDeltaIDs[i];

                    if (IsDmapID(id))
                    {
                        if (!desc.Value.isAcceptDMap)
                            continue;
                        // The sign of the weight chooses which half's data is read and its
                        // magnitude scales it: -0.6 reads the thin half and adds 0.6 times its
                        // vertices. Only the DmapInfos entry whose BodypartCate equals this part
                        // is used.
                        string name = CacheDeltaWeights[i] > 0
                            ? DMapLoadResult.GetDmapNameByDmapId(id, true)
                            : DMapLoadResult.GetDmapNameByDmapId(id, false);
						var result = Owner.Data.CombineDmapDatas.GetData(name);
                       

                        if (!result.HasValue || result.Value.DmapInfos == null || result.Value.DmapInfos.Count == 0)
                        {
                            continue;
                        }
                        int index = result.Value.DmapInfos.FindIndex(p => p.BodypartCate == part.PartName);
                        if (index == -1) continue;
                        var ve = result.Value.DmapInfos[index];
						
                        var V = ve.vertices;
                        var N = ve.normals;
                        float deltaweight = CacheDeltaWeights[i] > 0 ? CacheDeltaWeights[i] : CacheDeltaWeights[i] * -1f;
                        // Deltas are added only when their length equals the mesh's vertex count.
                        if (V.Length == vertexcount)
                        {
                            for (int j = 0; j < vertexcount; j++)
                            {
                                VertexInput[j] = VertexInput[j] + V[j] * deltaweight;
                            }
                        }

                        if (N != null && N.Length == vertexcount)
                        {
                            for (int j = 0; j < vertexcount; j++)
                            {
                                NormalInput[j] = NormalInput[j] + N[j] * deltaweight;
                            }
                        }
                    }
                    else
                    {
                        if (!desc.HasValue || !desc.HasValue)
                        {
                            continue;
                        }
                        if (desc.Value.isAcceptMorph && Owner.Data.CombineMorphdatas.Datas != null && Owner.Data.CombineMorphdatas.Datas.Length > 0)
                        {
                            var morph = Owner.Data.CombineMorphdatas.GetData(id);
                            if (!morph.HasValue)
                            {
                                continue;
                            }

                            // Morph deltas are scaled by the signed weight, so a negative value
                            // moves the vertices in the opposite direction.
                            if (morph.Value.BSInfo.deltVerts != null && morph.Value.BSInfo.deltVerts.Length == vertexcount)
                            {
                                for (int j = 0; j < vertexcount; j++)
                                {
                                  VertexInput[j] =
                                        VertexInput[j] + morph.Value.BSInfo.deltVerts[j] * CacheDeltaWeights[i];
                                        
                                }
                            }

                            if (morph.Value.BSInfo.deltNormals != null && morph.Value.BSInfo.deltNormals.Length == vertexcount)
                            {
                                for (int j = 0; j < vertexcount; j++)
                                {
                                    NormalInput[j] =
                                        NormalInput[j] + morph.Value.BSInfo.deltNormals[j] * CacheDeltaWeights[i];
                                }
                            }
                        }

                    }

                }
               
                renderer.sharedMesh.SetVertices(VertexInput);
                renderer.sharedMesh.SetNormals(NormalInput);
                renderer.sharedMesh.RecalculateBounds();
                NormalSolver.RecalculateNormals(renderer.sharedMesh, 60f);

            }
        }

        /// <summary>
        /// 应用最终改动
        /// </summary>
        public override void Apply()
        {
            // Before the cache is ready nothing is committed, and IsCleanCached makes the pending
            // CacheVerties skip its work as well.
            if (!bCacheFinished)
            {
                Debug.Log("cache is ing!!!!");
                this.IsCleanCached = true;
                return;
            }
            // Each dmap id writes both of its halves: weight 0.5 stores 0.5 on the fatty half and
            // 0 on the thin half, while -0.5 stores 0 and 0.5. Each half is also sent as a
            // ModifierDataDmap with isfatty set to 1 or 0. A half missing from DMapDatas ends
            // Apply at once, skipping the remaining ids, ApplyBone and ApplyVertices.
            foreach (var id in MeshDeltaIDs)
            {
                var value = GetDeltaWeight(id);

                if (IsDmapID(id))
                {
                    string fattyname = DMapLoadResult.GetDmapNameByDmapId(id, true);
                    // Commits go to DMapDatas and MorphDatas, while Cache reads the combined sets.
                    var fattychange = Owner.Data.DMapDatas.GetData(fattyname);
                    if (!fattychange.HasValue)
                    {
                        return;
                    }
                    var datafatty = fattychange.Value;
                    if (value > 0)
                    {
                        datafatty.Value = value;
                    }
                    else
                    {
                        datafatty.Value = 0;
                    }
                    this.Owner.Data.DMapDatas.UpdateData(
                           datafatty
                       );
                    ModifierDataDmap mdfatty = new ModifierDataDmap();
                    mdfatty.DmapId = id;
                    mdfatty.value = value > 0f ? value : 0f;
                    mdfatty.isfatty = 1;
                    Owner.UpdateModifierData(mdfatty);

                    string thinname = DMapLoadResult.GetDmapNameByDmapId(id,false);
                    var thinchange = Owner.Data.DMapDatas.GetData(thinname);
                    if (!thinchange.HasValue)
                    {
                        
                        return;
                    }
                    var datathin = thinchange.Value;
                    if (value > 0)
                    {
                        datathin.Value = 0;
                    }
                    else
                    {
                        datathin.Value = value * -1f;
                    }
                    this.Owner.Data.DMapDatas.UpdateData(
                       datathin
                   );

                    ModifierDataDmap mdthin = new ModifierDataDmap();
                    mdthin.DmapId = id;
                    mdthin.value = value > 0f ? 0f : value * -1f;
                    mdthin.isfatty = 0;
                    Owner.UpdateModifierData(mdthin);
                }
                else
                {
                    // Morph ids without data are skipped. The others get the signed weight as
                    // MorphValue and a ModifierDataMorph carrying the same value.
                    var morphchange = Owner.Data.MorphDatas.GetData(id);
                    if (!morphchange.HasValue&&!morphchange.HasValue)
                    {
                        
                        continue;
                    }
                    var data = morphchange.Value;
                    data.MorphValue = value;
                    this.Owner.Data.MorphDatas.UpdateData(
                        data
                        );
                    ModifierDataMorph md = new ModifierDataMorph();
                    md.MorphName = id;
                    md.ChannelValue = value;
                    Owner.UpdateModifierData(md);
                }

            }
           
            // The skeleton is saved and the avatar rebuilt before the meshes are rewritten.
            ApplyBone();
            ApplyVertices();
        }
        #region ModifyDatas

        /// <summary>
        /// 被改动的骨骼信息
        /// </summary>
        public class ModifiedBoneData
        {
            /// <summary>
            /// The Bone fields hold the current local values and the Orgin fields the original
            /// ones, both copied from the role's BoneInfo. BoneMatrix and OrginBoneMatrix chain
            /// these values through Parent.
            /// </summary>
            public string BoneName;
            public Vector3 BonePosition;
            public Quaternion BoneRotation;
            public Vector3 BoneScale;
            /// <summary>
            /// ShapeBindPose is used to skin the cached vertices; AnimBindPose is recomputed on
            /// edits and saved as the animation bind pose.
            /// </summary>
            public Matrix4x4 ShapeBindPose;
            public Matrix4x4 AnimBindPose;
            /// <summary>
            /// Points at another entry of the same list, and is null at a root; matrices are built
            /// parent-first through this link.
            /// </summary>
            public ModifiedBoneData Parent;
            public Matrix4x4 BoneMatrix;

            public Vector3 OrginPosition;
            public Quaternion OrginRotation;
            public Vector3 OrginScale;
            /// <summary>
            /// Shift caused by a human parent's scale, written by ApplyModificationToBone.
            /// </summary>
            public Vector3 ScaleOffset;
            public Matrix4x4 OrginBoneMatrix;
            /// <summary>
            /// Bind pose used in place of ShapeBindPose when the part's model has
            /// isinflueceByModelBone set.
            /// </summary>
            public Matrix4x4 BposeWithoutModelBone;
        }
        public struct BoneModifyOffset
        {
            public string BoneName;
            public Vector3 PositionOffset;
            public Quaternion RotationOffset;
        }

        /// <summary>
        /// Per-part cache. InputVertices and InputNormals start as the part's source data, receive
        /// baked deltas through the Add methods and are then replaced by skinned vertices. The
        /// setters are private, so the arrays change only through these methods. Because this is a
        /// struct, copies share the arrays but not the fields themselves.
        /// </summary>
        public struct CachedPartData
        {
            public string PartName;
            private Vector3[] _InputVertices;

            public Vector3[] InputVertices
            {
                get { return _InputVertices; }
                private set { _InputVertices = value; }
            }

            private Vector3[] _InputNormals;
	
            public Vector3[] InputNormals
            {
                get { return _InputNormals; }
                private set { _InputNormals = value; }
            }

            public DeltaIDInfo[] EffectiveDeltaIDs;

            public void SetInputVertices(List<Vector3> InputVerts)
            {
                // The existing array is reused and overwritten in place when the length matches;
                // otherwise a new array is allocated. Holders of a copy see in-place writes but
                // not a replacement.
                if (InputVertices == null || InputVertices.Length != InputVerts.Count) InputVertices = new Vector3[InputVerts.Count];
                for (int i = 0; i < InputVertices.Length; i++)
                {
				
                    InputVertices[i] = InputVerts[i];
                }
            }
            public void SetInputVertices(Vector3[] InputVerts)
            {
                if (InputVertices == null || InputVertices.Length != InputVerts.Length) InputVertices = new Vector3[InputVerts.Length];
                for (int i = 0; i < InputVertices.Length; i++)
                {
				
                    InputVertices[i] = InputVerts[i];
                }
            }

            public void SetInputNormals(List<Vector3> InputNorms)
            {
                if (InputNormals == null || InputNormals.Length != InputNorms.Count) InputNormals = new Vector3[InputNorms.Count];
                // The loop runs over InputVertices.Length, so vertices must be set first and the
                // normal count must be at least the vertex count.
                for (int i = 0; i < InputVertices.Length; i++)
                {
				
                    InputNormals[i] = InputNorms[i];
                }
            }
            public void SetInputNormals(Vector3[] InputNorms)
            {
                if (InputNormals == null || InputNormals.Length != InputNorms.Length) InputNormals = new Vector3[InputNorms.Length];
                for (int i = 0; i < InputVertices.Length; i++)
                {
				
                    InputNormals[i] = InputNorms[i];
                }
            }
            public void AddInputVertices(Vector3[] AddVertices)
            {
                // Adds element by element over the current array's length. A null or empty
                // argument is ignored, and a non-empty one must be at least as long as
                // InputVertices. When no array exists yet, a zeroed one of the argument's length
                // is created first.
                if (AddVertices == null || AddVertices.Length <= 0) return;
                if (InputVertices == null) InputVertices = new Vector3[AddVertices.Length];
                for (int i = 0; i < InputVertices.Length; i++)
                {
                    InputVertices[i] += AddVertices[i];
                }
            }
            public void AddInputNormals(Vector3[] AddNormals)
            {
                if (AddNormals == null || AddNormals.Length <= 0) return;
                if (InputNormals == null) InputNormals = new Vector3[AddNormals.Length];
                for (int i = 0; i < InputNormals.Length; i++)
                {
                    InputNormals[i] += AddNormals[i];
                }
            }
        }

        /// <summary>
        /// One selected dmap or morph of a part. For bone-modifying dmaps the four arrays hold
        /// per-vertex deltas for each half, and a missing half leaves its arrays null. Otherwise
        /// the two channel fields hold blend-shape indices from AddBlendShape, and a channel field
        /// that was never set is 0.
        /// </summary>
        public struct DeltaIDInfo
        {
            public string DeltaIDName;
            public bool isMorph;
            public bool isModifyBone;
            public Vector3[] PositiveDeltaVertex;
            public Vector3[] NegativeDeltaVertex;
            public Vector3[] PositiveDeltaNormal;
            public Vector3[] NegativeDeltaNormal;
            public int PositiveBlendShapeChannel;
            public int NegativeBlendShapeChannel;
        }

        /// <summary>
        /// Bone offsets tied to one mesh delta id; UpdateDmapBoneInfo feeds OffsetDatas to
        /// ApplyModificationToBone.
        /// </summary>
        public struct MeshDeltaBoneOffset
        {
            public string MeshDeltaID;
            public ModifiedBoneOffset[] OffsetDatas;
        }

        /// <summary>
        /// type decides which field is read. Position adds LocalPositionOffset to the original
        /// position, and Rotation multiplies LocalRotationOffset onto the original rotation. Scale
        /// uses LocalScaleMultiplier, which ApplyModificationToBone turns into position shifts of
        /// the bone's children.
        /// </summary>
        public struct ModifiedBoneOffset
        {
            public string BoneName;
            public Vector3 LocalPositionOffset;
            public Quaternion LocalRotationOffset;
            public Vector3 LocalScaleMultiplier;
            public RealtimeModifierAdjustBone.AdjustType type;
        }

        /// <summary>
        /// Cache result built by CacheVerties, with one entry per processed part; QueryPartCache
        /// searches it by name.
        /// </summary>
        public struct CachedDataType
        {
            public CachedPartData[] PartDatas;

        }

        public struct ModifiedDataType
        {
            public ModifiedBoneData[] BoneDatas;
        }
        #endregion
    }
}

/*
 * Holds the data loaded for one character's modifiers, such as bones, age, morphs, displacement
 * maps, decals, body parts, subparts and shoes. Each kind is kept either as a Name-keyed
 * CharactorDataGroup list or as a single nullable result. ClearGroupData empties or trims one
 * modifier type, and for morph, dmap and body part it also trims the matching combined group.
 * CombineDatas builds the combined morph and dmap groups by placing each subpart's deltas, or
 * zeros sized to the subpart's mesh, ahead of the main part's deltas, and finds the subparts
 * through the style configuration. GetAllResIds walks every public field by reflection to gather
 * the resource ids they reference.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HDAvatarEditer
{
    //基础数据类
    //表示所有的数据类都可以获取所有的下层数据的ID
    public class CharactorDataGroup<T>:IResIdInfo where T:struct ,ILoadedData
    {
             /// <summary>
             /// Entries keep their insertion order and are identified by Name. The list can hold
             /// null entries when it is set through Datas, and every lookup skips them.
             /// </summary>
             List<T?> DataList = new List<T?>();
        //替换数据
            public T?[] Datas
            {
              // Returns a new array on each call, so changing the array leaves the group
              // unchanged. Assigning replaces the whole list with the given entries, nulls
              // included.
              get { return DataList.ToArray(); }
              set
              {
                  DataList.Clear();
                  DataList.AddRange(value);
              }
            }

            /// <summary>
            /// Replaces the first entry with the same Name in place, keeping its position, or
            /// appends when there is none. A null argument does nothing.
            /// </summary>
            public void UpdateData(T? Data)
            {
                if (Data == null || !Data.HasValue) return;

                int index = DataList
                    .FindIndex(data => data.HasValue && (data.Value.Name == Data.Value.Name));

                if (index == -1)
                {
                    DataList.Add(Data);
                }
                else
                {
                    DataList[index] = Data;
                }
            }

            /// <summary>
            /// Removes only the first entry with a matching Name. A null argument or an unknown
            /// name does nothing.
            /// </summary>
            public void RemoveData(T? Data)
            {
                if (Data == null || !Data.HasValue) return;

                int index = DataList
                .FindIndex(data => data.HasValue && (data.Value.Name == Data.Value.Name));
                if (index == -1)
                {
                    return;
                }
                else
                {
                    DataList.RemoveAt(index);
                }
            }

            /// <summary>
            /// Matches by substring, not by equality. With Names {"eye"}, entries named "eyeL" and
            /// "lefteye" are both removed, and an empty string in Names matches every named entry.
            /// </summary>
            public void RemoveData(List<string> Names)
            {
                DataList.RemoveAll
                    (r => Names.Exists(name =>
                        {
                            if (r.HasValue && r.Value.Name.Contains(name))
                            {
                                return true;
                            }
                            return false; ;
                        }));
            }

            /// <summary>
            /// Removes only the entries with exactly this name.
            /// </summary>
            public void RemoveData(string name)
            {
                DataList.RemoveAll
                  (r => r.HasValue && r.Value.Name == name);
            }

            /// <summary>
            /// Returns the first entry with exactly this name, or null when there is none.
            /// </summary>
            public T? GetData(string Name)
            {
                int index = DataList
                .FindIndex(data => data.HasValue && (data.Value.Name == Name));

                if (index == -1)
                    return null;
                else return DataList[index];
            }

            public bool IsExist(string Name)
            {
                return DataList.Exists(data => data.HasValue && data.Value.Name == Name);
            }

            public void ClearData()
            {
                DataList.Clear();
            }

            /// <summary>
            /// Concatenates the id lists of all entries in list order. Ids that several entries
            /// share appear more than once, and entries without a list are skipped.
            /// </summary>
            public List<ResId> GetRelativeIds()
            {
                var combineList = new List<ResId>();

                foreach (var i in DataList)
                {
                    if (i.HasValue && i.Value.RelativeResIdList!=null&&i.Value.RelativeResIdList.Count>=0)
                    combineList.AddRange(i.Value.RelativeResIdList);
                }
                return combineList;
            }
    }
    //存放每个resId  如果resId被需要删就删掉
    // 各种资源类   里面有资源数据(resid是主要的获取资源的途径)
    public class CharactorResInfo
    {
        //清空某一个模块下的所有数据或者数据内容为name的数据
        public void ClearGroupData(MODIFIER_TYPE datatype,string name="")
        {
            // A null or empty name clears the whole group; otherwise only entries named exactly
            // that are removed. Types held as a single nullable result are reset whatever the
            // name, and types without a case here are left untouched.
            switch (datatype)
            {
                case MODIFIER_TYPE.AdjustBone:
                    if(string.IsNullOrEmpty(name))
                    AdjustBones.ClearData();
                    else if(AdjustBones.IsExist(name))
                    {
                        AdjustBones.RemoveData(name);
                    }
                    break;
                case MODIFIER_TYPE.Age:
                    if(string.IsNullOrEmpty(name))
                    AgeDatas.ClearData();
                    else if (AgeDatas.IsExist(name))
                    {
                        AgeDatas.RemoveData(name);
                    }
                    break;
                // Dmap, BodyPart and Morph also remove the same entries from their combined
                // groups, so each combined group loses what its source group loses.
                case MODIFIER_TYPE.Dmap:
                    if (string.IsNullOrEmpty(name))
                    DMapDatas.ClearData();
                    else if (DMapDatas.IsExist(name))
                    {
                        DMapDatas.RemoveData(name);
                    }
                    if (string.IsNullOrEmpty(name))
                        CombineDmapDatas.ClearData();
                    else if( CombineDmapDatas.IsExist(name))
                    {
                        CombineDmapDatas.RemoveData(name);
                    }

                    break;
                case MODIFIER_TYPE.Decal:
                    if (string.IsNullOrEmpty(name))
                    DecalDatas.ClearData();
                    else if (DecalDatas.IsExist(name))
                    {
                        DecalDatas.RemoveData(name);
                    }
                    break;
                case MODIFIER_TYPE.BodyPart:
                    if(string.IsNullOrEmpty(name))
                    BodyPartDatas.ClearData();
                    else if (BodyPartDatas.IsExist(name))
                    {
                        BodyPartDatas.RemoveData(name);
                    }
                    if(string.IsNullOrEmpty(name))
                    CombineBodyPartDatas.ClearData();
                    else if (CombineBodyPartDatas.IsExist(name))
                    {
                        CombineBodyPartDatas.RemoveData(name);
                    }
                    break;
                case MODIFIER_TYPE.Beard:
                    if(string.IsNullOrEmpty(name))
                    BeardDatas.ClearData();
                    else if (BeardDatas.IsExist(name))
                    {
                        BeardDatas.RemoveData(name);
                    }
                    break;
                // Eyebrow entries live in Subparts, and the single EyeBrowData result is reset
                // even when only one name is removed.
                case MODIFIER_TYPE.Eyebrow:
                    if(string.IsNullOrEmpty(name))
                    Subparts.ClearData();
                    else if (Subparts.IsExist(name))
                    {
                        Subparts.RemoveData(name);
                    }
                    EyeBrowData = null;
                    break;
                case MODIFIER_TYPE.Hair:
                    HairData = null;
                    break;
                case MODIFIER_TYPE.HairDressed:
                    HairDressedDatas = null;
                    break;
                // Material and ShoesMeshDelta have nothing to clear here.
                case MODIFIER_TYPE.Material:
                    break;
                case MODIFIER_TYPE.Morph:
                    if(string.IsNullOrEmpty(name))
                    MorphDatas.ClearData();
                    else if (MorphDatas.IsExist(name))
                    {
                        MorphDatas.RemoveData(name);
                    }
                    if(string.IsNullOrEmpty(name))
                    CombineMorphdatas.ClearData();
                    else if (CombineMorphdatas.IsExist(name))
                    {
                        CombineMorphdatas.RemoveData(name);
                    }
                    break;
                case MODIFIER_TYPE.Plugin:
                    if(string.IsNullOrEmpty(name))
                    PluginDatas.ClearData();
                    else if (PluginDatas.IsExist(name))
                    {
                        PluginDatas.RemoveData(name);
                    }
                    break;
                case MODIFIER_TYPE.RoleConfig:
                    if(string.IsNullOrEmpty(name))
                    RoleConfigs.ClearData();
                    else if (RoleConfigs.IsExist(name))
                    {
                        RoleConfigs.RemoveData(name);
                    }
                    break;
                case MODIFIER_TYPE.Skeleton:
                    Skeleton = null;
                    break;
                case MODIFIER_TYPE.SkinColor:
                    SkinColor = null;
                    break;
                
                case MODIFIER_TYPE.ShoesSkeleton:
                    ShoeSkeleton = null;
                    break;
                case MODIFIER_TYPE.ShoesMeshDelta:
                    break;
                // The name is ignored here, and every shoe bone entry is removed.
                case MODIFIER_TYPE.ShoesInfo:
                    ShoesBoneDatas.ClearData();
                    break;
                    
            }
        }
        //VCM-7020 for game 

        public CharactorDataGroup<ModifierDataAdjustBone> AdjustBones = new CharactorDataGroup<ModifierDataAdjustBone>();

        public CharactorDataGroup<ModifierDataAgeLoaded> AgeDatas = new CharactorDataGroup<ModifierDataAgeLoaded>();

        public CharactorDataGroup<DMapLoadResult> DMapDatas = new CharactorDataGroup<DMapLoadResult>();

        public CharactorDataGroup<LoadedDecalData> DecalDatas = new CharactorDataGroup<LoadedDecalData>();

        public CharactorDataGroup<LoadedMorphData> MorphDatas = new CharactorDataGroup<LoadedMorphData>();

        public SkinColorLoadResult? SkinColor = null;
     
        public CharactorDataGroup<ModifierDataRoleConfig> RoleConfigs = new CharactorDataGroup<ModifierDataRoleConfig>();
     
        public LoadHairResult? HairData=null;

        public CharactorDataGroup<LoadBeardResult> BeardDatas = new CharactorDataGroup<LoadBeardResult>();
         public CharactorDataGroup<LoadPluginResult> PluginDatas = new CharactorDataGroup<LoadPluginResult>();
        //VCM-7020 for combine

        //存放需要进行合并的模型的情况
        //身体部分
        public CharactorDataGroup<LoadBodyPartResult> BodyPartDatas = new CharactorDataGroup<LoadBodyPartResult>();

        public LoadEyeBrowResult? EyeBrowData = null;


        /// <summary>
        /// No case of ClearGroupData resets this field.
        /// </summary>
        public LoadSkinCompResult? SkinComp = null;

        public LoadHairDressedResult? HairDressedDatas = null;

        public LoadSkeletonResult? Skeleton = null;

        public CharactorDataGroup<LoadSubpartResult> Subparts = new CharactorDataGroup<LoadSubpartResult>();

        public CharactorDataGroup<CacheMeshInfo> CombineBodyPartDatas = new CharactorDataGroup<CacheMeshInfo>();//VCM-7020

        public CharactorDataGroup<LoadedMorphData> CombineMorphdatas = new CharactorDataGroup<LoadedMorphData>();//VCM-7020

        public CharactorDataGroup<DMapLoadResult> CombineDmapDatas = new CharactorDataGroup<DMapLoadResult>();//VCM-7020

        //VCM-7998
        public CharactorDataGroup<ShoesBoneLoadResult> ShoesBoneDatas = new CharactorDataGroup<ShoesBoneLoadResult>();//鞋子配角骨骼数据
        public ShoesSkeletonResult? ShoeSkeleton = null;//鞋子主角骨骼数据

        /// <summary>
        /// Rebuilds CombineMorphdatas and CombineDmapDatas from MorphDatas and DMapDatas for the
        /// given style. A combined entry replaces an earlier one of the same name. Combined entries
        /// whose source has gone are not removed here; ClearGroupData removes them.
        /// </summary>
        public void CombineDatas(string styleName)
        {
            // get sub part info

            List<LoadSubpartResult?> subpartInfoList = GetSubpartInfo(styleName);

            // combine morph

            foreach (LoadedMorphData? morphdata in MorphDatas.Datas)
            {
                // The combined morph keeps the source's name and value. Its blend shape weight is
                // taken from MorphValue, not from the source's own weight.
                LoadedMorphData target = new LoadedMorphData();
                target.MorphValue = morphdata.Value.MorphValue;
                target.Name = morphdata.Value.Name;
               
                target.BSInfo = new MorphBSInfo();
              
                // With no subparts, the combined morph refers to the same delta arrays as the
                // source.
                if (subpartInfoList == null || subpartInfoList.Count == 0)
                {
                    target.BSInfo.deltVerts = morphdata.Value.BSInfo.deltVerts;
                    target.BSInfo.deltNormals = morphdata.Value.BSInfo.deltNormals;
                    target.BSInfo.deltTangents = morphdata.Value.BSInfo.deltTangents;
                    target.BSInfo.morphName = morphdata.Value.BSInfo.morphName;
                    target.BSInfo.MorphPath = morphdata.Value.BSInfo.MorphPath;
                    target.BSInfo.name = morphdata.Value.BSInfo.name;
                    target.BSInfo.weight = morphdata.Value.MorphValue;
                    target.BSInfo.blendShapeName = morphdata.Value.BSInfo.blendShapeName;
                   
                }
                else
                {
                    List<Vector3> finalMorphVectices = new List<Vector3> ();
                    List<Vector3> finalMorphNormals = new List<Vector3>();
                    List<Vector3> finalMorphTagents= new List<Vector3>();
                    // Subparts are visited in the order the style's part descriptor lists them. A
                    // subpart with a blend shape of the same name adds its own deltas, and one
                    // without adds one zero vector per vertex of its mesh. The main part's deltas
                    // are appended after all subparts.
                    foreach (LoadSubpartResult? subpartInfo in subpartInfoList)
                    {
                        if (subpartInfo.HasValue)
                        {
                            string morphname =morphdata.Value.BSInfo.blendShapeName;
                            // The subpart shape's ByteName is matched against the morph's
                            // blendShapeName, and only the first match is used.
                            int index = subpartInfo.Value.bsinfos.FindIndex(subbsinfo=>subbsinfo.ByteName==morphname);

                            if (index != -1)
                            {
                                finalMorphVectices.AddRange(subpartInfo.Value.bsinfos[index].DeltaVertices);
                                finalMorphNormals.AddRange(subpartInfo.Value.bsinfos[index].DeltaNormals);
                                finalMorphTagents.AddRange(subpartInfo.Value.bsinfos[index].DeltaTagents);

                            }
                            else
                            {
                                if (subpartInfo.Value.SubpartModel!=null)
                                {
                                    SkinnedMeshRenderer subMesh=null;
                                    subMesh=subpartInfo.Value.SubpartModel.GetComponentInChildren<SkinnedMeshRenderer>();
                                    if (subMesh != null)
                                    {
                                        // A subpart with no model, or with no SkinnedMeshRenderer,
                                        // adds nothing to the arrays.
                                        finalMorphVectices.AddRange(new Vector3[subMesh.sharedMesh.vertexCount]);
                                        finalMorphNormals.AddRange(new Vector3[subMesh.sharedMesh.vertexCount]);
                                        finalMorphTagents.AddRange(new Vector3[subMesh.sharedMesh.vertexCount]);
                                    }
                                    else { UnityEngine.Debug.Log("subpart model has no skinrmeshrender！！！"); }
                                }
                                else { }
                            }
                        }
                        else { }
                    }

                    // For example, subpart A with a matching shape, then subpart B of 80 vertices
                    // without one, then a main morph of 1000 deltas give A's deltas, then 80
                    // zeros, then the 1000 main deltas.
                    finalMorphVectices.AddRange(morphdata.Value.BSInfo.deltVerts);
                    finalMorphNormals.AddRange(morphdata.Value.BSInfo.deltNormals);
                    finalMorphTagents.AddRange(morphdata.Value.BSInfo.deltTangents);

                    target.BSInfo.deltVerts = finalMorphVectices.ToArray();
                    target.BSInfo.deltNormals = finalMorphNormals.ToArray();
                    target.BSInfo.deltTangents = finalMorphTagents.ToArray();
                    target.BSInfo.morphName = morphdata.Value.BSInfo.morphName;
                    target.BSInfo.MorphPath = morphdata.Value.BSInfo.MorphPath;
                    target.BSInfo.name = morphdata.Value.BSInfo.name;
                    target.BSInfo.weight=morphdata.Value.MorphValue;
                    target.BSInfo.blendShapeName = morphdata.Value.BSInfo.blendShapeName;
                }

                // Replaces any earlier combined morph of the same name.
                CombineMorphdatas.UpdateData(target);
            }
            // combine dmap
            foreach (DMapLoadResult? dmapdata in DMapDatas.Datas)
            {
                // Null entries are skipped and produce no combined entry.
                if (dmapdata == null || !dmapdata.HasValue) continue;

                DMapLoadResult target = new DMapLoadResult();
                target.Name = dmapdata.Value.Name;
                target.DMapID = dmapdata.Value.DMapID;
                target.Value = dmapdata.Value.Value;
                // Copies the bone list, so later changes to the combined entry's list do not reach
                // the source.
                target.AdjustBonesInDmap = new List<ModifierDataAdjustBone>(dmapdata.Value.AdjustBonesInDmap);
                target.DmapInfos = new List<DmapVerticesInfo>();
                foreach (DmapVerticesInfo dmapinfo in dmapdata.Value.DmapInfos)
                {
                                                     
                    // Only vertex sets that have a body part category, from a dmap that has an ID,
                    // are carried over; the others are left out of the combined entry.
                    if (!string.IsNullOrEmpty(dmapinfo.BodypartCate)
                        && !string.IsNullOrEmpty(dmapdata.Value.DMapID))
                    {
                        DmapVerticesInfo vectices;
                        vectices = new DmapVerticesInfo();
                        List<Vector3> tmp1 = new List<Vector3>();
                        List<Vector3> tmp2 = new List<Vector3>();
                       
                        // The body part category picks the style's part descriptor whose subparts
                        // are placed ahead of these deltas.
                        GetDmapDeltaVertices(styleName,dmapinfo.BodypartCate, dmapdata.Value.DMapID, dmapinfo.vertices, dmapinfo.normals, out tmp1,out tmp2);

                        vectices.BodyName = dmapinfo.BodyName;
                        vectices.BodypartCate = dmapinfo.BodypartCate;
                        // An empty result is stored as null instead of a zero-length array.
                        vectices.vertices = tmp1.Count == 0 ? null : tmp1.ToArray();
                        vectices.normals = tmp2.Count == 0 ? null : tmp2.ToArray();

                        target.DmapInfos.Add(vectices);
                   }
                }
                CombineDmapDatas.UpdateData(target);
            }
        }

        //only used in hair and shoes（hair and shoes do not have subpart!!!） 
        public List<BlendShapeData> CombineDatas(string styleName, RolePartDescriptor PartDec, List<BlendShapeData> bsDatas)
        {
            // get sub part info 
            List<LoadSubpartResult?> subpartInfoList = GetSubpartInfo(styleName);
            // Builds one combined shape per input shape. Subparts here add only zeros, never their
            // own deltas: for each qualifying subpart, as many zero vectors as its mesh has
            // vertices go ahead of the shape's own deltas. For example, subparts of 40 and 60
            // vertices and a shape with 500 deltas give 600 entries, the first 100 of them zero.
            List<BlendShapeData> FinalBsDatas = new List<BlendShapeData>();
            foreach (BlendShapeData data in bsDatas)
            {
               
                List<Vector3> finalMorphVectices = new List<Vector3>();
                List<Vector3> finalMorphNormals = new List<Vector3>();
                List<Vector3> finalMorphTagents = new List<Vector3>();
                BlendShapeData newData;
                // A missing subpart list counts as empty, and then each shape's deltas are copied
                // as they are.
                foreach (LoadSubpartResult? subpartInfo in subpartInfoList ?? new List<LoadSubpartResult?>())
                {
                    // Subparts come from the style's morph-accepting part descriptor and are then
                    // filtered by PartDec's own list, so a subpart counts only when both name it.
                    if (subpartInfo.HasValue && PartDec.SubPartsForCombine != null && PartDec.SubPartsForCombine.Contains(subpartInfo.Value.PartName))
                    {
                        string morphname = data.Name;
                            if (subpartInfo.Value.SubpartModel != null)
                            {
                                //寻找具有mesh属性的对象
                                var subMesh=subpartInfo.Value.SubpartModel.GetComponentInChildren<SkinnedMeshRenderer>();
                                if (subMesh != null)
                                {
                                    finalMorphVectices.AddRange(new Vector3[subMesh.sharedMesh.vertexCount]);
                                    finalMorphNormals.AddRange(new Vector3[subMesh.sharedMesh.vertexCount]);
                                    finalMorphTagents.AddRange(new Vector3[subMesh.sharedMesh.vertexCount]);
                                }
                                else { UnityEngine.Debug.Log("subpart model has no skinrmeshrender！！！"); }
                            }
                            else { }
                    }
                    else { }
                }

                finalMorphVectices.AddRange(data.DeltaVertices);
                finalMorphNormals.AddRange(data.DeltaNormals);
                finalMorphTagents.AddRange(data.DeltaTangents);



                newData = new BlendShapeData()
                {
                    Name=data.Name,
                    DeltaVertices = finalMorphVectices.ToArray(),
                    DeltaNormals = finalMorphNormals.ToArray(),
                    DeltaTangents = finalMorphTagents.ToArray(),
                    Weight=data.Weight
                };

                // A shape equal to one already added, by BlendShapeData's own equality, is
                // dropped.
                if (!FinalBsDatas.Contains(newData))
                 FinalBsDatas.Add(newData);

            }
            return FinalBsDatas;
         
        }

    
        /// <summary>
        /// Uses the first part descriptor of the style that accepts morphs. Returns null when the
        /// style, such a descriptor, its subpart list or the loaded subparts are missing. Otherwise
        /// it returns the loaded subparts in the order the descriptor lists them, skipping names
        /// that are not loaded, so the result can be shorter than the list or empty.
        /// </summary>
        public List<LoadSubpartResult?> GetSubpartInfo(string style)
        {
            RoleStyleConfig styleConfig = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleConfig(style);

            if (styleConfig == null)
            {
                Debug.LogWarningFormat("StyleConfig is null {0} !!",style);
                return null;
            }

            RolePartDescriptor[] partDescs = styleConfig.QueryPartDescriptor(partdesc => partdesc.isAcceptMorph);

            if (partDescs == null || partDescs.Length == 0)
                return null;

            RolePartDescriptor partDesc = partDescs[0];
            if (partDesc.SubPartsForCombine == null || partDesc.SubPartsForCombine.Length == 0)
            {
                return null;
            }

            if (Subparts == null || Subparts.Datas == null)
            {
                return null;
            }

            List<LoadSubpartResult?> outData = new List<LoadSubpartResult?>();
            // Datas already returns a fresh array; this list is built from it so that Find can be
            // used.
            List<LoadSubpartResult?> copyData = new List<LoadSubpartResult?>(Subparts.Datas);
            foreach (string subpart in partDesc.SubPartsForCombine)
            {
                // When several loaded subparts share a name, the first one wins.
                LoadSubpartResult? result = copyData.Find
                    (info =>info.HasValue&& info.Value.PartName == subpart);

                if ( result !=null&&result.HasValue)
                {
                    outData.Add(result);
                }
            }
            return outData;

        }
        //获取配件的绑定信息
        public List<LoadSubpartResult?> GetSubpartInfo(string style,string bodyparttype)
        {
            // Works like the one-argument overload, but the part descriptor is chosen by body part
            // type instead of by accepting morphs. A missing style is logged at info level, not as
            // a warning.
            RoleStyleConfig styleConfig = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleConfig(style);

            if (styleConfig == null)
            {
                Debug.LogFormat("StyleConfig is null ! :{0}", style);
                return null;
            }

            RolePartDescriptor? partDesc = styleConfig.QueryPartDescriptor(bodyparttype);
            if(!partDesc.HasValue)
            return null;

            if (partDesc.Value.SubPartsForCombine == null || partDesc.Value.SubPartsForCombine.Length == 0)
            {
                return null;
            }

            if (Subparts == null || Subparts.Datas == null)
            {
                return null;
            }

            List<LoadSubpartResult?> outData = new List<LoadSubpartResult?>();
            List<LoadSubpartResult?> copyData = new List<LoadSubpartResult?>(Subparts.Datas);
            foreach (string subpart in partDesc.Value.SubPartsForCombine)
            {
                LoadSubpartResult? result = copyData.Find
                    (info => info.HasValue && info.Value.PartName == subpart);

                if (result != null && result.HasValue)
                {
                    outData.Add(result);
                }
            }
            return outData;

        }
        /// <summary>
        /// Places each subpart's displacement deltas ahead of the given dmap deltas, as
        /// CombineDatas does for morphs, and keeps normals aligned with vertices where it can. For
        /// example, take subpart A with no match and 50 vertices, subpart B with a match of 30
        /// vertices and 30 normals, and 1000 given vertices and normals. After A there are 50
        /// vertices and no normals; at B, normals are padded to 50 and both lists reach 80; at the
        /// end both reach 1080.
        /// </summary>
        protected void GetDmapDeltaVertices(string style,string BodyPartType, string dmapname,Vector3[] DmapVectices,Vector3[] DmapNormals,out List<Vector3> FinalDmapVectices,out List<Vector3> FinalDmapNormals)
        {
            FinalDmapVectices = new List<Vector3>();
            FinalDmapNormals = new List<Vector3>();

            List<LoadSubpartResult?> subpartInfoList = GetSubpartInfo(style,BodyPartType);
            // With no subparts, the given arrays are copied over, and a null array leaves its list
            // empty.
            if (subpartInfoList == null || subpartInfoList.Count == 0)
            {
                if (DmapVectices!=null)
                FinalDmapVectices.AddRange(DmapVectices);
                if (DmapNormals!=null)
                FinalDmapNormals.AddRange(DmapNormals);
            }
            else
            {
                foreach (LoadSubpartResult? subpart in subpartInfoList)
                {
                                       
                    if (!subpart.HasValue)
                    {
                        Debug.Log("subpart in subparinfos is empty!!:" );
                        continue;
                    }
                    
                    // Only the first shape whose ByteName equals the dmap ID is used.
                    int index = subpart.Value.bsinfos.FindIndex(si => si.ByteName == dmapname);
                    if (index == -1)
                    {
                        if (subpart.Value.SubpartModel != null)
                        {//寻找具有mesh属性的对象
                            SkinnedMeshRenderer subMesh=null;
                            subMesh=subpart.Value.SubpartModel.GetComponentInChildren<SkinnedMeshRenderer>();
                            
                            if (subMesh != null)
                            {
                                FinalDmapVectices.AddRange(new Vector3[subMesh.sharedMesh.vertexCount]);
                                // Zero normals are added only when earlier entries already have
                                // normals; the gap is filled before any later normals are added.
                                if(FinalDmapNormals.Count>0)
                                FinalDmapNormals.AddRange(new Vector3[subMesh.sharedMesh.vertexCount]);
                            }
                            else { UnityEngine.Debug.Log("subpart model has no skinrmeshrender！！！"); }
                        }
                        else { }
                    }
                    else
                    {
                        // Pads the normals before a matching subpart's deltas, so its normals
                        // start at the same index as its vertices.
                        if (FinalDmapNormals.Count < FinalDmapVectices.Count)
                            FinalDmapNormals.AddRange(new Vector3[FinalDmapVectices.Count - FinalDmapNormals.Count]);
                        FinalDmapVectices.AddRange(subpart.Value.bsinfos[index].DeltaVertices);
                        FinalDmapNormals.AddRange(subpart.Value.bsinfos[index].DeltaNormals);
                    }
                }
                // When the main dmap has normals, this pads them so they start at the same index
                // as its vertices. Without main normals, the normals can stay shorter than the
                // vertices, and they stay empty if no subpart matched.
                if (DmapNormals != null && FinalDmapNormals.Count < FinalDmapVectices.Count)
                    FinalDmapNormals.AddRange(new Vector3[FinalDmapVectices.Count - FinalDmapNormals.Count]);
                if (DmapVectices!=null)
                FinalDmapVectices.AddRange(DmapVectices);
                if (DmapNormals!=null)
                FinalDmapNormals.AddRange(DmapNormals);
            }
           
        }
        /// <summary>
        /// The resource a loaded morph was made from, found by the morph's name; null when the
        /// role has no such morph.
        /// </summary>
        public ResId? GetMorphResIdByName(string name)
        {
            // Only the first related id of the morph is returned.
            var morph = MorphDatas.GetData(name);
            if (!morph.HasValue || morph.Value.RelativeResIdList == null || morph.Value.RelativeResIdList.Count == 0)
                return null;
            return morph.Value.RelativeResIdList[0];
        }

        /// <summary>
        /// The resource of the role's eyebrow whose local name is the given name; null when the
        /// role's eyebrow has none such.
        /// </summary>
        public ResId? GetEyeBrowResIdByName(string name)
        {
            if (!EyeBrowData.HasValue || EyeBrowData.Value.RelativeResIdList == null)
                return null;
            // The first id that Equal accepts for the name is returned.
            int index = EyeBrowData.Value.RelativeResIdList.FindIndex(r => r.Equal(name));
            if (index == -1)
                return null;
            return EyeBrowData.Value.RelativeResIdList[index];
        }

        /// <summary>
        /// The file name of a resource name or path, e.g. "a/b/morph01.assetbundle" gives
        /// "morph01.assetbundle".
        /// </summary>
        public static string GetFileName(string resname)
        {
            // A null or empty name is returned as it is.
            return string.IsNullOrEmpty(resname) ? resname : System.IO.Path.GetFileName(resname);
        }

        //记录当前获取的所有资源id -strGuid，m_nVersion
        public List<ResId> GetAllResIds()
        {
            var combinelist = new List<ResId>();
            // Type.GetFields returns the public fields, so every public field of this class is
            // visited. A nullable result that holds no value boxes to null and is skipped.
            foreach (var item in GetType().GetFields())
            {
                var data = item.GetValue(this);
                if (data==null)
                {
                    continue;
                }
                // Every non-null public field must implement IResIdInfo, because a value of any
                // other type makes this cast throw.
                var resinfo = (IResIdInfo)data;
                if (resinfo!=null)
                {
                    var resids = resinfo.GetRelativeIds();
                    if (resids != null && resids.Count > 0)
                    {
                        combinelist.AddRange(resids);
                    }
                }
            }
            return combinelist;
        }
    }
}

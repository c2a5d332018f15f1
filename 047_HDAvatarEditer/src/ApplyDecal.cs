/*
 * Bakes decals onto a character's skin material textures. Apply groups the loaded decal entries
 * and the age-based marks into one list per body part, always with material index 0, and starts
 * one promise per group. DoDecal finds the part's skinned renderer and the material whose shader
 * matches the part's SkinShaderName, then sorts the group by layer. DoDecalRender splits the
 * decals into five texture-channel buckets. For each bucket, DealDecalTexInfos either restores the
 * cached background texture or queues a merge on the shared texture merger, and completion
 * callbacks resolve the promises upward until Promise.all runs Apply's callback.
 */
using static HDAvatarEditer.HDAvartarModule;
using HDAvatarEditer;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UniRx;




namespace HDAvatarEditer
{
    public class ApplyDecal : ApplyBase
    {
        public class DecalAction
        {
            public string Decalpart;
            public MODIFYDECALTYPE modifyType;
            //多了一个创建时的属性
            public int LayerIndex = 0;
            /// <summary>
            /// Each instance creates its own DecalRenderData, so two actions never share render
            /// data.
            /// </summary>
            public DecalRenderData data = new DecalRenderData();
            //记录当前Decal是否是旧贴花
            public bool isOldDecal = false;
        }
        /// <summary>
        /// Key for decals that bake into the same material; as a struct of a string and an int it
        /// uses field-wise value equality, so keys with equal PartID and MaterialIndex share one
        /// dictionary entry.
        /// </summary>
        struct DecalGroupKey
        {
            public string PartID;
            public int MaterialIndex;
        }

        /// <summary>
        /// Collects, for one texture channel, every decal source to stamp onto it; TexPropertyName
        /// is the channel name that GetMaterialPropByChannel later maps to the shader's real
        /// property.
        /// </summary>
        class MergeResource
        {
            public string TexPropertyName;
            public List<SourceTextureInfo> sources = new List<SourceTextureInfo>();
        }
        public ApplyDecal(CharacterBase C) : base(C)
        {


        }
        public override ApplyType Type 
        {
            get
            {
                return ApplyType.Decal;
            }
        }
        /// <summary>
        /// Treats missing decal datas as an empty list, so age-based marks are still applied and
        /// the callback is always invoked.
        /// </summary>
        public override void Apply(Action callback) 
        {
            CharacterBase curholder = Owner;
            LoadedDecalData?[] LodedDecals = (curholder.Data.DecalDatas != null && curholder.Data.DecalDatas.Datas != null)
                ? curholder.Data.DecalDatas.Datas : new LoadedDecalData?[0];
            //旧贴花组合新贴花
            Dictionary<DecalGroupKey, List<LoadedDecalData?>> CurrentDecalRenderSource = new Dictionary<DecalGroupKey, List<LoadedDecalData?>>();
            // Entries without a value are skipped; the rest are grouped by their attach body part
            // so that all decals of one part are baked together in one pass.
            foreach (var item in LodedDecals)
            {
                if (!item.HasValue || !item.HasValue)
                {
                    continue;
                }
                //贴花资源
                DecalGroupKey decalgroup = new DecalGroupKey();
                decalgroup.PartID = item.Value.AttachBodypart;
                decalgroup.MaterialIndex = 0;//目前只有Body能使用贴花
                if (!CurrentDecalRenderSource.ContainsKey(decalgroup))
                    CurrentDecalRenderSource[decalgroup] = new List<LoadedDecalData?>();
                // Entries keep their insertion order here; DoDecal sorts each group by layer
                // later.
                CurrentDecalRenderSource[decalgroup].Add(item);
            }
            //旧贴花（基于年龄段）
            var ageloadeds = Owner.Data.AgeDatas.Datas;

            // Each age part becomes a built-up decal at layer 0 with resolution ratio 1 and unit
            // scale, so AddToTexInfos uses its picture size without scaling.
            foreach (var ageloaded in ageloadeds)
            {
                if (!ageloaded.HasValue || !ageloaded.HasValue)
                {
                    continue;
                }
                // Age entries with no AgeDatas are skipped.
                if (ageloaded.Value.AgeDatas == null) continue;
                foreach (var ageData in ageloaded.Value.AgeDatas)
                {
                    foreach (var AgePart in ageData.AgeParts)
                    {
                        DecalGroupKey decalgroup = new DecalGroupKey();
                        decalgroup.PartID = AgePart.bodypart;
                        decalgroup.MaterialIndex = 0;//目前只有Body能使用贴花
                        LoadedDecalData data = new LoadedDecalData();
                        data.xmlInfo.BodyPart = AgePart.bodypart;
                        data.xmlInfo.iMatIndex = decalgroup.MaterialIndex;
                        data.xmlInfo.iLayer = 0;
                        data.xmlInfo.fPicResolutionRatio = 1;
                        data.xmlInfo.scaleValue = Vector3.one;
                        // Texture names are matched by substring in a fixed order, so a name
                        // containing two channel names goes to the first test (e.g.
                        // "_MainTex_BumpMap" becomes the main texture); a later texture for the
                        // same channel overwrites an earlier one.
                        foreach (var item in AgePart.textureGroups)
                        {
                            if (item.modTex == null) continue;
                            //_MainTex
                            if (item.texName.Contains("_MainTex"))
                            {
                                data.DecalMeshTex = (item.modTex);
                            }
                            //_BumpMap
                            else if (item.texName.Contains("_BumpMap"))
                            {
                                data.DecalNormalTex = (item.modTex);
                            }
                            //_DepthMap
                            else if (item.texName.Contains("_DepthMap"))
                            {
                                data.DecalDepthTex = (item.modTex);
                            }
                            //_SpecularMap
                            else if (item.texName.Contains("_SpecularMap"))
                            {
                                data.DecalSpecTex = (item.modTex);
                            }
                            //_GlossinessMap
                            else if (item.texName.Contains("_GlossinessMap"))
                            {
                                data.DecalGlossTex = (item.modTex);
                            }
                        }
                        // Picture size comes from the main texture only; without one, fPicWidth
                        // and fPicHeight keep their defaults, and AddToTexInfos derives the decal
                        // size from them.
                        if (data.DecalMeshTex != null)
                        {
                            data.xmlInfo.fPicHeight = data.DecalMeshTex.height;
                            data.xmlInfo.fPicWidth = data.DecalMeshTex.width;
                        }
                        // Both branches add the entry; the first also creates the list for a part
                        // seen for the first time.
                        if (!CurrentDecalRenderSource.ContainsKey(decalgroup))
                        {
                            CurrentDecalRenderSource.Add(decalgroup, new List<LoadedDecalData?>());
                            CurrentDecalRenderSource[decalgroup].Add(data);
                        }
                        else
                        {
                            CurrentDecalRenderSource[decalgroup].Add(data);
                        }
                    }
                }
            }

            // Registration happens only when the character supports editing.
            if (Owner.IsSupportEdit)
            {
                //1.记录贴花的完整数据，目前仅保存最新一个,注意新写法~不要二次覆盖Data
                Owner.UpdateApplyInst(this);
            }
            List<IPromise> Promises = new List<IPromise>();
            // One promise per part group; decalpair is declared inside the loop, so each lambda
            // captures its own group whenever it runs.
            using (var iter = CurrentDecalRenderSource.GetEnumerator())
            {
                while (iter.MoveNext())
                {
                    var decalpair = iter.Current;
                    Promise<Texture> mergep = new Promise<Texture>((promise, texture) =>
                    {
                        var group = decalpair.Key;
                        var value = decalpair.Value;
                        DoDecal((Owner.AvatarRole), group, value, () =>
                        {
                            // Resolved with null once DoDecal reports completion, whether it baked
                            // textures or returned early.
                            promise.Resolve(null);
                        });
                    });
                    mergep.Start();
                    Promises.Add(mergep);
                }
            }

            // The caller's callback runs only after every part group's promise has resolved.
            Promise.all<object>(Promises.ToArray(), (allp,indata) =>
            {
                callback?.Invoke();
                allp.Resolve(null);
            });
        }
        /// <summary>
        /// Resolves a part group to one material on the avatar and hands it to DoDecalRender; each
        /// early return still invokes callback, so the group's promise in Apply resolves either
        /// way.
        /// </summary>
        void DoDecal(RetargetAvatar TargetAvatar,
            DecalGroupKey DecalPart, List<LoadedDecalData?> DecalList,Action callback)
        {
            // The skin model is looked up with index 0; if none is found, a warning is logged and
            // the group ends.
            var targetskin = TargetAvatar.GetSkinModelByType(DecalPart.PartID, 0);
            if (targetskin == null)
            {
                Debug.LogWarning("找不到对应的贴花bodypart：" + DecalList);
                callback?.Invoke();
                return;
            }
            // The first style part whose PartName equals the group's PartID supplies the decal
            // settings.
            var parts = TargetAvatar.StyleConfig.Style.Value.QueryParts(part => part.PartName == DecalPart.PartID);
            RolePartDescriptor decalpart = parts[0];
            // Parts that don't accept skin decals end the group without a log.
            if (!decalpart.isAcceptSkinDecal)
            {
                callback?.Invoke();
                return;
            }
            if (string.IsNullOrEmpty(decalpart.SkinShaderName))
            {
                Debug.Log(string.Format("SkinShaderName in rolestyleconfig is null or empty!,partname is {0}",decalpart.PartName));
                callback?.Invoke();
                return;
            }
            Material findedmat = null;
            int findedindex = -1;
            //body，目前默认取第一个的
            var targetsmr = targetskin.GetComponent<SkinnedMeshRenderer>();
            Material[] materials = targetsmr.sharedMaterials;
            // Takes the first shared material whose shader name equals SkinShaderName; its index
            // is where the material is written back.
            for (int i = 0; i < materials.Length; i++)
            {
                if (!TargetAvatar.StyleConfig.Style.HasValue) continue;
                    string targetshaderName = decalpart.SkinShaderName;
                if (materials[i].shader.name == targetshaderName)
                {
                    findedmat = materials[i];
                    findedindex = i;
                    break;
                }
            }
            if (findedmat == null || findedindex == -1)
            {
                Debug.Log("AvatarModifierDecal DoDecal failed, mat find failed: material name need:" + decalpart.SkinShaderName);
                callback?.Invoke();
                return;
            }
            //Here do some material and texture combine....Hair may not use this way to combine...
            //一开始先对目标贴花面板进行排序！
            Material mergedmat = null;
            // The material is written into its slot and the array reassigned, because Unity's
            // sharedMaterials getter returns a copy of the array.
            mergedmat = findedmat;
            materials[findedindex] = mergedmat;
            targetsmr.sharedMaterials = materials;
            // Sorts ascending by iLayer so lower layers are added to each channel first, e.g.
            // layers 2, 0, 1 become 0, 1, 2; List.Sort is not stable, so entries with equal
            // layers, such as the age-based ones at 0, may change order.
            DecalList.Sort((a, b) => a.Value.xmlInfo.iLayer - b.Value.xmlInfo.iLayer);
            DoDecalRender(DecalList, mergedmat, DecalPart.PartID,callback);
        }

        /// <summary>
        /// Maps a channel name such as "_BumpMap" to the property that the given shader uses for
        /// this character style; callers treat an empty result as no property.
        /// </summary>
        public string GetMaterialPropByChannel(string ChannelName, string shadername)
        {
            return HDModuleHandle.ResMgr.GetPropertyByChannel(Owner.CharacterStyle, ChannelName, shadername);
        }
        /// <summary>
        /// Bakes a channel's sources over its background into a new ARGB32 render texture the size
        /// of the background, through the shared TextureMergerInst; with no sources or no
        /// background, only callback runs and the material stays as it is.
        /// </summary>
        void EnqueueRenderTask(Action callback,List<SourceTextureInfo> sourcelist,
            Texture BackgroundTexture, Material mat, string ParamName,bool IsNormal = false)
        {
            if (sourcelist == null || sourcelist.Count == 0 || BackgroundTexture == null)
            {
                callback?.Invoke();
                return;
            }
                RenderTexture target = null;
                if (target == null)
                {
                    // sRGB is off, so the baked values are stored without gamma conversion.
                    target = new RenderTexture(new RenderTextureDescriptor(BackgroundTexture.width, BackgroundTexture.height, RenderTextureFormat.ARGB32) { sRGB = false });
                }
                target.name = BackgroundTexture.name;
                MergeTask mt = new MergeTask();
                mt.TargetTexture = (target);
                mt.BackgroundTexture = (BackgroundTexture);
                mt.SourceTextures = sourcelist.ToArray();
                mt.isNormalTexture = IsNormal;
                // On finish, any RenderTexture already on the property (a bake from an earlier
                // apply) is destroyed before the new one replaces it; a Texture2D background isn't
                // a RenderTexture and is kept, e.g. on the first apply nothing is destroyed.
                OnTaskFinish TaskCbk = (t)=>
                {
                    //Original Prop is Generated Texture ,Destroy it ,otherwise will be a Memory Leak!
                    RenderTexture tex = (mat.GetTexture(ParamName) as RenderTexture);
                    if (tex != null)
                        MonoBehaviour.Destroy(tex);
                    Texture origintemp = t.TargetTexture;
                    mat.SetTexture(ParamName, origintemp);
                    callback?.Invoke();
                };
                HDModuleHandle.TextureMergerInst.EnqueueTask(mt, TaskCbk);
        }

        
        /// <summary>
        /// Returns the original texture for a part's property and caches it in the avatar's
        /// SkinTexes the first time. On the first apply the material still holds the original;
        /// later applies read the cache, since by then the property holds a baked render texture.
        /// </summary>
        Texture GetBackGroudTex(Material mat, string ChannelName,string ParamName, string Partname)
        {
            int Index = Owner.AvatarRole.SkinTexes.FindIndex(tex => tex.PartName == Partname && tex.propertyname == ParamName);
            Texture2D t2d = null;
            if (Index == -1)
            {
                // Nothing is cached when the property name is empty or the shader lacks it, so the
                // lookup repeats next time and returns null.
                if (!string.IsNullOrEmpty(ParamName) && mat.HasProperty(ParamName))
                {
                    // The as-cast yields null for a non-Texture2D, and that null is cached too, so
                    // later calls also return null for this part and property.
                    t2d = (mat.GetTexture(ParamName) as Texture2D);
                    SkinTexStruct skintex = new SkinTexStruct();
                    skintex.PartName = Partname;
                    skintex.propertyname = ParamName;
                    skintex.tex = t2d;
                    Owner.AvatarRole.SkinTexes.Add(skintex);
                }
            }
            else
            {
                t2d = Owner.AvatarRole.SkinTexes[Index].tex;
            }
            if (t2d == null)
            {
                return null;
            }
            else
            {

                return t2d;
            }
        }

        /// <summary>
        /// Sorts one part's decals into five channel buckets, then runs one promise per bucket;
        /// callback fires once all five have finished, including empty buckets, which restore the
        /// background.
        /// </summary>
        public void DoDecalRender(List<LoadedDecalData?> newDecals, Material mat,string Partname,Action callback)
        {
            List<MergeResource> AllMergeResource = new List<MergeResource>();
            MergeResource mainpartunit = new MergeResource();
            mainpartunit.TexPropertyName = "_MainTex";
            MergeResource specpartunit = new MergeResource();
            specpartunit.TexPropertyName = "_SpecularMap";
            MergeResource norpartunit = new MergeResource();
            norpartunit.TexPropertyName = "_BumpMap";
            MergeResource depthpartunit = new MergeResource();
            depthpartunit.TexPropertyName = "_DepthMap";
            MergeResource glosspartunit = new MergeResource();
            glosspartunit.TexPropertyName = "_GlossinessMap";
            //这个部位的贴花数据
            foreach (var item in newDecals)
            {
                // Each decal adds one source per texture it actually has, so every bucket keeps
                // the layer order from DoDecal's sort.
                AddToTexInfos(item.Value, mat, ref mainpartunit, ref specpartunit, ref norpartunit, ref depthpartunit, ref glosspartunit);
            }
            AllMergeResource.Add(mainpartunit);
            AllMergeResource.Add(specpartunit);
            AllMergeResource.Add(norpartunit);
            AllMergeResource.Add(depthpartunit);
            AllMergeResource.Add(glosspartunit);
            List<IPromise> Promises = new List<IPromise>();
            foreach (var decalTex in AllMergeResource)
            {
                Promise<Texture> mergep = new Promise<Texture>((promise,texture)=> {
                    bool IsNormal = false;
                    // Only _BumpMap is flagged as a normal texture, which reaches the merge task
                    // as isNormalTexture.
                    if (decalTex.TexPropertyName == "_BumpMap")
                    {
                        IsNormal = true;
                    }
                    if (IsNormal)
                        DealDecalTexInfos(() => { promise.Resolve(null); }, decalTex, mat, Partname, true);
                    else
                    {
                        DealDecalTexInfos(() => { promise.Resolve(null); }, decalTex, mat, Partname);
                    }
                });
                mergep.Start();
                Promises.Add(mergep);
            }
            Promise.all<object>(Promises.ToArray(), (allp, indata) => {
                callback?.Invoke();
                allp.Resolve(null);
            });

        }
        /// <summary>
        /// Looks up the shader's real property for the channel and its cached background, then
        /// either restores or bakes it.
        /// </summary>
        void DealDecalTexInfos(Action callback,MergeResource decalinfos, Material mat,string Partname,bool IsNormal=false)
        {
            //替换材质属性名,_Maintex暂时都是一样的_MainTex
            string normalpropname = GetMaterialPropByChannel(decalinfos.TexPropertyName, mat.shader.name);
            // The background cache is keyed by the mapped property name, not by the channel name.
            Texture backgroudtex = GetBackGroudTex(mat, decalinfos.TexPropertyName, normalpropname, Partname);
            // With no sources, the original is set again, replacing any earlier bake on the
            // property, e.g. after the last decal of a part is removed.
            if (decalinfos.sources == null || decalinfos.sources.Count == 0)
            {
                //如果没有新的数据，而且还是0，则需要设置原始值
                if (!string.IsNullOrEmpty(normalpropname))
                {
                    mat.SetTexture(normalpropname, backgroudtex);
                }
                callback?.Invoke();
            }
            else
                EnqueueRenderTask(callback, decalinfos.sources, backgroudtex, mat, normalpropname, IsNormal);
        }
        /// <summary>
        /// Turns one decal into one SourceTextureInfo per texture it has, all sharing one
        /// placement: position plus move delta and picture size, both divided by
        /// fPicResolutionRatio, with xy at the centre. Example: position (100, 40), delta (20, 0),
        /// width 64, height 32 and ratio 2 give position (60, 20), size (32, 16) and centre (76,
        /// 28). A ratio of 0 yields infinite float values rather than an exception.
        /// </summary>
        void AddToTexInfos(LoadedDecalData data,
            Material mat, ref MergeResource decalinfos, ref MergeResource decalSpecInfos,
            ref MergeResource decalNorInfos, ref MergeResource decalDepthInfos, ref MergeResource decalGlossInfos)
        {


            //位置
            Vector2 offset = data.xmlInfo.positionValue + new Vector2(data.MoveDeltaPos.x, data.MoveDeltaPos.y);
            //最终位置
            Vector2 positionValue =
                new Vector2(offset.x / data.xmlInfo.fPicResolutionRatio,
                            offset.y / data.xmlInfo.fPicResolutionRatio);
            //图片的大小
            Vector2 size =
                new Vector2((data.xmlInfo.fPicWidth / data.xmlInfo.fPicResolutionRatio),
                                    (data.xmlInfo.fPicHeight / data.xmlInfo.fPicResolutionRatio));
            Vector2 m_center = positionValue + size * 0.5f;
            if (data.DecalMeshTex != null)
            {
                SourceTextureInfo MeshTexInfo = new SourceTextureInfo();
                // Only the z rotation and the x scale are passed, so each decal is rotated in the
                // texture plane and scaled by one factor.
                MeshTexInfo.xy = m_center;
                MeshTexInfo.uv = Vector2.zero;
                MeshTexInfo.size = size;
                MeshTexInfo.uvsize = Vector2.one;
                MeshTexInfo.eular = data.RotateElurAngle.z;
                MeshTexInfo.scale = data.DecalScale.x;

                MeshTexInfo.sourcetexture = (data.DecalMeshTex);
                MeshTexInfo._TransVal = data.AlphaValue;
                MeshTexInfo.AdditiveColor = data.DecalColor;
                MeshTexInfo.useLerp = false;
                decalinfos.sources.Add(MeshTexInfo);
            }
            //开始处理SpecTex
            if (data.DecalSpecTex != null)
            {
                SourceTextureInfo SpecTexInfo = new SourceTextureInfo();
                SpecTexInfo.xy = m_center;
                SpecTexInfo.uv = Vector2.zero;
                SpecTexInfo.size = size;
                SpecTexInfo.uvsize = Vector2.one;
                SpecTexInfo.eular = data.RotateElurAngle.z;
                SpecTexInfo.scale = data.DecalScale.x;
                SpecTexInfo.sourcetexture = (data.DecalSpecTex);
                SpecTexInfo._TransVal = data.AlphaValue;
                SpecTexInfo.AdditiveColor = data.DecalColor;
                SpecTexInfo.useLerp = false;
                decalSpecInfos.sources.Add(SpecTexInfo);
            }
            //开始处理NormalTex
            if (data.DecalNormalTex != null)
            {
                SourceTextureInfo NormalTexInfo = new SourceTextureInfo();
                NormalTexInfo.xy = m_center;
                NormalTexInfo.uv = Vector2.zero;
                NormalTexInfo.size = size;
                NormalTexInfo.uvsize = Vector2.one;
                NormalTexInfo.eular = data.RotateElurAngle.z;
                NormalTexInfo.scale = data.DecalScale.x;
                NormalTexInfo.sourcetexture = (data.DecalNormalTex);
                NormalTexInfo._TransVal = data.AlphaValue;
                NormalTexInfo.AdditiveColor = data.DecalColor;
                // Normal sources are the only ones with useLerp set to true.
                NormalTexInfo.useLerp = true;
                decalNorInfos.sources.Add(NormalTexInfo);
            }
            //引入_DepthMap
            if (data.DecalDepthTex != null)
            {
                SourceTextureInfo DepthMapInfo = new SourceTextureInfo();
                DepthMapInfo.xy = m_center;
                DepthMapInfo.uv = Vector2.zero;
                DepthMapInfo.size = size;
                DepthMapInfo.uvsize = Vector2.one;
                DepthMapInfo.eular = data.RotateElurAngle.z;
                DepthMapInfo.scale = data.DecalScale.x;
                DepthMapInfo.sourcetexture = (data.DecalDepthTex);
                DepthMapInfo._TransVal = data.AlphaValue;
                DepthMapInfo.AdditiveColor = data.DecalColor;
                DepthMapInfo.useLerp = false;
                decalDepthInfos.sources.Add(DepthMapInfo);
            }
            //引入_GlossinessMap
            if (data.DecalGlossTex != null)
            {
                SourceTextureInfo GlossinessMap = new SourceTextureInfo();
                GlossinessMap.xy = m_center;
                GlossinessMap.uv = Vector2.zero;
                GlossinessMap.size = size;
                GlossinessMap.uvsize = Vector2.one;
                GlossinessMap.eular = data.RotateElurAngle.z;
                GlossinessMap.scale = data.DecalScale.x;
                GlossinessMap.sourcetexture = (data.DecalGlossTex);
                GlossinessMap._TransVal = data.AlphaValue;
                GlossinessMap.AdditiveColor = data.DecalColor;
                GlossinessMap.useLerp = false;
                decalGlossInfos.sources.Add(GlossinessMap);
            }

        }
        //用户进行的角色身体贴花功能，退出时，目前暂时不需要支持
        public override void RemoveApply()
        {
           
        }
    }
}

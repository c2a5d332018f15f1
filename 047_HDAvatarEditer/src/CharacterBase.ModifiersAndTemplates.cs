/*
 * Handles the modifier and template side of a character: it keeps the serialized modifier list and
 * the apply-instance list, rebuilds the role from a template, and edits shoes. Template recovery
 * either deserializes a template file or downloads one first. It then merges or replaces parts and
 * modifiers, clears the group data held in Data, and rebuilds the role. When only modifiers are
 * recovered, modifier data is downloaded in staged promises before the meshes are combined again
 * and the bones retargeted. Shoe edits load their data through loader proxies, then reapply the
 * skeleton and body parts and record the modifier. The part-loading observables download resources
 * and emit 1 on success or 0 on failure.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using static HDAvatarEditer.HDAvartarModule;
using MultiLoader.Data;
using CommonUtility;
using UniRx;
using Object = UnityEngine.Object;

namespace HDAvatarEditer
{
    public partial class CharacterBase : MonoBehaviour
    {
        /// <summary>
        /// Created on first access and bound to this character. Every Begin/End/Modify forwarding
        /// method below goes through this one property, so they all share the same manager
        /// instance.
        /// </summary>
        private RealtimeModifierManager RealtimeModifier
        {
            get
            {
                if (_RealtimeModifier == null)
                    _RealtimeModifier = new RealtimeModifierManager(this);
                return _RealtimeModifier;
            }
        }

        /// <summary>
        /// Returns one entry per shared material slot of every SkinnedMeshRenderer under the root
        /// bone. A slot whose material has no matching textures still gets an entry with an empty
        /// property list. A material shared by several renderers shows up once for each of them.
        /// </summary>
        protected List<MatRelativeTex?> GetSlotsMatAndTexInfo(string style) {
            List<MatRelativeTex?> datas = new List<MatRelativeTex?>();
            var refRootBone = AvatarRole.RootBone;
            var srenderers = refRootBone.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (var item in srenderers) {
                var materials = item.sharedMaterials;
                foreach (var m in materials) {
                    MatRelativeTex MatTexdata = default(MatRelativeTex);
                    MatTexdata.PropertiesToTex = new List<KeyValuePair<string, string>>();
                    MatTexdata.Matname = m.name;
                    var shaderName = m.shader.name;
                    // The texture property names to inspect come from the resource manager, keyed
                    // by both the style and this material's shader name.
                    var propmats = HDModuleHandle.ResMgr.GetShaderProptery(style, shaderName);
                    foreach (var prop in propmats) {
                        if (!m.HasProperty(prop)) continue;
                        var tex = m.GetTexture(prop);
                        if (tex == null) continue;
                        // Records texture names with the bundle suffix added. For example, a
                        // texture "Face_D" on a listed property is stored as (property,
                        // "Face_D.assetbundle").
                        var texname = tex.name + ".assetbundle";
                        MatTexdata.PropertiesToTex.Add(new KeyValuePair<string, string>(prop, texname));
                    }
                    datas.Add(MatTexdata);
                }
            }

            return datas;
        }


        /// <summary>
        /// Builds bundle names for skin textures, taken from the parts that accept a skin material
        /// and are present on the model. The caller's texesname list must be non-null; existing
        /// entries stay and only new names are appended. texesconfig is always a fresh map from
        /// bundle name to shader property.
        /// </summary>
        protected void GetSkinTexsName(string style, string type ,ref List<string> texesname, out Dictionary<string, string> texesconfig) {
            texesconfig = new Dictionary<string, string>();
            var partsdesc = AvatarRole.StyleConfig.AllPartDescriptor;
            foreach (var item in partsdesc) {
                if (!item.isAcceptSkinMat) continue;
                var obj = AvatarRole.GetSkinModelByType(item.PartName);
                if (obj == null) continue;
                var materials = obj.GetComponent<SkinnedMeshRenderer>().sharedMaterials;
                // Picks the skin material entry whose RoleType matches the current physique
                // rendered as a string. Parts with no such entry, or with no skin materials, are
                // skipped.
                RoleMatsInfo? skinmat = item.QuerySkinMatInfo((RoleMatsInfo matinfo) => {
                    return matinfo.RoleType == RolePhysique.ToString();
                });
                if (!skinmat.HasValue || skinmat.Value.Skinmats == null) continue;
                foreach (var m in materials) {
                    if (m == null) continue;
                    foreach (var sm in skinmat.Value.Skinmats) {
                        // Both names are lowercased, so the match between the renderer's material
                        // and the configured skin material ignores case.
                        string matname = m.name.ToLower();
                        if (matname == sm.SkinMat.ToLower()) {
                            var shaderName = m.shader.name;
                            var propmats = HDModuleHandle.ResMgr.GetShaderProptery(style, shaderName);
                            foreach (var prop in propmats) {
                                string typeName = RolePhysique.ToString() +"_Skin_";
                                // For example, physique "Male", TexCombineName "Body" and property
                                // "_MainTex" give "Male_Skin_Body_MainTex.assetbundle". Several
                                // materials or parts yielding the same name add it only once.
                                string texname = typeName + sm.TexCombineName  + prop + ".assetbundle";
                                if (!texesconfig.ContainsKey(texname))
                                    texesconfig.Add(texname, prop);
                                if (!texesname.Contains(texname))
                                    texesname.Add(texname);
                            }
                        }
                    }
                }
            }

        }


        /// <summary>
        /// Inserts or replaces by Name alone, so two modifiers of different types that share a Name
        /// overwrite each other. Only the first match is replaced. Nothing happens when the
        /// serialized data or its list is null.
        /// </summary>
        public void UpdateModifierData(IModifierData Data) {
            if (CharacterSerializedata == null || CharacterSerializedata.Modifierdatalist == null) return;
            int index = CharacterSerializedata.Modifierdatalist.FindIndex((IModifierData data) =>
               { return data.Name == Data.Name; });
            if (index == -1)
                CharacterSerializedata.Modifierdatalist.Add(Data);
            else
                CharacterSerializedata.Modifierdatalist[index] = Data;
        }


        /// <summary>
        /// Removes only the first entry with the same Name. It is a no-op when there is no match or
        /// no list.
        /// </summary>
        void RemoveModifierData(IModifierData Data) {
            if (CharacterSerializedata == null || CharacterSerializedata.Modifierdatalist == null) return;
            int index = CharacterSerializedata.Modifierdatalist.FindIndex((IModifierData data) =>
            { return data.Name == Data.Name; });
            if (index == -1) return;
            else
                CharacterSerializedata.Modifierdatalist.RemoveAt(index);
        }

        /// <summary>
        /// Reports whether any modifier with the same Name is present. It returns false when the
        /// serialized data or its list is null.
        /// </summary>
        bool CheckModifierData(IModifierData Data) {
            if (CharacterSerializedata == null || CharacterSerializedata.Modifierdatalist == null) return false;
            int index = CharacterSerializedata.Modifierdatalist.FindIndex((IModifierData data) =>
            { return data.Name == Data.Name; });
            if (index == -1)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Returns the first apply instance of the given type, or null when the list is null, empty
        /// or has no such type.
        /// </summary>
        public IApply GetApplyInst(ApplyType type) {
            if (ApplyList == null || ApplyList.Count == 0) return null;
            foreach (var item in ApplyList) {
                if (item.Type == type) return item;
            }
            return null;
        }


        /// <summary>
        /// Replaces every entry of the same type, not just the first, and appends only when none
        /// matched. Unlike GetApplyInst, this expects ApplyList to be non-null.
        /// </summary>
        public void UpdateApplyInst(IApply applyinst) {
            bool result = false;
            for (int i = 0; i < ApplyList.Count; i++) {
                IApply apply = this.ApplyList[i];
                if (apply.Type == applyinst.Type) {
                    ApplyList[i] = applyinst;
                    result = true;
                }
            }
            if (!result)
                ApplyList.Add(applyinst);
        }


        /// <summary>
        /// Loads the skin compensation info from "SkinCompensation.xml" inside a promise. The
        /// callback runs once the loader reports, whatever the success flag; that flag is only
        /// logged.
        /// </summary>
        protected void SetSkinCompToRole(LoadResFinished callback,string style= "Realism") {
            Promise<object> p = new Promise<object>((promise,data)=> {
                LoaderSkinCompWorker loader = new LoaderSkinCompWorker(this, "SkinCompensation.xml", (bool issuccess) => {
                    Debug.Log("SetSkinCompToRole === "+ issuccess);
                    promise.Resolve(null);
                    callback();
                });
                loader.LoadInfo();
            });
            p.Start();
        }

        /// <summary>
        /// Without recover, the template is merged into the current role. With recover, the
        /// template's info is used as it is.
        /// </summary>
        public void TempPlateRecoverByInfo(CharacterInfo info ,bool isRecover,Action<bool> callback) {
            CharacterInfo cinfo = new CharacterInfo();
            if (!isRecover) {
                // Keeps template parts that have a descriptor in the style config and differ from
                // the default part for the current role shape. Unknown part types and default
                // parts are dropped.
                var parts = info.RoleParts.FindAll((item) =>
                {
                    string type = item.type;
                    RolePartDescriptor? desc = AvatarRole.StyleConfig.QueryPartDescriptor(type);
                    if (!desc.HasValue) return false;
                    DefaultPartInfo? defaultPart = desc.Value.QueryDefaultPart((DefaultPartInfo part) =>
                    { return part.RoleType == CharacterSerializedata.roleShape; });
                    if (defaultPart.HasValue && defaultPart.Value.DefaultpartName == item.RolepartPath) return false;
                    return true;

                });

                if (parts != null && parts.Count > 0) {
                    // The filtered template parts are merged with the current parts by
                    // ApplyInputResult. If nothing survives the filter, cinfo keeps no parts, and
                    // the current parts stay further down.
                    var datas = ApplyInputResult(CharacterSerializedata.RoleParts.ToArray(), parts.ToArray());
                    if(datas!=null)
                        cinfo.RoleParts.AddRange(datas);
                }

                List<IModifierData> tempModifierdatas = new List<IModifierData>();
                if (CharacterSerializedata.Modifierdatalist != null && CharacterSerializedata.Modifierdatalist.Count > 0) {
                    // Current modifiers survive only when the template has none with the same
                    // Name; all template modifiers follow them. For example, current {A, B} and
                    // template {B', C} give {A, B', C}.
                    var modifiedConfigs = CharacterSerializedata.Modifierdatalist.FindAll((m) => {
                        return !info.Modifierdatalist.Exists((tm) => { return tm.Name == m.Name; });
                    });
                    tempModifierdatas.AddRange(modifiedConfigs);
                }
                tempModifierdatas.AddRange(info.Modifierdatalist);
                cinfo.Modifierdatalist.AddRange(tempModifierdatas);
            }
            else {
                cinfo = info;
            }

            // Every current modifier group is cleared, then the role is built again from cinfo: without
            // recover, the merged parts (the current ones when none are merged) and modifiers replace
            // this role's own, and the rest of its info stays. The callback gets the build's result.
            foreach (IModifierData Data in CharacterSerializedata.Modifierdatalist) {
                // Group data is cleared for the modifiers currently on the role, before the list
                // is replaced, so stale groups of replaced modifiers do not remain.
                this.Data.ClearGroupData(Data.Type, Data.Name);
            }
            if (!isRecover) {
                if (cinfo.RoleParts.Count > 0) CharacterSerializedata.RoleParts = cinfo.RoleParts;
                CharacterSerializedata.Modifierdatalist = cinfo.Modifierdatalist;
                // Building from the serialized data itself keeps every field the template does not
                // carry, such as the role name and shape.
                cinfo = CharacterSerializedata;
            }
            // Rebuilds at the current LOD level and edit flag. The role object and the error list
            // from the build are dropped; the callback only sees the success flag.
            CreateCharacterRole(cinfo, CharacterLodLevel, IsSupportEdit, (isSuccess, role, errors) => callback?.Invoke(isSuccess));
        }

        /// <summary>
        /// Downloads the template as a one-item guid list and recovers from the first entry's local
        /// path. An empty list or an error on the first entry logs a warning and calls back false.
        /// The callback is invoked without a null check here.
        /// </summary>
        public void TemplateRecover(ResId id, bool isRecover, Action<bool> callback) {
            List<ResId> tids = new List<ResId>();
            tids.Add(id);
            HDModuleHandle.ResMgr.LoadResByGuidList(tids, this.CharacterStyle, CharacterLodLevel, (RequestCharacterInfo result) => {
                if (result.downLoadList != null && result.downLoadList.Count != 0 &&
                    string.IsNullOrEmpty(result.downLoadList[0].Error)) {
                    TemplateRecover(result.downLoadList[0].LocalPath, isRecover, callback);
                }
                else {
                    Debug.LogWarning("download template failed!:" + id.GetidInfoforPrint());
                    callback(false);
                }
            });
        }

        [Obsolete("已过时，请使用新接口：TemplateRecover(ResId id, bool isRecover, Action<bool> callback)")]
        public void TemplateRecover(ResId id, Action<bool> callback)
        {
            // The old overload always takes the merge path, with isRecover false.
            TemplateRecover(id, false, callback);
        }
       
        public void TemplateRecover(string tempfilepath, bool isRecover, Action<bool> callabck) {
            CharacterInfo Tinfo = new CharacterInfo();
            // The template file is deserialized into a fresh CharacterInfo, which then goes
            // through the same path as an in-memory template.
            CharacterInfo.DeserializeCharacterInfo(tempfilepath, ref Tinfo);
            TempPlateRecoverByInfo(Tinfo, isRecover, callabck);
        }

        /// <summary>
        /// With recover, only the existing RoleConfig modifier (the first one found) is kept, and
        /// the template's modifiers are added after it. All current group data and shared materials
        /// are also cleared. Without recover, the same name-based merge as in
        /// TempPlateRecoverByInfo is used and group data is left as it is.
        /// </summary>
        public void TemplateRecoverModifiers(List<IModifierData> TempModifierdatas, bool isRecover, Action<bool> callback) {
            List<IModifierData> cache = new List<IModifierData>();
            if (isRecover) {
                if (CharacterSerializedata.Modifierdatalist == null || CharacterSerializedata.Modifierdatalist.Count == 0){ }
                else {
                    if (CharacterSerializedata.Modifierdatalist.Exists((IModifierData m) => { return m.Type == MODIFIER_TYPE.RoleConfig; })) {
                        var roleconfig = CharacterSerializedata.Modifierdatalist.Find((IModifierData m) => { return m.Type == MODIFIER_TYPE.RoleConfig; });
                        cache.Add(roleconfig);
                    }
                }
                cache.AddRange(TempModifierdatas);
                foreach (IModifierData Data in CharacterSerializedata.Modifierdatalist) {
                    this.Data.ClearGroupData(Data.Type, Data.Name);
                }
                ShareMaterials.Clear();
            }
            else {
                if (CharacterSerializedata.Modifierdatalist == null || CharacterSerializedata.Modifierdatalist.Count == 0){ }
                else {
                    var modifiedConfigs = CharacterSerializedata.Modifierdatalist.FindAll((m) => {
                        return !TempModifierdatas.Exists((tm) => { return tm.Name == m.Name; });
                    });
                    cache.AddRange(modifiedConfigs);
                }
                cache.AddRange(TempModifierdatas);

            }
            // The serialized list is cleared and refilled in place, so code holding a reference to
            // this list object sees the new contents.
            CharacterSerializedata.Modifierdatalist.Clear();
            CharacterSerializedata.Modifierdatalist.AddRange(cache);

            // Stage one downloads only Eyebrow modifiers. Dmap and Morph modifiers start only
            // after stage one resolves, through the chained then.
            Promise<object> p1 = new Promise<object>((sp,data)=> {
                var eyebrowList = TempModifierdatas.FindAll((m) => { return m.Type == MODIFIER_TYPE.Eyebrow; });
                DwonloadModifierdatas(eyebrowList, () => {
                    sp.Resolve(null);
                });
            });
            p1.Start();

            var secondmorphsPromise = p1.then<object>((tp, d) => {
                var secondList = TempModifierdatas.FindAll((m) => { return m.Type == MODIFIER_TYPE.Dmap || m.Type == MODIFIER_TYPE.Morph; });
                DwonloadModifierdatas(secondList, () => {
                    tp.Resolve(null);
                });
            });
          


            // All other modifier types download at once, in parallel with the eyebrow-then-morph
            // chain.
            Promise<object> modifiersPromise = new Promise<object>((op, d) => {
                var normalList = TempModifierdatas.FindAll((m) => { return m.Type != MODIFIER_TYPE.Dmap && m.Type != MODIFIER_TYPE.Morph && m.Type!=MODIFIER_TYPE.Eyebrow; });
                DwonloadModifierdatas(normalList, () => {
                    op.Resolve(null);
                });
            });
            modifiersPromise.Start();
           


            RetargetAvatar oldAvatarRole = null;

            // Runs after both the Dmap/Morph stage and the other-modifier stage resolve. The
            // eyebrow stage is covered because the Dmap/Morph stage waits for it.
            Promise.all(new Action<Promise<object>, object>((pall, pdata) =>
            {
                if (AvatarRole != null)
                {
                    // The current role is moved aside and AvatarRole cleared, so that
                    // CombineAvatarRole produces a new role object while the old one still exists.
                    oldAvatarRole = AvatarRole;
                    AvatarRole = null;
                }
                // The old local position is captured here and given to the new role after
                // retargeting, so the rebuilt character stays where the old one stood.
                Vector3 oldpos = oldAvatarRole.transform.localPosition;
                List<string> ex = null;
                try
                {
                    this.Data.CombineDatas(CharacterStyle);
                    CombineAvatarRole(true, true);
                }
                catch (Exception e) { if (ex == null) ex = new List<string>();ex.Add(e.Message); }
                finally
                {
                    if (ex == null || ex.Count == 0)
                    {
                        Promise<object> p = new Promise<object>((rp, re) =>
                        {
                            // Retarget timing is recorded only when the module's debug-role-time
                            // flag is on, under the role name.
                            if (HDModuleHandle.IsDebugRoleTime)
                                HDModuleHandle.ModuleTime.StartRecord(CharacterSerializedata.RoleName, "retargetBone", DebugModuleTime.RECORD_TYPE.OTHER);

                            RetargetBones(() =>
                            {
                                if (HDModuleHandle.IsDebugRoleTime)
                                    HDModuleHandle.ModuleTime.EndRecord(CharacterSerializedata.RoleName, "retargetBone", DebugModuleTime.RECORD_TYPE.OTHER, null);
                                AvatarRole.transform.localPosition = oldpos;
                                // The old role is destroyed only after retargeting finished and
                                // the new role has been positioned.
                                if (oldAvatarRole) DestroyImmediate(oldAvatarRole.gameObject);
                                if (callback != null) { callback(true); }
                            });

                        });
                        p.Start();
                    }
                    else
                    {
                        if (callback != null) { callback(false); }
                    }

                }
            }), secondmorphsPromise, modifiersPromise);
            



        }

        /// <summary>
        /// Each modifier gets its own loader proxy from the factory, chosen by its Type. All
        /// proxies start at once, and finished runs once every proxy has reported back.
        /// </summary>
        protected void DwonloadModifierdatas(List<IModifierData> list, System.Action finished) {
            List<IPromise> ps = new List<IPromise>();
            foreach (var item in list) {
                Promise<object> op = new Promise<object>((tp, data) => {
                    ILoaderProxy proxy = ModifierFactory.CreateLoaderProxy(item.Type, item, this, () => { tp.Resolve(null); });
                    proxy.LoadInfo();
                });
                op.Start();
                ps.Add(op);
            }
            Promise.all(ps.ToArray(), (p, pdata) =>
            {
                finished();
            });
        }


        /// <summary>
        /// Start and end of a live bone-offset edit, forwarded to the shared realtime manager.
        /// </summary>
        public void BeginAdjustBone(List<RealtimeModifierAdjustBone.ModifiedBoneOffset> offsets)
        {
            RealtimeModifier.BeginAdjustBone(offsets);
        }

        public void EndAdjustBone()
        {
            RealtimeModifier.EndAdjustBone();
        }
        /// <summary>
        /// Start and end of a live mesh-delta edit for the given delta IDs.
        /// </summary>
        public void BeginMeshDelta(string[] InMeshDeltaID)
        {
            RealtimeModifier.BeginMeshDelta(InMeshDeltaID);
        }

        public void EndMeshDelta()
        {
            RealtimeModifier.EndMeshDelta();
        }

        /// <summary>
        /// Start and end of a unified live edit, forwarded as given.
        /// </summary>
        public void BeginUnified(RealtimeModifierManager.ModifyUnifiedData MeshDeltaDatas)
        {
            RealtimeModifier.BeginUnified(MeshDeltaDatas);
        }

        public void EndUnified()
        {
            RealtimeModifier.EndUnified();
        }

        /// <summary>
        /// Weights go straight to the manager's mesh-delta modifier instead of through a manager
        /// method. BeginMeshDelta is expected to have set up which deltas they apply to.
        /// </summary>
        public void ModifyDeltaWeight(float[] weight)
        {
            RealtimeModifier.MeshDeltaModifier.ModifyDeltaWeight(weight);
        }

        public void ModifyUnified(RealtimeModifierManager.ModifyUnifiedData data)
        {
            RealtimeModifier.ModifyUnified(data);
        }

        /// <summary>
        /// Builds morph data from the resource's local name, with Weight as the channel value, and
        /// loads it through a morph proxy that calls Finished. Unlike the shoe edits, this does not
        /// add the morph to the serialized modifier list.
        /// </summary>
        public void DownLoadMorph(ResId morphid , System.Action Finished , float Weight)
        {
            ModifierDataMorph Data = new ModifierDataMorph();
            Data.MorphName = morphid.LocalResName;
            Data.ChannelValue = Weight;

            var Loader = new LoaderMorphProxy(this, Data, Finished);
            Loader.LoadInfo();
        }

        /// <summary>
        /// After the shoe skeleton loads, the skeleton and body parts are reapplied, shaders are
        /// switched to local, and the modifier is upserted before the callback. The Apply
        /// completions are empty, so the next steps run as soon as each Apply call returns.
        /// </summary>
        public void ModifyShoesSkeleton(string ShoesSkeleton, System.Action callback)
        {
            ModifierDataShoesSkeleton info = new ModifierDataShoesSkeleton
            {
                ShoeSkeletonGuid = ShoesSkeleton
            };

            LoaderShoesSkeletonProxy proxy = new LoaderShoesSkeletonProxy(this, info, () =>
            {
                var applySkeleon = new ApplySkeleton(this);
                applySkeleon.Apply(() => { });
                var applyBody = new ApplyBodyParts(this, true, true);
                applyBody.Apply(() => { });
                ChangeRoleShaderToLocal();
                UpdateModifierData(info);
                if (callback != null) callback();
            });
            proxy.LoadInfo();
        }
        /// <summary>
        /// Looks up the "Shoe" part descriptor in the style config. With no descriptor or no
        /// lift-bone file, the callback runs at once with no null check. Otherwise a shoes-info
        /// modifier is built with the lift value and loaded.
        /// </summary>
        public void ModifyShoesInfo(float value,System.Action callback) {
            string PartType = "Shoe";
            RoleStyleConfig config = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleConfig(CharacterStyle);
            RolePartDescriptor? desc = config.QueryPartDescriptor(PartType);
            if (!desc.HasValue || !desc.HasValue || string.IsNullOrEmpty(desc.Value.InfoToLiftShoeBone)) {
                callback();
                return;
            }
            ModifierDataShoesInfo info = new ModifierDataShoesInfo {
                ShoesBoneFileName = desc.Value.InfoToLiftShoeBone,
                LiftValue = value
            };
            
            LoaderShoesInfoProxy proxy = new LoaderShoesInfoProxy(this, info, () =>
            {
                // When shoe bone data was loaded under this modifier's Name, its BS name is stored
                // as the modifier's mesh-delta name before the modifier is recorded.
                var SShoeBoneLoadResult = Data.ShoesBoneDatas.GetData(info.Name);
                if(SShoeBoneLoadResult.HasValue ||SShoeBoneLoadResult.HasValue) {
                    info.MeshDeltaName = SShoeBoneLoadResult.Value.BSName;
                    UnityEngine.Debug.LogFormat(CommonUtility.CommonUtility.ToYellow("shoes bsname : {0} "), info.MeshDeltaName);
                }   
                // The role is unparented and reset to the origin with unit scale while the
                // skeleton and meshes are rebuilt. Afterward it is reparented under this transform
                // with an identity local transform.
                this.AvatarRole.transform.parent = null;
                this.AvatarRole.transform.localPosition = Vector3.zero;
                this.AvatarRole.transform.localRotation = Quaternion.identity;
                this.AvatarRole.transform.localScale = Vector3.one;
                var aniamtor = this.AvatarRole.GetComponent<Animator>();
                if (aniamtor != null)
                {
                    // The Animator's old avatar is detached and destroyed before CreateAnimator
                    // builds a new one for the rebuilt skeleton.
                    var tempAvatar = aniamtor.avatar;
                    aniamtor.avatar = null;
                    if (tempAvatar != null) Object.Destroy(tempAvatar);
                }
                var applySkeleon = new ApplySkeleton(this);
                applySkeleon.Apply(() => { });
                // Here the data is combined after the skeleton is applied and before the body
                // parts. CombinePartsMesh instead combines before detaching the role.
                Data.CombineDatas(CharacterStyle);
                var applyBody = new ApplyBodyParts(this, true, true);
                applyBody.Apply(() => { });
                ChangeRoleShaderToLocal();
                AvatarRole.CreateAnimator();
                this.AvatarRole.transform.parent = this.transform;
                this.AvatarRole.transform.localPosition = Vector3.zero;
                this.AvatarRole.transform.localRotation = Quaternion.identity;
                this.AvatarRole.transform.localScale = Vector3.one;
                UpdateModifierData(info);
                if (callback != null) callback();
            });
            proxy.LoadInfo();
        }


        /// <summary>
        /// Runs the same rebuild sequence as the shoes-info load: detach, drop the avatar, apply
        /// skeleton and body, create the animator, reparent. It does not switch shaders or touch
        /// the modifier list.
        /// </summary>
        void CombinePartsMesh() {
            Data.CombineDatas(CharacterStyle);
            //如果换装的鞋底在设计的时候单独是在模型中设计的话，此处需要注释掉
            this.AvatarRole.transform.parent = null;
            this.AvatarRole.transform.localPosition = Vector3.zero;
            this.AvatarRole.transform.localRotation = Quaternion.identity;
            this.AvatarRole.transform.localScale = Vector3.one;
            var aniamtor = this.AvatarRole.GetComponent<Animator>();
            if (aniamtor != null) {
                var tempAvatar = aniamtor.avatar;
                aniamtor.avatar = null;
                if (tempAvatar != null) Object.Destroy(tempAvatar);
            }
            var applySkeleon = new ApplySkeleton(this);
            applySkeleon.Apply(() => { });
            var applyBody = new ApplyBodyParts(this, true, true);
            applyBody.Apply(() => { });
            AvatarRole.CreateAnimator();

            this.AvatarRole.transform.parent = this.transform;
            this.AvatarRole.transform.localPosition = Vector3.zero;
            this.AvatarRole.transform.localRotation = Quaternion.identity;
            this.AvatarRole.transform.localScale = Vector3.one;
        }

        #region 鞋子相关
       
        public void RemoveShoesRelativeInfo(ref CharacterInfo infos) {
            // An empty name is passed to clear each of the three shoe modifier groups.
            Data.ClearGroupData(MODIFIER_TYPE.ShoesSkeleton,"");
            Data.ClearGroupData(MODIFIER_TYPE.ShoesMeshDelta, "");
            Data.ClearGroupData(MODIFIER_TYPE.ShoesInfo, "");
            // Shoe modifiers of all three types are removed from the caller's info in place. Other
            // modifiers keep their order.
            infos.Modifierdatalist.RemoveAll((IModifierData mod) =>
            {
                return mod.Type == MODIFIER_TYPE.ShoesMeshDelta || mod.Type == MODIFIER_TYPE.ShoesInfo||mod.Type==MODIFIER_TYPE.ShoesSkeleton;
            });
        }
        #endregion


        #region 加载角色数据重组
        /// <summary>
        /// On subscription, modifierConnect walks the serialized ModifierConnect data: it collects
        /// backups and turns body morphs, head morphs and eyebrows into extra resource ids, which
        /// are loaded along with ResIds. The returned CharacterWorker holds namesp and backUpDatas,
        /// which are filled as the callbacks run.
        /// </summary>
        IObservable<object> LoadPartInfos(List<ResId> ResIds, int layer = 0) {
            return UniRx.Observable.CreateSafe<object>(obs =>
            {
                List<string> namesp = new List<string>();
                List<BackUpData> backUpDatas = new List<BackUpData>();
                List<ResId> tresids = new List<ResId>();
                modifierConnect(this.CharacterSerializedata.ModifierConnect, (back) => { backUpDatas.Add(back); },
                    (morph) =>
                    {
                        // The morph is looked up by name. Its file name is kept in tempMorph and
                        // its id queued; a name with no match is only logged, and loading
                        // continues.
                        ResId? r = Data.GetMorphResIdByName(morph.MorphName);

                        if (r.HasValue) {
                            tempMorph = CharactorResInfo.GetFileName(r.Value.GetLocalOrNetGuid());
                            tresids.Add(r.Value);
                        } else
                            Debug.LogError("load Body resource but first modify morph data error==" + morph.ToString());
                    }, (morph) =>
                    {
                        ResId? r = Data.GetMorphResIdByName(morph.MorphName);
                        if (r.HasValue) {
                            tempMorph = CharactorResInfo.GetFileName(r.Value.GetLocalOrNetGuid());
                            tresids.Add(r.Value);
                        } else
                            Debug.LogError("load head resource but first modify morph data error==" + morph.ToString());


                    }, (eye) =>
                    {
                        // Eyebrow ids go through the same steps and are recorded in tempEyebrow.
                        ResId? eRes = Data.GetEyeBrowResIdByName(eye.MorphName);
                        if (eRes.HasValue) {
                            tempEyebrow = CharactorResInfo.GetFileName(eRes.Value.GetLocalOrNetGuid());
                            tresids.Add(eRes.Value);
                        } else
                            Debug.LogError("load head resource but first modify eye height error==" + eye.ToString());

                    });
                // Ids gathered from the connect data are queued ahead of the requested ids.
                tresids.AddRange(ResIds);
                if (tresids == null) {
                    EditorLog.Log("______end and return _layer==" + layer);
                    obs.OnNext(1);
                    obs.OnCompleted();
                    return new CharacterWorker(namesp, backUpDatas);
                }
                HDModuleHandle.ResMgr.LoadResByGuidList(ResId.ResId2List(tresids), CharacterStyle, CharacterLodLevel, (RequestCharacterInfo info) =>
                {
                    var downlist = info.downLoadList;
                    // An empty download list or any entry with an error emits 0 without
                    // completing. Local paths added before the failing entry stay in namesp.
                    if (downlist == null || downlist.Count == 0) {
                        Debug.LogError("the downlist count is 0, check it");
                        obs.OnNext(0);
                        return;
                    }
                    foreach (var item in downlist) {
                        if (!string.IsNullOrEmpty(item.Error)) {
                            Debug.LogError("loading error :" + item.LocalPath);
                            obs.OnNext(0);

                            return;
                        }
                        namesp.Add(item.LocalPath);
                    }
                    // Completes only when every requested id came back. On a count mismatch it
                    // only logs a warning and neither emits nor completes.
                    if (downlist.Count == tresids.Count) {
                        EditorLog.Log("______end and_layer==" + layer);
                        obs.OnNext(1);
                        obs.OnCompleted();
                    }
                    else Debug.LogWarning(string.Format("downlist.Count{0} != tresids.Count{1}", downlist.Count, tresids.Count));
                });
                EditorLog.Log("______start_load" + layer);
                return new CharacterWorker(namesp, backUpDatas);
            });
        }

        /// <summary>
        /// Same download flow as LoadPartInfos, without the modifier-connect ids. Null ResIds emits
        /// 1 and completes at once. A count mismatch is silent here.
        /// </summary>
        IObservable<object> TakeOffPartInfos(List<ResId> ResIds, int layer = 0) {
            return UniRx.Observable.CreateSafe<object>(obs =>
           {

               List<string> namesp = new List<string>();
               List<BackUpData> backUpDatas = new List<BackUpData>();
               if (ResIds == null) {
                   EditorLog.Log("______end and return _layer==" + layer);
                   obs.OnNext(1);
                   obs.OnCompleted();
                   return new CharacterWorker(namesp, backUpDatas);
               }
               HDModuleHandle.ResMgr.LoadResByGuidList(ResId.ResId2List(ResIds), CharacterStyle, CharacterLodLevel, (RequestCharacterInfo info) =>
               {
                   var downlist = info.downLoadList;
                   if (downlist == null || downlist.Count == 0) {
                       Debug.LogError("the downlist count is 0, check it");
                       obs.OnNext(0);
                       return;
                   }
                   foreach (var item in downlist) {
                       if (!string.IsNullOrEmpty(item.Error)) {
                           Debug.LogError("loading error :" + item.LocalPath);
                           obs.OnNext(0);
                           return;
                       }
                       namesp.Add(item.LocalPath);
                   }
                   if (downlist.Count == ResIds.Count) {
                       EditorLog.Log("______end and return "+layer);
                       obs.OnNext(1);
                       obs.OnCompleted();
                   }
               });
               EditorLog.Log("______start_takeoff_" + layer);
               return new CharacterWorker(namesp, backUpDatas);
           });

        }


        /// <summary>
        /// For each name, the first role part whose type equals it, ignoring case, takes its extra
        /// detail info from the loaded body part data, which is keyed by the name as passed in. The
        /// part is written back at the same index even when no loaded data was found.
        /// </summary>
        void UpdatePartExtraInfo(List<string> PartNames) {
            PartNames.ForEach((string pName) =>
            {
                var index = CharacterSerializedata.RoleParts.FindIndex((p) => { return p.type.Equals(pName, StringComparison.OrdinalIgnoreCase); });
                if (index != -1 && index < CharacterSerializedata.RoleParts.Count) {
                    var data = CharacterSerializedata.RoleParts[index];
                    {
                        var local = Data.BodyPartDatas.GetData(pName);
                        if (local.HasValue && local.HasValue) {
                            data.ExtraDetailInfo = local.Value.ExtraDeltialInfo;
                        }
                        CharacterSerializedata.RoleParts[index] = data;
                    }
                }
            });
        }

        /// <summary>
        /// Finds the role part for the style whose PartName matches, ignoring case, and returns its
        /// extra detail info. It returns an empty string when there is no such part.
        /// </summary>
        public string GetRoleShoeDataForModify(string style, string PartName) {
            var shoePart = CharacterSerializedata.QueryRolePart(style, (part) => {
                return part.PartName.Equals(PartName, StringComparison.OrdinalIgnoreCase);
            });
            if (shoePart.HasValue || shoePart.HasValue)
                return shoePart.Value.ExtraDetailInfo;
            else return "";
        }
        #endregion

    }
}

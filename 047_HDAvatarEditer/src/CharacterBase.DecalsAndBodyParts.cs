/*
 * Edit operations for an avatar character: adding and removing decals, setting displacement maps
 * and skin colour, fading the whole role to transparent and back, measuring bounds, working out
 * equipped body-part lists, and collecting material-to-texture tables. The decal, displacement-map
 * and skin-colour methods check IsSupportEdit and resolve a ResId through HDModuleHandle.ResMgr.
 * They then build a modifier record and give it to a loader proxy, whose completion runs an Apply
 * pass before the record is stored. Body-part lists are worked out from AvatarRole.StyleConfig
 * through override rules, leaf expansion and per-physique defaults. Shared state includes the
 * roleMats material cache, Data.DecalDatas and the stored modifier data.
 */
using static HDAvatarEditer.HDAvartarModule;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using System;
using LitJson;
using CommonUtility;
using UniRx;

namespace HDAvatarEditer
{
    public partial class CharacterBase : MonoBehaviour
    {
        protected virtual void SetRolePos(AnimBoneInfo[] BonePos) { }

        /// <summary>
        /// Puts on a decal attached to the body category AttachBodyCate, calling Finished once on
        /// every early exit or failed lookup; on success ModifyDecal invokes it after loading and
        /// applying.
        /// </summary>
        public virtual void ChangeDecal(ResId assetguid, string AttachBodyCate, Action Finished = null)
        {
            if (HDModuleHandle.IsDebugRoleTime)
            {
                HDModuleHandle.ModuleTime.StartRecord("changeDecal");
            }
            if (!IsSupportEdit)
            {
                Debug.LogWarning("the character is not support edit!");
                Finished?.Invoke();
                return;
            }
            // A ResId needs either a net guid or a local resource name; with both empty nothing is
            // looked up.
            if (string.IsNullOrEmpty(assetguid.Netguid) && string.IsNullOrEmpty(assetguid.LocalResName))
            {
                Debug.LogWarning("the hair guid is null");
                Finished?.Invoke();
                return;
            }

            // Decal entries are looked up as XML resources, so the type is forced before querying
            // ResMgr; the same ResId is then used as the dictionary key.
            assetguid.ResType = RESTYPE.XmlFile.ToString();
            ModifierDataDecal decaldata = new ModifierDataDecal();

            // The lookup is filtered by CharacterStyle, so a guid registered only for another
            // style comes back missing and takes the not-found branch.
            var infos = HDModuleHandle.ResMgr.GetResInfoByGuid(new List<ResId>
            {
                assetguid
            }, CharacterStyle);

            if (infos == null ||
                infos.Count == 0 ||
                !infos.ContainsKey(assetguid))
            {
                Debug.Log("在数据库没有找对应的guid，是否是角色资源？？或者是否更新数据库信息。" + assetguid.Netguid);
                Finished?.Invoke();
            }
            else
            {
                // Only one id was requested, so this normally sees a single entry; if several came
                // back, the last one builds decaldata.
                foreach (KeyValuePair<ResId, ResInfo> kv in infos)
                {
                    decaldata = new ModifierDataDecal(kv.Value.Category, kv.Value.ResName,AttachBodyCate);
                }

                // ModifyDecal is asynchronous; Finished runs from its apply callback, not here.
                this.ModifyDecal(decaldata, Finished);

                if (HDModuleHandle.IsDebugRoleTime)
                {
                    HDModuleHandle.ModuleTime.EndRecord("changeDecal");
                }
            }

        }

        /// <summary>
        /// Removes a decal by rebuilding the same modifier record that ChangeDecal would create and
        /// passing it to RefreshDecal, which drops it from the applied list.
        /// </summary>
        public virtual void TakeOffDecal(ResId assetguid, string AttachBodyCate, Action Finished = null)
        {
            if (!IsSupportEdit)
            {
                Debug.LogWarning("the character is not support edit!");
                Finished?.Invoke();
                return;
            }
            if (string.IsNullOrEmpty(assetguid.Netguid) && string.IsNullOrEmpty(assetguid.LocalResName))
            {
                Debug.LogWarning("the decal guid is null");
                Finished?.Invoke();
                return;
            }

            // Same forced XML type as ChangeDecal, so that a ResId given to both resolves to the
            // same record.
            assetguid.ResType = RESTYPE.XmlFile.ToString();

            ModifierDataDecal decaldata = new ModifierDataDecal();

            var infos = HDModuleHandle.ResMgr.GetResInfoByGuid(new List<ResId>
            {
                assetguid
            }, CharacterStyle);

            if (infos == null ||
                infos.Count == 0 ||
                !infos.ContainsKey(assetguid))
            {
                Debug.Log("在数据库没有找对应的guid，是否是角色资源？？或者是否更新数据库信息。" + assetguid.LocalResName);
                Finished?.Invoke();
            }
            else
            {
                // Indexing by assetguid is safe here because the branch above already checked
                // ContainsKey.
                decaldata = new ModifierDataDecal(infos[assetguid].Category, infos[assetguid].ResName,  AttachBodyCate);
                // The decal must already be among the stored modifier data; otherwise there is
                // nothing to take off and Finished is called straight away.
                if (!CheckModifierData(decaldata))
                {
                    Debug.LogWarningFormat(" the TackOffDecal is No Exist In RoleParts ! {0} ", decaldata.DecalTexGuid);
                    Finished?.Invoke();
                    return;
                }

                // Unlike ModifyDecal, RefreshDecal does no loading, because the decal's assets are
                // already on the character.
                RefreshDecal(decaldata, Finished);
            }

        }

        /// <summary>
        /// Loads a displacement map whose LocalResName carries an id and a numeric flag joined by
        /// an underscore. For example, "D01_1" gives DmapId "D01" and isfatty 1, with Weight stored
        /// as the blend value.
        /// </summary>
        public void ChangeDmap(ResId dmapID, Action Finished, float Weight = 0)
        {
            // A name without '_' makes strArray[1] throw IndexOutOfRangeException, and a
            // non-integer second segment makes int.Parse throw FormatException.
            string[] strArray = dmapID.LocalResName.Split(new char[] { '_' });
            int Fatty = int.Parse(strArray[1]);
            ModifierDataDmap modifierData = default(ModifierDataDmap);
            modifierData.DmapId = strArray[0];
            modifierData.value = Weight;
            modifierData.isfatty = Fatty;
            // The proxy owns the rest of the work and calls Finished when loading ends; nothing is
            // applied here.
            LoaderDmapProxy loaderProxy = new LoaderDmapProxy(this, modifierData, Finished);
            loaderProxy.LoadInfo();
        }

        /// <summary>
        /// Loads the decal's assets first; a fresh ApplyDecal pass then re-applies the character's
        /// decals, and only after that is the record stored and Finished raised.
        /// </summary>
        public virtual void ModifyDecal(ModifierDataDecal decaldata, Action Finished = null)
        {
            LoaderDecalProxy loaderProxy = new LoaderDecalProxy(this, decaldata, () =>
            {
                ApplyDecal applyDecal = new ApplyDecal(this);
                applyDecal.Apply(() =>
                {
                    // Recording the modifier after Apply means a failed or unfinished apply leaves
                    // no stored record for this decal.
                    UpdateModifierData(decaldata);
                    Finished?.Invoke();
                });
            });

            loaderProxy.LoadInfo();
        }

        /// <summary>
        /// Removes one applied decal. It finds it in Data.DecalDatas by Name, marks it taken off,
        /// writes that state back to the character, re-applies the remaining decals and then drops
        /// both the modifier record and the stored entry.
        /// </summary>
        protected virtual void RefreshDecal(ModifierDataDecal decaldata, Action Finished = null)
        {
            // Works on a copy of the list so that the index search is not affected by RemoveData
            // further down.
            var LoadedDecalDatas = new List<LoadedDecalData?>(Data.DecalDatas.Datas);
            int index = LoadedDecalDatas.FindIndex((r) => r.Value.Name == decaldata.Name);
            if (index == -1)
            {
                Debug.LogWarningFormat(" the decalData is No Exist In ApplyList ! {0} ", decaldata.DecalTexGuid);
                Finished?.Invoke();
                return;
            }

            // The found entry is changed and saved before re-applying, so the apply pass sees the
            // taken-off state.
            var removeData = LoadedDecalDatas[index].Value;
            removeData.TakeOffDecalData();
            removeData.SaveToCharacterData(this);

            // Removal of the records only happens if a decal apply instance already exists;
            // without one, the data stays stored, yet Finished is still called below.
            var instance = GetApplyInst(ApplyType.Decal);
            if (instance != null)
            {
                ApplyDecal apply = (ApplyDecal)instance;
                apply.Apply(() => { });
                RemoveModifierData(decaldata);
                Data.DecalDatas.RemoveData(removeData);
            }

            Finished?.Invoke();
        }

        public virtual void ChangeAge(float age) { }

        /// <summary>
        /// Sets a skin-colour texture with a tint colour and strength. A net-guid-only ResId is
        /// first turned into a local resource name, because the modifier record is keyed by that
        /// local name.
        /// </summary>
        public virtual void SetSkinColorTex(ResId id, float modDegree, Color modCol,
            Action Finished = null)
        {
            if (!IsSupportEdit)
            {
                Debug.LogWarning("the character is not support edit!");
                Finished?.Invoke();
                return;
            }
            if (string.IsNullOrEmpty(id.Netguid) && string.IsNullOrEmpty(id.LocalResName))
            {
                Debug.LogWarning("the hair guid is null");
                Finished?.Invoke();
                return;
            }

            // The net guid must be known to ResMgr for CharacterStyle, since the returned
            // dictionary is indexed directly by it.
            if (string.IsNullOrEmpty(id.LocalResName))
            {
                List<string> Netguids = new List<string>();
                Netguids.Add(id.Netguid);
                Dictionary<string,string> LocalNames = HDModuleHandle.ResMgr.GetLocalNameByNetguids(CharacterStyle, Netguids);
                id.LocalResName = LocalNames[id.Netguid];
            }
            ModifierDataSkinColor SkinColordata = new ModifierDataSkinColor();
            SkinColordata.modTexGuid = id.LocalResName;
            SkinColordata.modDegree = modDegree;
            SkinColordata.modCol = modCol;
            // The darken flag is derived purely from whether the local resource name contains
            // "Hei".
            SkinColordata.isDarken = id.LocalResName.Contains("Hei") ? true : false;

            // Once loading completes, an ApplySkinColor pass runs. The record is then stored and
            // Finished is raised right after Apply is called, not from Apply's own callback as in
            // ModifyDecal.
            LoaderSkinColorProxy loaderProxy = new LoaderSkinColorProxy(this, SkinColordata, () =>
            {
                ApplySkinColor applySkinColor = new ApplySkinColor(this);
                applySkinColor.Apply(() => { });

                this.UpdateModifierData(SkinColordata);
                Finished?.Invoke();
            });

            loaderProxy.LoadInfo();
        }

        /// <summary>
        /// Returns per-name bounding-box data from a CalculateAABB component, which is created on
        /// first use and reused after that.
        /// </summary>
        public void GetAABB(out Dictionary<string, AABBINFO> infos, float initInterval = -1)
        {
            if (HDModuleHandle.IsDebugRoleTime)
            {
                HDModuleHandle.ModuleTime.StartRecord("getAABB");
            }
            CalculateAABB cacluateAABB = gameObject.GetComponent<CalculateAABB>();
            if (cacluateAABB == null)
            {
                cacluateAABB = gameObject.AddComponent<CalculateAABB>();
                // Init runs only when the component is first added, so initInterval from later
                // calls only reaches GetAABBInfo.
                cacluateAABB.Init(this, initInterval);
            }
            cacluateAABB.GetAABBInfo(out infos, initInterval);
            if (HDModuleHandle.IsDebugRoleTime)
            {
                HDModuleHandle.ModuleTime.EndRecord("getAABB");
            }
        }

        public string GetRolePhysique()
        {
            return RolePhysique;
        }

        /// <summary>
        /// Replaces every material slot of every child SkinnedMeshRenderer with a copy of the
        /// transparent template, keeping each slot's colour texture. It returns false only when no
        /// template is given.
        /// </summary>
        private bool SetRoleTransparentMatRemainMainTex(Material mat)
        {
            if (mat == null) return false;

            SkinnedMeshRenderer[] smrs = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer smr in smrs)
            {
                // The new array matches the slot count, so each original slot gets exactly one
                // transparent copy in the same position.
                Material[] mats = new Material[smr.materials.Length];
                for (int i = 0; i < smr.materials.Length; i++)
                {
                    Material tMat = Instantiate(mat);
                    tMat.name = "T_" + smr.materials[i].name;
                    // The texture is taken from _MainTex if present, otherwise from _Diffuse; if
                    // the material has neither, the copy gets a null _MainTex.
                    Texture tex = null;
                    if (smr.materials[i].HasProperty("_MainTex"))
                        tex = smr.materials[i].GetTexture("_MainTex");
                    else if (smr.materials[i].HasProperty("_Diffuse"))
                        tex = smr.materials[i].GetTexture("_Diffuse");
                    tMat.SetTexture("_MainTex", tex);
                    mats[i] = tMat;
                }

                // The previous shared materials are captured before assignment, so transparent
                // copies from an earlier fade can be destroyed rather than left behind.
                Material[] oldMats = smr.sharedMaterials;
                smr.materials = mats;
                DestroyTransparentCopies(oldMats);
            }

            return true;
        }

        /// <summary>
        /// Destroys the see-through copies among a renderer's replaced materials.
        /// </summary>
        private static void DestroyTransparentCopies(Material[] oldMats)
        {
            foreach (Material oldMat in oldMats)
            {
                // Matching on shader name means only materials made from the transparent template
                // are destroyed; the originals held in roleMats are left alone.
                if (oldMat != null && oldMat.shader.name == "Unlit/TestTransparent")
                    Destroy(oldMat);
            }
        }

        /// <summary>
        /// Pushes one alpha value into the _TransVal property of every material on every child
        /// skinned renderer; materials without that property are passed over by SetFloat.
        /// </summary>
        private void SetTMatAlpha(float alpha)
        {
            SkinnedMeshRenderer[] smrs = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer smr in smrs)
            {
                Material[] mats = smr.materials;
                foreach (Material mat in mats)
                    mat.SetFloat("_TransVal", alpha);
            }
        }

        /// <summary>
        /// Fades the role. Any alpha below 1 swaps in transparent materials and sets their alpha,
        /// while 1 restores the cached originals. Renderers are matched to their saved materials by
        /// GameObject name, so renderers sharing a name share one cache entry.
        /// </summary>
        public void SetRoleAlpha(float alpha)
        {
            // Clamping sends out-of-range input to the nearest branch: 1.4 becomes 1 and restores
            // the originals, while -0.2 becomes 0 and makes the role fully transparent.
            alpha = Mathf.Clamp01(alpha);

            SkinnedMeshRenderer[] smrs = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();

            if (alpha < 1)
            {
                //替换材质为透明材质
                Material mat = new Material(Shader.Find("Unlit/TestTransparent"));
                if (mat == null)
                {
                    Debug.Log("Cannot find transparent shader");
                    return;
                }

                // Originals are cached only the first time a renderer name is seen, so repeated
                // fades keep the pre-fade materials rather than caching transparent copies.
                foreach (SkinnedMeshRenderer smr in smrs)
                {
                    Material[] mats = smr.materials;
                    if (mats.Length == 0 || mats[0].shader.name.Equals("TestTransparent"))
                    {
                        continue;
                    }
                    if (!roleMats.ContainsKey(smr.gameObject.name))
                        roleMats.Add(smr.gameObject.name, mats);
                }

                // Entries whose object can no longer be found by GameObject.Find are dropped, so
                // the cache does not keep materials for removed parts.
                var tmpList = new List<string>();
                foreach (var kv in roleMats)
                {
                    if (GameObject.Find(kv.Key) == null)
                    {
                        tmpList.Add(kv.Key);
                        continue;
                    }
                }

                foreach (var str in tmpList)
                {
                    roleMats.Remove(str);
                }


                // Materials are only swapped when at least one part asks for an alpha replacement.
                // In every case _TransVal is still set on whatever materials are present.
                GameObject[] objs = AvatarRole.QueryParts((desc) => { return desc.isNeedReplaceAlphaMaterial; });
                if (objs.Length > 0)
                {
                    //替换材质为透明材质
                    if (!SetRoleTransparentMatRemainMainTex(mat))
                    {
                        Debug.Log("Set role transparent mat fail");
                        return;
                    }
                }

                // Runs after the swap so the newly created copies receive the alpha.
                SetTMatAlpha(alpha);
                // Only a template for the copies above.
                Destroy(mat);
            }
            else
            {
                // With nothing cached there is nothing to restore. roleMats is not cleared after
                // restoring, so a later fade reuses the same originals.
                if (roleMats.Count == 0)
                {
                    return;
                }
                // 转回原来的材质
                foreach (SkinnedMeshRenderer smr in smrs)
                {
                    // Only renderers whose name was cached are restored; the transparent copies
                    // they held are then destroyed.
                    if (roleMats.ContainsKey(smr.gameObject.name))
                    {
                        Material[] oldMats = smr.sharedMaterials;
                        smr.materials = roleMats[smr.gameObject.name];
                        DestroyTransparentCopies(oldMats);
                    }
                }
            }
        }


        /// <summary>
        /// Merges newly equipped parts into an existing part list. Each input replaces the parts it
        /// overrides, along with their sub-parts; any leaf slot left uncovered is then filled with
        /// its default for this physique, and finally the inputs' relative parts are added if their
        /// type is still absent.
        /// </summary>
        protected RolePartInfo[] ApplyInputResult(RolePartInfo[] Origin, RolePartInfo[] Input)
        {
            List<RolePartInfo> ResultPart = new List<RolePartInfo>();
            ResultPart.AddRange(Origin);
            // Inputs are applied in order, so a later input can remove an earlier one if it
            // overrides that type.
            foreach (var part in Input) {
                RolePartInfo ars = part;
                List<string> PartToOverride = new List<string>();
                List<string> SubPartOfPart = new List<string>();
                // A part with no descriptor overrides only its own type. For example, suppose X's
                // descriptor lists OverrideParts [A] and A's sub-parts are [A1, A2], which do not
                // include X. Then A, A1 and A2 are all removed before X is added.
                RolePartDescriptor? PartDesc = AvatarRole.StyleConfig.QueryPartDescriptor(ars.type);
                if (PartDesc.HasValue)
                {
                    if (PartDesc.HasValue) {
                        PartToOverride.AddRange(PartDesc.Value.OverrideParts);
                    }
                }
                else
                {
                    PartToOverride.Add(ars.type);
                }
                // Sub-parts are gathered only when the input is not itself one of them, so
                // equipping a sub-part does not remove its siblings.
                foreach (var item in PartToOverride) {
                    List<string> names = AvatarRole.StyleConfig.QuerySubParNames(item);
                    if (names == null) continue;
                    if (!names.Contains(ars.type))
                        SubPartOfPart.AddRange(names);
                }

                ResultPart.RemoveAll((r) => {
                    return PartToOverride.Contains(r.type);
                });

                if (SubPartOfPart != null) {
                    ResultPart.RemoveAll((r) =>
                    {
                        return SubPartOfPart.Contains(r.type);
                    });
                }
                ResultPart.Add(ars);
            }

            // After overrides, the remaining parts are expanded to leaf slots; every leaf not
            // covered gets a default part chosen by the role's physique.
            string[] BodyPartsNames = CalcExpanedLeaf(ResultPart.ToArray());
            RolePartDescriptor[] UnEquipLeafPart = AvatarRole.StyleConfig.AllLeafPartDescriptor;
            foreach (var leafpart in UnEquipLeafPart)
            {
                if (BodyPartsNames.Contains(leafpart.PartName)) continue;

                RolePartInfo OriginDefaultPart = new RolePartInfo();
                OriginDefaultPart.type = leafpart.PartName;
                List<DefaultPartInfo> defaultPartList = new List<DefaultPartInfo>();
                if (leafpart.DefaultPartNames != null)
                    defaultPartList.AddRange(leafpart.DefaultPartNames);
                // The default is the first DefaultPartInfo whose RoleType equals
                // GetRolePhysique().
                OriginDefaultPart.RolepartPath = defaultPartList.Find(part => { return part.RoleType == GetRolePhysique(); }).DefaultpartName;
                ResultPart.Add(OriginDefaultPart);
            }

            // CalcRelativeParts also returns an input part itself whenever it has relative parts.
            // Such entries are skipped below because their type is already in the result.
            RolePartInfo[] RelativeParts = CalcRelativeParts(Input.ToArray());


            // Types containing "UnEquip" are left out of the comparison, so a relative part can
            // still be added next to an unequipped placeholder of the same type.
            var RelativePartsNames = ResultPart.Where((r) => { return !r.type.Contains("UnEquip"); }).Select((r) => { return r.type; }).ToList();
            foreach (var item in RelativeParts) {
                if (RelativePartsNames.Contains(item.type)) continue;
                ResultPart.Add(item);
            }

            return ResultPart.ToArray();
        }

        /// <summary>
        /// Removes parts that match a takeoff entry on both type and RoleLayer, then refills
        /// uncovered leaf slots with physique defaults, just as ApplyInputResult does.
        /// </summary>
        protected RolePartInfo[] ApplyTakeoffResult(RolePartInfo[] Origin, RolePartInfo[] takeoff) {
            List<RolePartInfo> ResultPart = new List<RolePartInfo>();
            ResultPart.AddRange(Origin);
            // Both fields must match, so the same type on a different layer stays equipped.
            ResultPart.RemoveAll((r) => {
                return takeoff.ToList().Exists((p) =>
                {
                    return p.type == r.type && r.RoleLayer == p.RoleLayer;
                });
            });

            string[] BodyPartsNames = CalcExpanedLeaf(ResultPart.ToArray());
            RolePartDescriptor[] UnEquipLeafPart = AvatarRole.StyleConfig.AllLeafPartDescriptor;
            foreach (var leafpart in UnEquipLeafPart)
            {
                if (BodyPartsNames.Contains(leafpart.PartName)) continue;
                RolePartInfo OriginDefaultPart = new RolePartInfo();
                OriginDefaultPart.type = leafpart.PartName;
                List<DefaultPartInfo> defaultPartList = new List<DefaultPartInfo>();
                if (leafpart.DefaultPartNames != null)
                    defaultPartList.AddRange(leafpart.DefaultPartNames);
                OriginDefaultPart.RolepartPath = defaultPartList.Find((part) => {
                    return part.RoleType == GetRolePhysique().ToString();
                }).DefaultpartName;
                ResultPart.Add(OriginDefaultPart);
            }

            return ResultPart.ToArray();
        }

        /// <summary>
        /// Expands each part type to its leaf slots and returns their union, in first-seen order
        /// and without duplicates.
        /// </summary>
        protected string[] CalcExpanedLeaf(RolePartInfo[] BodyParts)
        {
            List<string> leaves = new List<string>();
            foreach (RolePartInfo ars in BodyParts)
            {
                string[] tmp = AvatarRole.StyleConfig.ExpandPartToLeaf(ars.type);

                foreach (string t in tmp)
                {
                    if (leaves.Contains(t))
                    {
                        continue;
                    }
                    leaves.Add(t);
                }
            }

            return leaves.ToArray();
        }

        /// <summary>
        /// Builds the list of each part that has relative parts, followed by a default-path entry
        /// for each of those relatives. Parts whose relatives query returns null add nothing.
        /// </summary>
        protected RolePartInfo[] CalcRelativeParts(RolePartInfo[] BodyParts)
        {
            List<RolePartInfo> arsList = new List<RolePartInfo>();
            foreach (RolePartInfo ars in BodyParts)
            {
                RolePartDescriptor[] parts = AvatarRole.StyleConfig.GetRelativeParts(ars.type);
                if (parts == null)
                {
                    continue;
                }

                // The source part is listed once, ahead of its relatives.
                if (!arsList.Contains(ars)) arsList.Add(ars);
                foreach (RolePartDescriptor part in parts)
                {
                    RolePartInfo tmparr = new RolePartInfo();
                    tmparr.type = part.PartName;
                    // The relative's path is the first default for CharacterInfo.GetRoleType(), or
                    // null if none matches or DefaultPartNames is null.
                    string relativePart = part.DefaultPartNames?.Where((r) => { return r.RoleType == CharacterInfo.GetRoleType();}).Select((p) => { return p.DefaultpartName; }).ToList().FirstOrDefault();
                    tmparr.RolepartPath = relativePart;
                    if (arsList.Contains(tmparr))
                    {
                        continue;
                    }

                    arsList.Add(tmparr);
                }
            }

            return arsList.ToArray();
        }

        /// <summary>
        /// Loads the given parts and, once the load observable emits, merges the meshes, switches
        /// the role's shaders to local ones and calls finished. Each early exit calls finished
        /// straight away.
        /// </summary>
        public void ChangeBodyParts(ResId[] bodyids, Action finished = null, int layer = 0)
        {
            if (!IsSupportEdit)
            {
                Debug.LogWarning("the character is not support edit!");
                finished?.Invoke();
                return;
            }
            if (bodyids == null || bodyids.Length == 0)
            {
                Debug.Log("bodyparts is null!");
                finished?.Invoke();
                return;
            }

            // The follow-up work sits in the subscription, so it runs once per emitted value and
            // only after loading.
            LoadPartInfos(bodyids.ToList(), 0).Subscribe((o) =>
                {
                    CombinePartsMesh();
                    ChangeRoleShaderToLocal();
                    finished?.Invoke();
                });
        }

        /// <summary>
        /// Mirrors ChangeBodyParts for removal: it unloads the parts, re-merges the meshes and
        /// calls finished, without the shader switch.
        /// </summary>
        public void TakeOffBodyParts(ResId[] TakeOffIds, Action finished = null, int layer = 0) {
            if (!IsSupportEdit || TakeOffIds == null || TakeOffIds.Length == 0) {
                Debug.LogWarning("the character is not support edit or bodyid is error Please check them!!");
                finished?.Invoke();
                return;
            }
            if (TakeOffIds == null || TakeOffIds.Length == 0)
            {
                Debug.Log("TakeOffIds is null!");
                finished?.Invoke();
                return;
            }
            TakeOffPartInfos(TakeOffIds.ToList(), 0).Subscribe((o) =>
            {
                CombinePartsMesh();
                finished?.Invoke();
            });
        }

        /// <summary>
        /// Builds, for each configured skin material on parts that accept skin materials, a table
        /// from shader texture properties to the skin texture resource names for the current
        /// physique. Entries are deduplicated by material bundle name.
        /// </summary>
        protected List<MatRelativeTex?> GetSkinMatAndTexInfo(string style,string type)
        {
            List<MatRelativeTex?> MatRelativeInfos = new List<MatRelativeTex?>();
            var BodyParts = AvatarRole.StyleConfig.AllPartDescriptor;
            foreach (var item in BodyParts)
            {
                if (!item.isAcceptSkinMat) continue;

                string PartName = item.PartName;
                GameObject PartInst = AvatarRole.GetSkinModelByType(item.PartName);
                if (PartInst == null) continue;
                // The renderer is read from the part's root object, so the model must carry its
                // SkinnedMeshRenderer directly.
                Material[] SkinMats = PartInst.GetComponent<SkinnedMeshRenderer>().sharedMaterials;
                string roleType = RolePhysique.ToString();
                // Skin material settings are chosen by an exact ordinal match on the physique
                // string.
                var massinfo = item.QuerySkinMatInfo((matinfo) => { return matinfo.RoleType.Equals(roleType, StringComparison.Ordinal); });
                if(!massinfo.HasValue || massinfo.Value.Skinmats == null) continue;
                foreach (var skinmat in SkinMats)
                {
                    if (skinmat == null) continue;
                    foreach (var matinfo in massinfo.Value.Skinmats)
                    {
                        var matname = skinmat.name;
                        // Material names are compared ignoring case, so "Skin_Body" matches a
                        // configured "skin_body".
                        if (matname.Equals(matinfo.SkinMat, StringComparison.OrdinalIgnoreCase))
                        {
                            MatRelativeTex RelativeInfo = new MatRelativeTex();
                            RelativeInfo.PropertiesToTex = new List<KeyValuePair<string, string>>();
                            var shadername = skinmat.shader.name;
                            var listPro = HDModuleHandle.ResMgr.GetShaderProptery(style,shadername);
                            foreach (var pro in listPro)
                            {
                                if (skinmat.HasProperty(pro))
                                {
                                    if (skinmat.GetTexture(pro) == null) continue;
                                    // The bundle name gets ".assetbundle" appended. Matname is
                                    // only set once a property with a texture is found, so
                                    // materials without any textured property are left out.
                                    RelativeInfo.Matname = skinmat.name + ".assetbundle";
                                    var TexName = CharacterInfo.GetSkinTexResNameByShaderProperty(roleType,matinfo.TexCombineName, pro);
                                    // Each shader property is recorded only once per material,
                                    // even when several matching entries would produce it again.
                                    int index = RelativeInfo.PropertiesToTex.FindIndex((tex) => { return tex.Key.Equals(pro, StringComparison.Ordinal); });
                                    if(index == -1)
                                        RelativeInfo.PropertiesToTex.Add(new KeyValuePair<string, string>(pro, TexName));
                                }
                            }

                            if (CommonUtility.CommonUtility.IsNullOrEmpty(RelativeInfo.Matname) || RelativeInfo.PropertiesToTex.Count <= 0) continue;

                            // A material seen on several parts is listed only once, by its bundle
                            // name.
                            if (!MatRelativeInfos.Exists((m) => m.Value.Matname.Equals(RelativeInfo.Matname, StringComparison.Ordinal)))
                                MatRelativeInfos.Add(RelativeInfo);
                        }
                    }
                }
            }

            return MatRelativeInfos;
        }

        /// <summary>
        /// Builds property-to-texture tables for the cloth materials on parts that accept cloth,
        /// using the "Cloth" shader configuration. Skin materials and shaders missing from the
        /// configuration are skipped.
        /// </summary>
        protected List<MatRelativeTex?> GetClothMatAndTexInfo(string style)
        {
            List<MatRelativeTex?> MatRelativeInfos = new List<MatRelativeTex?>();

            List<string> ShaderNames = new List<string>();
            Dictionary<string, List<string>> shadercfgInfos = HDModuleHandle.ResMgr.GetShaderInfos(style, "Cloth");

            List<RolePartObj> BodyParts = new List<RolePartObj>();
            AvatarRoleInfo roleInfo = AvatarRole.RoleInfo;
            // With no RoleInfo, no parts are gathered and an empty list comes back.
            if(roleInfo != null)
            {
                foreach (var part in AvatarRole.ModelsInBody)
                {
                    var PartName = part.PartName;
                    var PartDesc = AvatarRole.StyleConfig.QueryPartDescriptor(PartName);
                    if (!PartDesc.HasValue || !PartDesc.Value.isAcceptCloth)
                    {
                        Debug.LogWarning(string.Format(" bodypart desc :{0} is null or part is not accept cloth", part.PartName)); 
                        continue;
                    }
                    BodyParts.Add(part);
                }
            }

            foreach (var hMainPartInBody in BodyParts)
            {
                if (hMainPartInBody.model == null) continue;

                GameObject hMainPart = hMainPartInBody.model;
                var partName = hMainPart.name;

                // Only the first skinned renderer under the part is inspected.
                SkinnedMeshRenderer hSkin = hMainPart.GetComponentInChildren<SkinnedMeshRenderer>();
                if (hSkin == null) continue;
                Material[] clothMaterials = hSkin.sharedMaterials;
                for (int j = 0; j < clothMaterials.Length; j++)
                {
                    if (clothMaterials[j] == null)
                        continue;

                    // 材质信息
                    string matName = clothMaterials[j].name;
                    // Skin materials are handled by GetSkinMatAndTexInfo, so they are left out
                    // here to avoid listing them twice.
                    if (IsSkinMat(AvatarRole.StyleConfig, matName, hMainPartInBody.PartName))
                        continue;

                    // shader名字
                    Shader shader = clothMaterials[j].shader;
                    // 配置里没材质配置
                    if (!shadercfgInfos.ContainsKey(shader.name))
                    {
                        Debug.Log(string.Format("当前shader：{0} shader配置表中并没有录入进去，请检查是否需要录入", shader.name));
                        continue;
                    }
                    MatRelativeTex RelativeInfo = new MatRelativeTex();
                    RelativeInfo.PropertiesToTex = new List<KeyValuePair<string, string>>();
                    // 如果材质是配置表的对应项
                    List<string> shaderPropertyPair = shadercfgInfos[shader.name];
                    for (int i = 0; i < shaderPropertyPair.Count; i ++)
                    {
                        if (!clothMaterials[j].HasProperty(shaderPropertyPair[i]))
                            continue;

                        // 材质对应的贴图名字
                        if (clothMaterials[j].GetTexture(shaderPropertyPair[i]) == null)
                            continue;

                        // Texture names depend on the part object's name, the material slot index
                        // j and the property, so identical materials in different slots get
                        // different names.
                        string texName = CharacterInfo.GetClothTexResNameByShaderProperty(partName, j, shaderPropertyPair[i]);

                        // 材质包含
                        RelativeInfo.Matname = matName;

                        RelativeInfo.PropertiesToTex.Add(new KeyValuePair<string, string>(shaderPropertyPair[i], texName));
                    }


                    // Unlike the skin table, Matname here is the plain material name, and entries
                    // are not deduplicated.
                    if (CommonUtility.CommonUtility.IsNullOrEmpty(RelativeInfo.Matname) || RelativeInfo.PropertiesToTex.Count <= 0) continue;

                    MatRelativeInfos.Add(RelativeInfo);
                }
            }

            return MatRelativeInfos;
        }

        /// <summary>
        /// Collects, from every skinned renderer under the root bone, the textured shader
        /// properties whose texture belongs to the role's resource list.
        /// </summary>
        protected List<MatRelativeTex?> GetSlotsMatAndTexInfo(List<ResId> allResIdInRole, string style)
        {
            List<MatRelativeTex?> MatRelativeInfos = new List<MatRelativeTex?>();
            Transform root = AvatarRole.RootBone;
            SkinnedMeshRenderer[] hskins = root.GetComponentsInChildren<SkinnedMeshRenderer>(); //头部和附着物材质自定义
            foreach (SkinnedMeshRenderer skin in hskins)
            {
                Material[] tempMatList = skin.sharedMaterials;
                foreach (Material tempMat in tempMatList)
                {
                    if (tempMat == null) continue;
                    MatRelativeTex RelativeInfo = new MatRelativeTex();
                    RelativeInfo.PropertiesToTex = new List<KeyValuePair<string, string>>();
                    var shadername = tempMat.shader.name;
                    var PerproList = HDModuleHandle.ResMgr.GetShaderProptery(style, shadername);
                    foreach (var pro in PerproList)
                    {
                        if (tempMat.HasProperty(pro))
                        {
                            var tempTex = tempMat.GetTexture(pro);
                            if (tempTex == null)
                            {
                                continue;
                            }

                            // The resource id is the texture name plus ".assetbundle", for example
                            // "abc" becomes "abc.assetbundle", and it is matched with ResId.Equal.
                            var id = tempTex.name + ".assetbundle";
                            // Textures that are not among the role's resources are ignored, so a
                            // material that uses only such textures is dropped by the check below.
                            if (!allResIdInRole.Exists((tex) => tex.Equal(id)))
                            {
                                continue;
                            }
                            
                            RelativeInfo.Matname = tempMat.name;
                            RelativeInfo.PropertiesToTex.Add(new KeyValuePair<string, string>(pro, id));
                        }
                    }

                    if (CommonUtility.CommonUtility.IsNullOrEmpty(RelativeInfo.Matname) || RelativeInfo.PropertiesToTex.Count <= 0) continue;

                    MatRelativeInfos.Add(RelativeInfo);
                }


            }

            return MatRelativeInfos;
        }
    }
}

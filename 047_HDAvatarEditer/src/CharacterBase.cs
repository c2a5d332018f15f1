/*
 * Edits an avatar character and saves it to disk. Slot items, hair, hair accessories and beards
 * are worn and removed, and props are attached to named bones. Every wear or remove call checks
 * the edit flag and the resource id, then resolves the id through the resource manager for the
 * current style into a modifier record. Wear calls hand that record to a loader proxy, whose
 * callback applies the item and records the modifier. Remove calls confirm the modifier is
 * present, undo it through the registered apply instance and drop it. SaveRole sets style and
 * name, gathers material, colour and resource details through SetAllRoleResInfo, then serializes
 * the role.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonUtility;
using static HDAvatarEditer.HDAvartarModule;
using UnityEngine;

namespace HDAvatarEditer
{
    public partial class CharacterBase : MonoBehaviour
    {
        public TYPE_ROLE roleType;

        /// <summary>
        /// Reads roleShape from the serialized data. SetAllRoleResInfo passes that same value to
        /// GetSkinMatAndTexInfo when it gathers skin materials.
        /// </summary>
        public string RolePhysique { get { return CharacterSerializedata.roleShape; } }
        public RetargetAvatar AvatarRole { get; set; }
        /// <summary>
        /// SaveRole assigns this style, and it is the style passed to every resource lookup and
        /// modifier resource collection in this class. Until it is assigned, lookups use whatever
        /// value it already holds.
        /// </summary>
        public string CharacterStyle { get; protected set; }
        public int CharacterLodLevel { get; protected set; }

        /// <summary>
        /// Gates every wear and remove method. When false, each of them logs a warning, calls its
        /// callback and changes nothing.
        /// </summary>
        public bool IsSupportEdit { get; set; }

        /// <summary>
        /// Empty by default; a subclass overrides it to react once role info has been loaded.
        /// </summary>
        protected virtual void OnLoadRoleInfoFinished(AvatarRoleInfo info, CharacterInfo Cinfo)
        {
        }

        /// <summary>
        /// Empty by default; a subclass overrides it to react once the retargeted avatar has been
        /// created.
        /// </summary>
        protected virtual void CreateAvatarRoleFinished(RetargetAvatar avatarrole)
        {
        }

        /// <summary>
        /// The style and name are stored before SetAllRoleResInfo runs, because resource collection
        /// and material gathering read CharacterStyle. The role file is written next, then the
        /// optional tag file. Example: path "roles/hero.role" with tags "a,b" stores RoleName
        /// "hero" and writes hero.tag holding the lines "a" and "b".
        /// </summary>
        public virtual void SaveRole(string style, string path,string prePic, string tags)
        {
            // Both style and path are required. An empty value in either returns before any
            // serialized data is touched, so nothing is written.
            if (string.IsNullOrEmpty(style) || String.IsNullOrEmpty(path))
            {
                Debug.LogWarningFormat("传入的参数中有空值 请检查！ ");
                return;
            }
            CharacterSerializedata.roleStyle = String.IsNullOrEmpty(style) ? "Realistic" : style;
            CharacterStyle = style;
            // Only the file name without directory or extension is kept: "C:/roles/hero.json"
            // gives "hero".
            string RoleName = Path.GetFileNameWithoutExtension(path);
            CharacterSerializedata.RoleName = RoleName ?? "";

            SetAllRoleResInfo();
    
            // The serialized data is written only after SetAllRoleResInfo has refreshed its
            // colour, material and resource lists, so the file reflects the current avatar.
            CharacterSerializedata.SerializeCharacterData(path);
            if (!String.IsNullOrEmpty(tags))
            {
                // The tag file sits beside the role file with ".tag" in place of its extension.
                // ChangeExtension swaps only the final extension, or appends one when there is
                // none.
                var tagsPath = Path.ChangeExtension(Path.GetFullPath(path), ".tag");
                // FileMode.Create truncates an existing tag file, so tags from an earlier save are
                // replaced rather than appended to.
                FileStream fs = new FileStream(tagsPath, FileMode.Create, FileAccess.ReadWrite);
                StreamWriter wr = new StreamWriter(fs);
                if (!String.IsNullOrEmpty(tags))
                {
                    // Split keeps empty entries and surrounding spaces: "a,,b " writes three
                    // lines, "a", an empty line and "b ".
                    var taglist = tags.Split(new char[] {','}).ToList();
                    foreach (var tagitem in taglist)
                    {
                        wr.WriteLine(tagitem);
                    }
                }
                // Closing the writer flushes buffered text and closes the underlying FileStream as
                // well.
                wr.Close();
                wr.Dispose();
                wr = null;
            }
      
        }



        /// <summary>
        /// 设置当前角色的所有信息
        /// </summary>
        public void SetAllRoleResInfo()
        {
            // Every later step writes into CharacterSerializedata, so the method logs and leaves
            // nothing changed when it is null.
            if (CharacterSerializedata == null)
            {
               
                Debug.Log("CharacterSerializedata is null,so cannot save");
                return;
            }
            Dictionary<ResId, ResInfo> allReses = new Dictionary<ResId, ResInfo>();
            List<string> allstring = new List<string>();
            allstring.Add(CharacterSerializedata.SkeltonGuid);
            // Single-value modifiers at or below float.Epsilon are removed from the live list, so
            // zero or negative settings are not saved. Example: a value of 0 is dropped and 0.5 is
            // kept. The removal persists after the save.
            CharacterSerializedata.Modifierdatalist.RemoveAll(m => m.isSingleValue() && m.GetValue() <= float.Epsilon);
            foreach (var m in CharacterSerializedata.Modifierdatalist)
            {
                // Each modifier reports the resources it depends on for the current style; a null
                // or empty result adds nothing.
                var reslist = m.CollectResources(CharacterStyle, CharacterSerializedata);
                if (reslist != null && reslist.Count > 0)
                {
          
                    foreach (var reid in reslist)
                    {
                        allstring.Add(reid.LocalResName);
                    }
                }
               
            }

            // Role parts with an empty path are skipped so blank entries are not collected.
            foreach (var item in CharacterSerializedata.RoleParts)
            {
       
                if (string.IsNullOrEmpty(item.RolepartPath))
                {
            
                    continue;
                }
                allstring.Add(item.RolepartPath);
            }
            // Writes per-part area colour JSON into the RoleParts entries before the material
            // lists and resource list are rebuilt.
            SaveRoleAreaColorInfos();
            // Both material lists are emptied before being refilled, so repeated saves replace
            // their contents instead of accumulating duplicates.
            if (CharacterSerializedata.ClothMatRelatives.Count != 0)
                CharacterSerializedata.ClothMatRelatives.Clear();
            CharacterSerializedata.ClothMatRelatives.AddRange(GetClothMatAndTexInfo(CharacterStyle));
            if (CharacterSerializedata.SkinMatRelatives.Count != 0)
                CharacterSerializedata.SkinMatRelatives.Clear();
            // Skin materials depend on both the style and the body shape, whereas cloth materials
            // use the style alone.
            var SkinMatlist = GetSkinMatAndTexInfo(CharacterStyle, CharacterSerializedata.roleShape);
            CharacterSerializedata.SkinMatRelatives.AddRange(SkinMatlist);
            // Replaced with the loader infos filtered down to the resources this role references.
            CharacterSerializedata.ResInfoList = GetAllResInfoInRole();
        
        }

        /// <summary>
        /// For each body model that accepts area colouring, walks the material slots of its first
        /// SkinnedMeshRenderer. For every non-skin material with a _MainTex texture, it builds a
        /// MatColorInfo from the material, texture name, mask texture name, area ids and mask info.
        /// The accumulated list for that part is stored as JSON in the matching RoleParts entry.
        /// AvatarRole must be set before this runs.
        /// </summary>
        void SaveRoleAreaColorInfos()
        {
            foreach (var item in AvatarRole.ModelsInBody)
            {
                // A fresh list per body part, so each part's JSON covers only its own materials.
                List<RoleMatColorInfo> RoleMatColorInfos = new List<RoleMatColorInfo>();
                var descrIptor = AvatarRole.StyleConfig.QueryPartDescriptor(item.PartName);
                // Parts whose descriptor is missing or rejects area colour changes are skipped
                // with a warning.
                if (descrIptor == null || !descrIptor.Value.isAcceptAreaChangeColor)
                {
                    Debug.LogWarningFormat("该部件不支持区域换色! {0} ", item.PartName);
                    continue;
                }

                if (item.model == null)
                {
                    Debug.LogWarningFormat("部件为空！! {0} ", item.PartName);
                    continue;
                }
                // Parts without body part data, or without colour infos in that data, are skipped
                // because the mask info comes from there.
                var partData = Data.BodyPartDatas.GetData(item.PartName);
                if (partData == null)
                {
                    Debug.LogWarningFormat("the BodyPartData is null!!! {0} ", item.PartName);
                    continue;
                }
                var ColorInfos = partData.Value.colorInfos;
                if (ColorInfos == null)
                {
                    Debug.LogWarningFormat("the ColorRangeInfo is null!!! {0} ", item.PartName);
                    continue;
                }
                var model = item.model;
                var mainName = model.name;
                // Only the first SkinnedMeshRenderer under the model is read. A part without one
                // contributes no colour info.
                var skinedmesh = model.GetComponentInChildren<SkinnedMeshRenderer>();
                if (skinedmesh != null)
                {
                    var texname = "_MainTex";
                    // The array index i is the material slot, and the mask texture name and area
                    // ids are both keyed by it.
                    Material[] materials = skinedmesh.sharedMaterials;
                    for (int i = 0; i < materials.Length; i++)
                    {
                        // Skin materials are skipped, so only the remaining materials carry area
                        // colour info.
                        if (IsSkinMat(AvatarRole.StyleConfig, materials[i].name, item.PartName))
                        {
                            continue;
                        }
                        // Finds the serialized role part whose type equals this body part; when
                        // none exists the slot is skipped.
                        var index = CharacterSerializedata.RoleParts.FindIndex(r => r.type == item.PartName);
                        if (index == -1)
                        {
                            continue;
                        }
                        // The entry is modified through this local and written back at the end of
                        // the loop body. That write-back makes the change land in the list even
                        // when the element type is a value type.
                        var parts = CharacterSerializedata.RoleParts[index];

                        #region 修改材质部分区域颜色

                        List<MatColorInfo> MatcolorInfos = new List<MatColorInfo>();
                        // A material without the _MainTex property, or with no texture bound to
                        // it, is skipped with a warning.
                        if (!materials[i].HasProperty(texname) || materials[i].GetTexture(texname) == null)
                        {
                            Debug.LogWarningFormat(
                                "该材质 {0} 不存在该属性或者贴图 {1} ".ToRed(),
                                materials[i].name, texname);
                            continue;
                        }

                        // The mask texture name is derived from the model name and slot index, so
                        // each material slot has its own mask.
                        var maptexturename = CharacterInfo.GetColorMaskTextureName(model.name, i);
                        // Takes the first colour info whose meshName equals the model's name, or
                        // null when none matches.
                        var partInfo = ColorInfos.Where(o => o.meshName == mainName).Select(
                                i1 => i1)
                            .ToList()
                            .FirstOrDefault();
                        // Area ids for this material slot; when either they or the matching colour
                        // info are missing, the slot is skipped.
                        var areaids = parts.GetRoleAreaInfo(i);
                        if (partInfo ==null || areaids == null)
                            continue;
                        var colorinfo = new MatColorInfo(materials[i].name, texname, maptexturename, areaids,
                            partInfo.maskInfo);
                        if (!MatcolorInfos.Contains(colorinfo))
                            MatcolorInfos.Add(colorinfo);
                        //保存每个部件的颜色和区域id的信息
                        var rolematCInfo = new RoleMatColorInfo(item.PartName, i, MatcolorInfos, maptexturename);
                        // Each qualifying slot appends one entry, and the JSON is rebuilt from the
                        // whole part list each time. Example: if slots 0 and 2 qualify, the part
                        // holds one entry after slot 0 and both after slot 2.
                        RoleMatColorInfos.Add(rolematCInfo);
                        var rolepartmatinfo = LitJson.JsonMapper.ToJson(RoleMatColorInfos);
                        parts.ExtraRoleMatColorInfos = rolepartmatinfo;
                        CharacterSerializedata.RoleParts[index] = parts;

                        #endregion
                    }
                }
            }
        }


        /// <summary>
        /// 当前角色的所有资源guids
        /// </summary>
        public List<ResToLoaderInfo> GetAllResInfoInRole()
        {
            // Every resource id the role data references; these decide which cached loader infos
            // are kept.
            var allResIdsInRole = Data.GetAllResIds();
            if (CharacterSerializedata == null)
            {
                Debug.Log("CharacterSerializedata is null,so cannot save");
                return null;
            }
            // RemoveAll then acts on the list returned by GetResLoaderInfos. Example: cached infos
            // A, B and C with role ids A and C leave A and C.
            var reslist = CacheData.GetResLoaderInfos();
	        //如果不移除 CharacterInfo的json太大了
	        reslist.RemoveAll(info => !(allResIdsInRole.Exists(i=>i.Equal(info.resid))));
	        return reslist;
        }

        /// <summary>
        /// 当前角色的所有资源guids
        /// </summary>
        /// <param name="isNet"> the guid is network use</param>
        public List<string> GetCharacterAllResguids(bool isNet)
        {
            List<string> guidsAll = new List<string>();
            List<ResToLoaderInfo> resList = CharacterSerializedata.GetResInfoList();
            foreach (var item in resList)
            {
                ResToLoaderInfo it = item;
                if (isNet)
                {
                    if (string.IsNullOrEmpty(it.resid.Netguid))
                    {
                        continue;
                    }

                    guidsAll.Add(it.resid.Netguid);
                }
                else
                {
                    if (string.IsNullOrEmpty(it.resid.LocalResName))
                    {
                        continue;
                    }

                    guidsAll.Add(it.resid.LocalResName);
                }
            }
            return guidsAll;
        }


        /// <summary>
        /// Returns null unless a subclass overrides it.
        /// </summary>
        public virtual GameObject GetSkinModelByType(string type)
        {
            return null;
        }


        /// <summary>
        /// Empty unless a subclass overrides it.
        /// </summary>
        public virtual void SetAnimController(RuntimeAnimatorController controller)
        {
        }

        public virtual RuntimeAnimatorController GetAnimController()
        {
            // Takes the first Animator found on this object or its children; with none found, the
            // result is null.
            Animator anim = GetComponentInChildren<Animator>();
            if (anim == null)
                return null;
            return anim.runtimeAnimatorController;
        }
        /// <summary>
        /// Runs the shared checks and then resolves the id to a database entry. Loading is
        /// asynchronous: the proxy's callback applies the slot item, records the modifier and only
        /// then calls Finished. Every early return calls Finished immediately.
        /// </summary>
        public virtual void ChangeSlot(ResId slotguid, Action Finished = null)
        {
            // Timing starts here but is ended only inside the load callback, after the item has
            // been applied.
            if (HDModuleHandle.IsDebugRoleTime)
            {
                HDModuleHandle.ModuleTime.StartRecord("changeSlot");
            }
            if (!IsSupportEdit)
            {
                Debug.LogWarning("the character is not support edit!");
                if (Finished != null) Finished.Invoke();
                return;
            }
            // A ResId must carry at least one of a network guid or a local resource name to be
            // looked up.
            if (string.IsNullOrEmpty(slotguid.Netguid) && string.IsNullOrEmpty(slotguid.LocalResName))
            {
                Debug.Log("the plugin guid is null");
                if (Finished != null) Finished.Invoke();
                return;
            }
            var pluginData = new ModifierDataPlugin();
            // The lookup is scoped to CharacterStyle, and ContainsKey relies on ResId equality, so
            // the same id can miss under a different style.
            Dictionary<ResId, ResInfo> dic = HDModuleHandle.ResMgr.GetResInfoByGuid(new List<ResId>() { slotguid },CharacterStyle);
            if (dic == null || dic.Count == 0 || !dic.ContainsKey(slotguid))
            {
                Debug.Log("在数据库没有找对应的guid，是否是角色资源？？或者是否更新数据库信息。" + slotguid.LocalResName);
                if (Finished != null) Finished.Invoke();
                return;
            }
            // The path and plugin name both come from the database's resource name, and the plugin
            // type comes from its category.
            pluginData.Path = dic[slotguid].ResName;
            pluginData.PluginType = dic[slotguid].Category;
            pluginData.pluginName = dic[slotguid].ResName;
            // After loading, a new ApplySlot applies the item. UpdateModifierData then records it,
            // so the role data matches what is worn.
            LoaderPluginProxy proxy = new LoaderPluginProxy(this, pluginData, () =>
            {
                ApplySlot applyslot = new ApplySlot(this);
                applyslot.Apply(() =>
                {

                });
                UpdateModifierData(pluginData);
                if (HDModuleHandle.IsDebugRoleTime)
                {
                    HDModuleHandle.ModuleTime.EndRecord("changeSlot");
                }
                if (Finished != null)
                    Finished();
            });
            // Starts the load. On this path Finished is called only from the callback above.
            proxy.LoadInfo();
        }

        /// <summary>
        /// Runs the same checks and lookup as ChangeSlot, then removes the item synchronously.
        /// Finished is called on every return path.
        /// </summary>
        public virtual void TakeOffSlot(ResId slotguid, Action Finished = null)
        {
            if (!IsSupportEdit)
            {
                Debug.LogWarning("the character is not support edit!");
                if (Finished != null) Finished.Invoke();
                return;
            }
            if (string.IsNullOrEmpty(slotguid.Netguid) && string.IsNullOrEmpty(slotguid.LocalResName))
            {
                Debug.Log("the plugin guid is null");
                if (Finished != null) Finished.Invoke();
                return;
            }
            var pluginData = new ModifierDataPlugin();
            Dictionary<ResId, ResInfo> dic = HDModuleHandle.ResMgr.GetResInfoByGuid(new List<ResId>() { slotguid },CharacterStyle);
            if (dic == null || dic.Count == 0 || !dic.ContainsKey(slotguid))
            {
                Debug.Log("在数据库没有找对应的guid，是否是角色资源？？或者是否更新数据库信息。" + slotguid.Netguid);
                if (Finished != null)
                    Finished.Invoke();
                return;
            }
            pluginData.Path = dic[slotguid].ResName;
            pluginData.PluginType = dic[slotguid].Category;
            pluginData.pluginName = dic[slotguid].ResName;

            // Refuses to remove an item that has no matching modifier on the character.
            if (!CheckModifierData(pluginData))
            {
                Debug.LogWarningFormat(" 人物身上不存在该穿戴资源！请检查 ! {0} ", pluginData.pluginName);
                if (Finished != null)
                    Finished.Invoke();
                return;
            }

            // When no slot apply instance is registered, nothing is removed, but Finished is still
            // called.
            IApply slotApply = GetApplyInst(ApplyType.Slot);
            if (slotApply != null)
            {
                ApplySlot aSlot = (ApplySlot) slotApply;
                // Removal order: the applied visuals first, then the plugin data entry, then the
                // modifier record.
                aSlot.RemoveTargetApply(new List<string>() { pluginData.pluginName });
                Data.PluginDatas.RemoveData(new List<string>() { pluginData.Name });
                RemoveModifierData(pluginData);
            }
            if (Finished != null)
                Finished.Invoke();
        }
        /// <summary>
        /// Follows the same path as ChangeSlot, but uses the hair-accessory loader proxy and apply
        /// class.
        /// </summary>
        public virtual void ChangeHairDressed(ResId HairDressedguid, Action finished = null)
        {
            if (HDModuleHandle.IsDebugRoleTime)
            {
                HDModuleHandle.ModuleTime.StartRecord("changeHairDressed");
            }
            if (!IsSupportEdit)
            {
                Debug.LogWarning("the character is not support edit!");
                if (finished != null) finished.Invoke();
                return;
            }
            if (string.IsNullOrEmpty(HairDressedguid.Netguid) && string.IsNullOrEmpty(HairDressedguid.LocalResName))
            {
                Debug.LogWarning("the hair guid is null");
                if (finished != null) finished.Invoke();
                return;
            }
            ModifierDataHairDressed hairdata = new ModifierDataHairDressed();
            Dictionary<ResId, ResInfo> dic = HDModuleHandle.ResMgr.GetResInfoByGuid(new List<ResId>() { HairDressedguid },CharacterStyle);
            if (dic == null || dic.Count == 0 || !dic.ContainsKey(HairDressedguid))
            {
                Debug.Log("在数据库没有找对应的guid，是否是角色资源？？或者是否更新数据库信息。" + HairDressedguid.Netguid);
                if (finished != null) finished.Invoke();
                return;
            }
            hairdata.Path = dic[HairDressedguid].ResName;
            hairdata.PluginType = dic[HairDressedguid].Category;
            hairdata.pluginName = dic[HairDressedguid].ResName;
            LoaderHairDressedProxy proxy = new LoaderHairDressedProxy(this, hairdata, () =>
            {
                ApplyhairDreessed applyhairDreessed = new ApplyhairDreessed(this);
                applyhairDreessed.Apply(() =>
                {

                });
                UpdateModifierData(hairdata);
                if (HDModuleHandle.IsDebugRoleTime)
                {
                    HDModuleHandle.ModuleTime.EndRecord("changeHairDressed");
                }
                if (finished != null)
                {
                    finished.Invoke();
                }

            });
            proxy.LoadInfo();
        }

        /// <summary>
        /// Mirrors TakeOffSlot for hair accessories. Finished is called on every path, including
        /// when no apply instance is registered.
        /// </summary>
        public virtual void TakeOffHairDressed(ResId HairDressedguid, Action finished = null)
        {
            if (!IsSupportEdit)
            {
                Debug.LogWarning("the character is not support edit!");
                if (finished != null) finished.Invoke();
                return;
            }
            if (string.IsNullOrEmpty(HairDressedguid.Netguid) && string.IsNullOrEmpty(HairDressedguid.LocalResName))
            {
                Debug.LogWarning("the hair guid is null");
                if (finished != null) finished.Invoke();
                return;
            }
            ModifierDataHairDressed hairdata = new ModifierDataHairDressed();
            Dictionary<ResId, ResInfo> dic = HDModuleHandle.ResMgr.GetResInfoByGuid(new List<ResId>() { HairDressedguid },CharacterStyle);
            if (dic == null || dic.Count == 0 || !dic.ContainsKey(HairDressedguid))
            {
                Debug.Log("在数据库没有找对应的guid，是否是角色资源？？或者是否更新数据库信息。" + HairDressedguid.LocalResName);
                if (finished != null)
                    finished.Invoke();
                return;
            }
            hairdata.Path = dic[HairDressedguid].ResName;
            hairdata.PluginType = dic[HairDressedguid].Category;
            hairdata.pluginName = dic[HairDressedguid].ResName;


            if (!CheckModifierData(hairdata))
            {
                Debug.LogWarningFormat(" 人物身上不存在该穿戴资源！ 请检查 ! {0} ", hairdata.pluginName);
                if (finished != null)
                    finished.Invoke();
                return;
            }
            IApply hairDressedApply = GetApplyInst(ApplyType.HairDressed);
            if (hairDressedApply != null)
            {
                ApplyhairDreessed AhairDressed = (ApplyhairDreessed) hairDressedApply;
                AhairDressed.RemoveTargetApply(new List<string>() { hairdata.pluginName });
                // Hair accessory data is one value rather than a list, so it is cleared by
                // assigning null.
                Data.HairData = null;
                RemoveModifierData(hairdata);
            }
            else
            {
                Debug.LogWarningFormat(" the ApplyhairDreessed is No Exist In ApplyList ! {0} ", hairdata.pluginName);
            }
            if (finished != null)
            {
                finished.Invoke();
            }
        }

        /// <summary>
        /// Follows the same path as ChangeSlot, but uses the hair loader proxy and ApplyHair.
        /// </summary>
        public virtual void ChangeHair(ResId hairguid, Action finished = null)
        {
            if (HDModuleHandle.IsDebugRoleTime)
            {
                HDModuleHandle.ModuleTime.StartRecord("changeHair");
            }
            if (!IsSupportEdit)
            {
                Debug.LogWarning("the character is not support edit!");
                if (finished != null) finished.Invoke();
                return;
            }
            if (string.IsNullOrEmpty(hairguid.Netguid) && string.IsNullOrEmpty(hairguid.LocalResName))
            {
                Debug.LogWarning("the hair guid is null");
                if (finished != null) finished.Invoke();
                return;
            }
            ModifierDataHair hairdata = new ModifierDataHair();
            Dictionary<ResId, ResInfo> dic = HDModuleHandle.ResMgr.GetResInfoByGuid(new List<ResId>() { hairguid },CharacterStyle);
            if (dic == null || dic.Count == 0 || !dic.ContainsKey(hairguid))
            {
                Debug.Log("在数据库没有找对应的guid，是否是角色资源？？或者是否更新数据库信息。" + hairguid.Netguid);
                if (finished != null) finished.Invoke();
                return;
            }
            hairdata.Path = dic[hairguid].ResName;
            hairdata.PluginType = dic[hairguid].Category;
            hairdata.pluginName = dic[hairguid].ResName;
            LoaderHairProxy proxy = new LoaderHairProxy(this, hairdata, () =>
            {
                ApplyHair applyhair = new ApplyHair(this);
                applyhair.Apply(() =>
                {

                });
                UpdateModifierData(hairdata);
                if (HDModuleHandle.IsDebugRoleTime)
                {
                    HDModuleHandle.ModuleTime.EndRecord("changeHair");
                }
                if (finished != null)
                {
                    finished.Invoke();
                }
            });
            proxy.LoadInfo();
        }

        /// <summary>
        /// Mirrors TakeOffSlot for hair. Only the applied visuals and the modifier record are
        /// removed here.
        /// </summary>
        public virtual void TakeOffHair(ResId hairguid, Action finished = null)
        {
            if (!IsSupportEdit)
            {
                Debug.LogWarning("the character is not support edit!");
                if (finished != null) finished.Invoke();
                return;
            }
            if (string.IsNullOrEmpty(hairguid.Netguid) && string.IsNullOrEmpty(hairguid.LocalResName))
            {
                Debug.LogWarning("the hair guid is null");
                if (finished != null) finished.Invoke();
                return;
            }
            ModifierDataHair hairdata = new ModifierDataHair();
            Dictionary<ResId, ResInfo> dic = HDModuleHandle.ResMgr.GetResInfoByGuid(new List<ResId>() { hairguid },CharacterStyle);
            if (dic == null || dic.Count == 0 || !dic.ContainsKey(hairguid))
            {
                Debug.Log("在数据库没有找对应的guid，是否是角色资源？？或者是否更新数据库信息。" + hairguid.LocalResName);
                if (finished != null)
                    finished.Invoke();
                return;
            }
            hairdata.Path = dic[hairguid].ResName;
            hairdata.PluginType = dic[hairguid].Category;
            hairdata.pluginName = dic[hairguid].ResName;
            if (!CheckModifierData(hairdata))
            {
                Debug.LogWarningFormat(" 人物身上不存在该穿戴资源！ 请检查 ! {0} ", hairdata.pluginName);
                if (finished != null)
                    finished.Invoke();
                return;

            }
            IApply hairApply = GetApplyInst(ApplyType.Hair);
            if (hairApply != null)
            {
                ApplyHair hair = (ApplyHair) hairApply;
                hair.RemoveTargetApply(new List<string>() { hairdata.pluginName });
                RemoveModifierData(hairdata);
            }
            else
            {
                // Logged when no hair apply instance is registered; the modifier record is then
                // left in place.
                Debug.LogWarningFormat(" the ApplyHair is No Exist In ApplyList ! {0} ", hairdata.pluginName);
            }
            if (finished != null)
            {
                finished.Invoke();
            }
        }

        /// <summary>
        /// Follows the same path as ChangeSlot, but uses the beard loader proxy and ApplyBeard.
        /// </summary>
        public virtual void ChangeBeard(ResId Beardguid, Action finished = null)
        {

            if (HDModuleHandle.IsDebugRoleTime)
            {
                HDModuleHandle.ModuleTime.StartRecord("changeBeard");
            }
            if (!IsSupportEdit)
            {
                Debug.LogWarning("the character is not support edit!");
                if (finished != null) finished.Invoke();
                return;
            }
            if (string.IsNullOrEmpty(Beardguid.Netguid) && string.IsNullOrEmpty(Beardguid.LocalResName))
            {
                Debug.LogWarning("the hair guid is null");
                if (finished != null) finished.Invoke();
                return;
            }
            ModifierDataBeard Bearddata = new ModifierDataBeard();
            List<ResId> guids = new List<ResId>();
            guids.Add(Beardguid);
            Dictionary<ResId, ResInfo> dic = HDModuleHandle.ResMgr.GetResInfoByGuid(new List<ResId>() { Beardguid },CharacterStyle);
            if (dic == null || dic.Count == 0 || !dic.ContainsKey(Beardguid))
            {
                Debug.Log("在数据库没有找对应的guid，是否是角色资源？？或者是否更新数据库信息。" + Beardguid.Netguid);
                if (finished != null)
                    finished.Invoke();
                return;
            }
            Bearddata.Path = dic[Beardguid].ResName;
            Bearddata.PluginType = dic[Beardguid].Category;
            Bearddata.pluginName = dic[Beardguid].ResName;

            LoaderBeardProxy proxy = new LoaderBeardProxy(this, Bearddata, () =>
            {
                ApplyBeard applyBeard = new ApplyBeard(this);
                applyBeard.Apply(() =>
                {

                });
     
                UpdateModifierData(Bearddata);
                if (HDModuleHandle.IsDebugRoleTime)
                {
                    HDModuleHandle.ModuleTime.EndRecord("changeBeard");
                }
                if (finished != null)
                {
                    finished.Invoke();
                }
            });
            proxy.LoadInfo();
        }

        /// <summary>
        /// Mirrors TakeOffSlot for beards. The beard data entry is removed by name alongside the
        /// visuals and the modifier.
        /// </summary>
        public virtual void TakeOffBeard(ResId Beardguid, Action finished = null)
        {
            if (!IsSupportEdit)
            {
                Debug.LogWarning("the character is not support edit!");
                if (finished != null) finished.Invoke();
                return;
            }
            if (string.IsNullOrEmpty(Beardguid.Netguid) && string.IsNullOrEmpty(Beardguid.LocalResName))
            {
                Debug.LogWarning("the hair guid is null");
                if (finished != null) finished.Invoke();
                return;
            }
            ModifierDataBeard Bearddata = new ModifierDataBeard();
            List<ResId> guids = new List<ResId>();
            guids.Add(Beardguid);
            Dictionary<ResId, ResInfo> dic = HDModuleHandle.ResMgr.GetResInfoByGuid(new List<ResId>() { Beardguid },CharacterStyle);
            if (dic == null || dic.Count == 0 || !dic.ContainsKey(Beardguid))
            {
                Debug.Log("在数据库没有找对应的guid，是否是角色资源？？或者是否更新数据库信息。" + Beardguid.Netguid);
                if (finished != null)
                    finished.Invoke();
                return;
            }
            Bearddata.Path = dic[Beardguid].ResName;
            Bearddata.PluginType = dic[Beardguid].Category;
            Bearddata.pluginName = dic[Beardguid].ResName;
            if (!CheckModifierData(Bearddata))
            {
                Debug.LogWarningFormat(" 人物身上不存在该穿戴资源！ 请检查 ! {0} ", Bearddata.pluginName);
                if (finished != null)
                    finished.Invoke();
                return;
            }
            IApply BeardApply = GetApplyInst(ApplyType.Beard);
            if (BeardApply != null)
            {
                ApplyBeard Beard = (ApplyBeard) BeardApply;
                Beard.RemoveTargetApply(new List<string>() { Bearddata.pluginName });
                Data.BeardDatas.RemoveData(new List<string>() { Bearddata.Name });
                RemoveModifierData(Bearddata);
            }
            if (finished != null)
            {
                finished.Invoke();
            }
        }

        /// <summary>
        /// The prop is not parented to the bone directly. A holder object named "&lt;prop&gt;_Bone"
        /// sits under the bone with zero offset, identity rotation and the plugin bone scale. The
        /// given position, rotation and scale are then local to that holder. Example: prop "sword"
        /// on bone "hand_R" gets holder "sword_Bone".
        /// </summary>
        public virtual void AddProp(GameObject propobj, string boneName, Vector3 position, Vector3 rotation, Vector3 scale)
        {
            if (HDModuleHandle.IsDebugRoleTime)
            {
                HDModuleHandle.ModuleTime.StartRecord("addProp");
            }
            var avatar = AvatarRole;
            Transform bone = avatar.FindBone(boneName, avatar.transform);
            if (bone != null)
            {
                // Prop names are the keys of the props map, so a second prop with the same name is
                // rejected.
                if (avatar.props.ContainsKey(propobj.name))
                {
                    Debug.Log("存在相同道具！！" + propobj.name);
                    return;
                }
                GameObject boneobj = new GameObject();
                boneobj.transform.parent = bone;
                boneobj.transform.localPosition = Vector3.zero;
                boneobj.transform.localRotation = Quaternion.identity;
                boneobj.name = propobj.name + "_Bone";
                boneobj.transform.localScale = avatar.GetPluginBoneScale(boneName);

                // Assigning transform.parent keeps the world pose, so the local values are set
                // afterwards to place the prop relative to the holder.
                propobj.transform.parent = boneobj.transform;
                propobj.transform.localPosition = position;
                propobj.transform.localEulerAngles = rotation;
                propobj.transform.localScale = scale;
                // The map stores the holder rather than the prop, so RemoveProp can destroy both
                // in one call.
                avatar.props.Add(propobj.name, boneobj);
                Debug.Log("添加道具成功！！" + propobj.name);
                if (HDModuleHandle.IsDebugRoleTime)
                {
                    HDModuleHandle.ModuleTime.EndRecord("addProp");
                }
            }
            else
            {
                Debug.LogWarning("目标人物： " + avatar.RoleInfo.AvatarRoleName + "不存在该骨骼！！" + boneName);
            }
        }

        /// <summary>
        /// Destroying the holder also destroys the prop parented under it. The key is then removed
        /// so the name can be reused.
        /// </summary>
        public virtual void RemoveProp(string propName)
        {
            var avatar = AvatarRole;
            if (avatar.props.ContainsKey(propName))
            {
                DestroyImmediate(avatar.props[propName]);
                avatar.props.Remove(propName);
                Debug.Log("移除道具成功！！" + propName);
            }
            else
            {
                Debug.LogWarning("目标人物： " + avatar.RoleInfo.AvatarRoleName + "不存在该道具！！" + propName);
            }
        }
        /// <summary>
        /// Empty by default; a subclass overrides it to position the role for an animation type and
        /// frame time.
        /// </summary>
        protected virtual void SetRolePos(float frameTime, ANIMTYPE type)
        {

        }
    }
}

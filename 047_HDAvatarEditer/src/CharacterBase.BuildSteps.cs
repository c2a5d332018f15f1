using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static HDAvatarEditer.HDAvartarModule;

namespace HDAvatarEditer
{
    /// <summary>
    /// Building a role: its resources loaded through their loaders, its modifiers loaded into the
    /// role data, the parts combined on one skeleton and their bones retargeted to it.
    /// </summary>
    public partial class CharacterBase
    {
        /// <summary>
        /// The file names of the last morph and eyebrow resources a part change loads with it.
        /// </summary>
        protected string tempMorph;
        protected string tempEyebrow;

        /// <summary>
        /// Errors the resource loaders and modifiers reported during the current build.
        /// </summary>
        protected List<string> BuildErrors = new List<string>();

        /// <summary>
        /// Builds the role from a resource-library id: the role XML is downloaded, then built as a
        /// file.
        /// </summary>
        public Progress CreateCharacterRole(ResId roleid, int lod, bool isSupportEdit, OnCreateCharacterFinished callback)
        {
            BeginBuild(lod, isSupportEdit);
            var styles = HDModuleHandle.GetRoleStyles();
            string style = styles != null && styles.Length > 0 ? styles[0] : "Realistic";
            HDModuleHandle.ResMgr.LoadResByGuid(roleid, style, lod, (DownLoadResultData result) =>
            {
                if (!string.IsNullOrEmpty(result.error))
                {
                    callback?.Invoke(false, this, new List<string>() { result.error });
                    return;
                }
                CreateCharacterRole(result.CachePath, lod, isSupportEdit, callback);
            });
            return roleProgress;
        }

        /// <summary>
        /// Builds the role from its XML file: the parts with a path each get a body-part loader.
        /// </summary>
        public Progress CreateCharacterRole(string xmlPath, int lod, bool isSupportEdit, OnCreateCharacterFinished callback)
        {
            BeginBuild(lod, isSupportEdit);
            CharacterInfo check = new CharacterInfo();
            string error = CharacterInfo.DeserializeCharacterInfo(xmlPath, ref check);
            if (!string.IsNullOrEmpty(error))
            {
                callback?.Invoke(false, this, new List<string>() { error });
                return roleProgress;
            }
            CharacterInfo info = new CharacterInfo();
            DeserializeRolePartsToCharacterInfo(xmlPath, ref info);
            return CreateCharacterRole(info, lod, isSupportEdit, callback);
        }

        /// <summary>
        /// Builds the role from its data: resources loaded, modifiers loaded into Data, the role
        /// combined and its bones retargeted; the callback gets the role or the errors.
        /// </summary>
        public Progress CreateCharacterRole(CharacterInfo info, int lod, bool isSupportEdit, OnCreateCharacterFinished callback)
        {
            BeginBuild(lod, isSupportEdit);
            string roleName = string.IsNullOrEmpty(info.RoleName) ? CharacterSerializedata.RoleName : info.RoleName;
            CharacterSerializedata = info;
            CharacterSerializedata.RoleName = roleName;
            CharacterStyle = string.IsNullOrEmpty(info.roleStyle) ? "Realistic" : info.roleStyle;
            CharacterSerializedata.roleStyle = CharacterStyle;
            dele_CreateCharacter = callback;
            newProgIndex = 0;

            LoadRoleResInfo(info.ResInfoList, () =>
            {
                newProgIndex = 1;
                CombineResinfos(() =>
                {
                    newProgIndex = 2;
                    try
                    {
                        Data.CombineDatas(CharacterStyle);
                        CombineAvatarRole(true, true);
                    }
                    catch (Exception e)
                    {
                        BuildErrors.Add(e.Message);
                        FinishBuild(false);
                        return;
                    }
                    RetargetBones(() =>
                    {
                        ChangeRoleShaderToLocal();
                        FinishBuild(true);
                    });
                });
            });
            return roleProgress;
        }

        void BeginBuild(int lod, bool isSupportEdit)
        {
            CharacterLodLevel = lod;
            IsSupportEdit = isSupportEdit;
            BuildErrors = new List<string>();
        }

        void FinishBuild(bool isSuccess)
        {
            newProgIndex = progressArrays.Length - 1;
            if (isSuccess)
                roleProgress.mProgress = 1f;
            Del_ProccessUpdate?.Invoke(roleProgress.mProgress);
            var cb = dele_CreateCharacter;
            dele_CreateCharacter = null;
            cb?.Invoke(isSuccess, this, BuildErrors.Count == 0 ? null : new List<string>(BuildErrors));
        }

        /// <summary>
        /// Loads each listed resource through the loader it names into CacheData; finished runs
        /// once every loader has reported, errors kept in BuildErrors.
        /// </summary>
        protected void LoadRoleResInfo(List<ResToLoaderInfo> resinfos, Action finished)
        {
            var toLoad = resinfos == null ? new List<ResToLoaderInfo>() : resinfos.FindAll(r => !string.IsNullOrEmpty(r.LoaderName) && !r.resid.isEmpty());
            int pending = toLoad.Count;
            if (pending == 0)
            {
                finished?.Invoke();
                return;
            }
            Action<string> done = err =>
            {
                if (!string.IsNullOrEmpty(err))
                {
                    Debug.LogWarning(err);
                    BuildErrors.Add(err);
                }
                if (--pending == 0)
                    finished?.Invoke();
            };
            foreach (var res in toLoad)
            {
                var worker = ModifierFactory.CreateLoaderWorker(res.LoaderName, this, new LoaderWorkerInfo(res.resid, ""), done);
                if (worker == null)
                    done("no loader " + res.LoaderName + " for " + res.resid.GetidInfoforPrint());
                else
                    worker.LoadResinfo();
            }
        }

        /// <summary>
        /// The role's parts and modifiers loaded into Data by their loader proxies: one body-part
        /// modifier for each role part with a path (unless that part is loaded already), the
        /// skeleton the role names, then the stored modifiers.
        /// </summary>
        protected void CombineResinfos(Action finished)
        {
            var modifiers = new List<IModifierData>();
            if (!string.IsNullOrEmpty(CharacterSerializedata.SkeltonGuid) && !CharacterSerializedata.Modifierdatalist.Exists(m => m.Type == MODIFIER_TYPE.Skeleton)
                && (Data.Skeleton == null || Data.Skeleton.Value.Skeleton == null))
                modifiers.Add(new ModifierDataSkeleton { SkeletonPath = CharacterSerializedata.SkeltonGuid });
            foreach (var rp in CharacterSerializedata.RoleParts)
            {
                if (string.IsNullOrEmpty(rp.RolepartPath))
                    continue;
                var part = new ModifierDataBodyPart { BodypartCate = rp.type, BodyAssetPath = rp.RolepartPath, RoleLayer = rp.RoleLayer, SubPartCate = rp.SubPartType };
                var loaded = Data.BodyPartDatas.GetData(part.GetPartName());
                if (loaded.HasValue && loaded.Value.part.model != null && string.Equals(loaded.Value.partguid, rp.RolepartPath, StringComparison.Ordinal))
                    continue;
                modifiers.Add(part);
            }
            modifiers.AddRange(CharacterSerializedata.Modifierdatalist.Where(m => m.Type != MODIFIER_TYPE.BodyPart || !modifiers.Exists(p => p.Type == MODIFIER_TYPE.BodyPart && p.Name == m.Name)));

            // The skeleton comes first: the body-part loaders and applies read it.
            var first = modifiers.Where(m => m.Type == MODIFIER_TYPE.Skeleton || m.Type == MODIFIER_TYPE.RoleConfig).ToList();
            var rest = modifiers.Except(first).ToList();
            RunLoaderProxies(first, () => RunLoaderProxies(rest, finished));
        }

        void RunLoaderProxies(List<IModifierData> modifiers, Action finished)
        {
            int pending = modifiers.Count;
            if (pending == 0)
            {
                finished?.Invoke();
                return;
            }
            Action done = () =>
            {
                if (--pending == 0)
                    finished?.Invoke();
            };
            foreach (var m in modifiers)
            {
                var proxy = ModifierFactory.CreateLoaderProxy(m.Type, m, this, done);
                if (proxy == null)
                {
                    BuildErrors.Add("no loader for modifier " + m.Type + " " + m.Name);
                    done();
                    continue;
                }
                try
                {
                    proxy.LoadInfo();
                }
                catch (Exception e)
                {
                    BuildErrors.Add(string.Format("{0} {1}: {2}", m.Type, m.Name, e.Message));
                    done();
                }
            }
        }

        /// <summary>
        /// Puts the loaded data together as the role: a RetargetAvatar under this object (made
        /// when there is none), the skeleton, the body parts (bCleanOldParts, bApplyAll as
        /// ApplyBodyParts takes them), then what else Data holds, and the Animator.
        /// </summary>
        protected void CombineAvatarRole(bool bCleanOldParts, bool bApplyAll)
        {
            if (Data.Skeleton == null || Data.Skeleton.Value.Skeleton == null)
                throw new Exception(string.Format("骨骼为空！====（风格：{0}，精度：LOD{1}）====", CharacterStyle, CharacterLodLevel));
            if (AvatarRole == null)
            {
                var roleobj = new GameObject(string.IsNullOrEmpty(CharacterSerializedata.RoleName) ? "AvatarRole" : CharacterSerializedata.RoleName);
                roleobj.transform.SetParent(transform, false);
                AvatarRole = roleobj.AddComponent<RetargetAvatar>();
            }
            AvatarRole.SetRoleInfo(CharacterStyle, RolePhysique, CharacterLodLevel.ToString());
            var roleInfo = new AvatarRoleInfo { AvatarRoleName = CharacterSerializedata.RoleName, Skelton = Data.Skeleton.Value.Skeleton };
            AvatarRole.RoleInfo = roleInfo;
            AvatarRole.InitRoleInfo(roleInfo);
            OnLoadRoleInfoFinished(roleInfo, CharacterSerializedata);

            new ApplySkeleton(this).Apply(null);
            new ApplyBodyParts(this, bCleanOldParts, bApplyAll).Apply(null);
            if (Data.HairData.HasValue)
                new ApplyHair(this).Apply(null);
            if (Data.HairDressedDatas.HasValue)
                new ApplyhairDreessed(this).Apply(null);
            if (Data.BeardDatas.Datas.Length > 0)
                new ApplyBeard(this).Apply(null);
            if (Data.EyeBrowData.HasValue)
                new ApplyEyebrow(this).Apply(null);
            if (Data.SkinColor.HasValue)
                new ApplySkinColor(this).Apply(null);
            if (Data.DecalDatas.Datas.Length > 0)
                new ApplyDecal(this).Apply(null);
            AvatarRole.CreateAnimator();
            CreateAvatarRoleFinished(AvatarRole);
        }

        /// <summary>
        /// Every skinned part of the role bound to the role's skeleton: each bone (and the root
        /// bone) replaced by the skeleton bone of the same name, or by the nearest ancestor that
        /// the skeleton has.
        /// </summary>
        protected void RetargetBones(Action finished)
        {
            if (AvatarRole != null && AvatarRole.RootBone != null)
            {
                var skeleton = new Dictionary<string, Transform>();
                foreach (var b in AvatarRole.RootBone.GetComponentsInChildren<Transform>())
                    if (!skeleton.ContainsKey(b.name)) skeleton.Add(b.name, b);
                Func<Transform, Transform> match = bone =>
                {
                    for (var t = bone; t != null; t = t.parent)
                    {
                        Transform found;
                        if (skeleton.TryGetValue(t.name, out found)) return found;
                    }
                    return null;
                };
                foreach (var skin in AvatarRole.GetComponentsInChildren<SkinnedMeshRenderer>(true))
                {
                    if (skin.transform.IsChildOf(AvatarRole.RootBone))
                        continue;
                    var bones = skin.bones;
                    if (bones == null)
                        continue;
                    var newBones = new Transform[bones.Length];
                    for (int i = 0; i < bones.Length; i++)
                        newBones[i] = bones[i] == null ? null : (bones[i].IsChildOf(AvatarRole.RootBone) ? bones[i] : match(bones[i]));
                    skin.bones = newBones;
                    if (skin.rootBone != null && !skin.rootBone.IsChildOf(AvatarRole.RootBone))
                        skin.rootBone = match(skin.rootBone) ?? AvatarRole.RootBone;
                }
            }
            finished?.Invoke();
        }

        /// <summary>
        /// Adds the recorded extra blend shapes to the part's mesh and sets their weights.
        /// </summary>
        public void AddBlendShapeToRole(string PartName, List<BlendShapeData> shapes)
        {
            if (AvatarRole == null || shapes == null)
                return;
            foreach (var shape in shapes)
            {
                int index = AvatarRole.AddBlendShape(PartName, shape.Name, shape.DeltaVertices, shape.DeltaNormals, shape.DeltaTangents);
                if (index >= 0)
                    AvatarRole.SetBlendShapeWeight(PartName, index, shape.Weight);
            }
        }

        /// <summary>
        /// Walks the modifiers that hang on the role's meshes (ModifierConnect): each is backed up,
        /// then each morph is handed on as a head morph when its category is the morph part of
        /// the style (the part that accepts morphs) and as a body morph otherwise; eyebrows are
        /// handed on by their resource name.
        /// </summary>
        protected void modifierConnect(List<IModifierData> connected, Action<BackUpData> backup,
            Action<ModifierDataMorph> bodyMorph, Action<ModifierDataMorph> headMorph, Action<ModifierDataMorph> eyebrow)
        {
            if (connected == null)
                return;
            var config = HDModuleHandle.ResMgr.GetRoleStyleConfig(CharacterStyle);
            var morphParts = config == null ? new RolePartDescriptor[0] : config.QueryPartDescriptor(d => d.isAcceptMorph) ?? new RolePartDescriptor[0];
            var roleConfig = HDModuleHandle.ResMgr.GetRoleConfig(CharacterStyle, RolePhysique);
            foreach (var m in connected)
            {
                backup?.Invoke(new BackUpData(this, m));
                if (m.Type == MODIFIER_TYPE.Morph)
                {
                    var morph = (ModifierDataMorph)m;
                    string cate = null;
                    if (roleConfig != null && roleConfig.AllMorphConfig != null)
                        cate = roleConfig.AllMorphConfig.Where(i => i.BSinfo != null && i.BSinfo.Exists(b => b.morphName == morph.MorphName)).Select(i => i.MorphPartCate).FirstOrDefault();
                    if (cate != null && morphParts.Any(p => p.PartName == cate))
                        headMorph?.Invoke(morph);
                    else
                        bodyMorph?.Invoke(morph);
                }
                else if (m.Type == MODIFIER_TYPE.Eyebrow)
                {
                    var brow = (ModifierDataEyebrow)m;
                    eyebrow?.Invoke(new ModifierDataMorph { MorphName = brow.Path });
                }
            }
        }
    }
}

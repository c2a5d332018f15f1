/*
 * Builds a Unity humanoid Avatar for a character assembled from stored skeleton data and body-part
 * models, and manages blend shapes added to those parts while editing. SetRoleInfo stores the
 * style and role-type names that StyleConfig and CreateNewAvatar use to fetch configuration, and
 * SaveSkeletonInfos stores the BoneInfo array that QueryBoneInfo, SetMeshBindPose, CreateAvatar
 * and CreateAnimator read, so both normally come before avatar creation. AddSkinPartToRole parents
 * part models under this object, records them in ModelsInBody and registers a BlendShapeInfo per
 * part name, which the AddBlendShape, SetBlendShapeWeight and ClearBlendShapesForModify calls
 * later find by that name. Other helpers unpack float byte arrays into Vector3 arrays, remap
 * skinned mesh bones and weights onto the role's own bone tree by name, and move bones by deltas
 * summed from dictDMapTransfer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using static HDAvatarEditer.HDAvartarModule;

namespace HDAvatarEditer
{
    public class RetargetAvatar : MonoBehaviour
    {


        //角色结构信息
        private HumaniodInfo CurrentRoleInfo = new HumaniodInfo();
        private CopyTransform OrginTrans = new CopyTransform();
        [HideInInspector]
        public Transform RootBone = null;

        //骨骼搬运
        public MeshFilter MorphTarget;
        private Mesh[] meshs;
        private Material[][] skinMat;
        private Transform[] CurrentBones;
        /// <summary>
        /// Per-bone deltas keyed "&lt;dmapId&gt;_&lt;editType&gt;_&lt;boneName&gt;";
        /// GetBoneDeltaVal sums the entries whose ids dictBoneToDmapID lists for a bone and edit
        /// type.
        /// </summary>
        public Dictionary<string, Vector3> dictDMapTransfer;
        /// <summary>
        /// Keyed "&lt;editType&gt;_&lt;boneName&gt;", giving the dmap ids whose deltas apply to
        /// that bone; editType 0 is position, 1 is euler rotation and 2 is scale in
        /// ReculateDRBoneWithDMap.
        /// </summary>
        public Dictionary<string, List<int>> dictBoneToDmapID;
        private BoneInfo[] SkeletonInfos;
        public Animator CurrentAnimator = null;
        public RuntimeAnimatorController AnimController = null;
        private Avatar _avatar = null;
        /// <summary>
        /// Setting this destroys the Avatar currently on CurrentAnimator before assigning the new
        /// one, then calls Rebind so the animator resolves its bindings against the new avatar;
        /// with no CurrentAnimator only the backing field changes.
        /// </summary>
        public Avatar avatar
        {
            get
            {
                return _avatar;
            }
            set
            {
                _avatar = value;
                if (CurrentAnimator != null)
                {
                    if (CurrentAnimator.avatar)
                    {
                        Avatar temp = CurrentAnimator.avatar;
                        Destroy(temp);
                    }
                    CurrentAnimator.avatar = _avatar;
                    CurrentAnimator.Rebind();
                }
            }
        }

        /// <summary>
        /// Holds at most one entry per key: both AddSkinPartToRole overloads and
        /// AddBlendShape(string, GameObject) replace an entry with the same name instead of adding
        /// a second.
        /// </summary>
        private List<BlendShapeInfo> BlendShpeInfosForModify = new List<BlendShapeInfo>();

        //style
        private string roleStyleName = "";//游戏内角色类型
        private string roleTypeName = "";//游戏内角色类型
        private string roleLod = "";//游戏内角色lOD等级

        public List<SkinTexStruct> SkinTexes = new List<SkinTexStruct>();
        public List<RolePartObj> ModelsInBody = new List<RolePartObj>();
        private DmapBlendShape DmapBlendShapeObj = null;
        private Dictionary<string, Matrix4x4> BonesAndBindesMatrixes = new Dictionary<string, Matrix4x4>();
        public ComputeShader ComputerVertexsShader = null;
        public ComputeShader CS_AddDmap = null;
        private Dictionary<string, List<AdditiveCollider>> AdditiveColliderSize = new Dictionary<string, List<AdditiveCollider>>();
        private Dictionary<string, List<int>> dictCooliderIds = new Dictionary<string, List<int>>();
        public float oldValue = 0f;
        private ComputeShader ComputePixelShader = null;

        /// <summary>
        /// These three names are defaults; CreateNewAvatar replaces each with the value from the
        /// style's skeleton config for roleTypeName when that value is non-empty.
        /// </summary>
        private string RBottomBoneName = "Bip001 R Toe0Nub";
        private string LBottomBoneName = "Bip001 L Toe0Nub";
        private string BipBoneName = "Bip001";

        public static string RoleDefaltMatInClothName = "SkinMat";
        public static string RoleSSSMat = "SSS_diffusemap";

        /// <summary>
        /// Fetched from the resource manager by roleStyleName on every access, so it reflects the
        /// last SetRoleInfo call and may be null before one.
        /// </summary>
        public RoleStyleConfig StyleConfig
        {
            get
            {
                return HDModuleHandle.ResMgr.GetRoleStyleConfig(roleStyleName);
            }
        }
        public void SetRoleInfo(string style, string roleType, string lod = "")
        {
            roleStyleName = style;
            roleTypeName = roleType;
            roleLod = lod;
        }
        //
        public RolePartDescriptor? GetPartDescriptor(string Name)
        {
            // Returns null rather than throwing when no style config exists for the current style
            // name.
            return (StyleConfig != null) ? StyleConfig.QueryPartDescriptor(Name) : (RolePartDescriptor?)null;
        }

        #region 查询身体部件
        /// <summary>
        /// 根据条件查询部件
        /// </summary>
        /// <param name="predict">条件</param>
        /// <returns></returns>
        public GameObject QueryPart(Predicate<RolePartDescriptor> predict)
        {
            // Walks ModelsInBody in list order and returns the model of the first part whose
            // descriptor satisfies the predicate; parts with no descriptor in the style config are
            // skipped, and null means nothing matched.
            foreach (RolePartObj partInfo in ModelsInBody)
            {
                RolePartDescriptor? desc = StyleConfig.QueryPartDescriptor(partInfo.PartName);
                if (!desc.HasValue)
                    continue;
                if (predict(desc.Value))
                {
                    return partInfo.model;
                }
            }
            return null;
        }
        /// <summary>
        /// 根据条件查询部件
        /// </summary>
        /// <param name="predict">条件</param>
        /// <returns></returns>
        public GameObject[] QueryParts(Predicate<RolePartDescriptor> predict)
        {
            List<GameObject> gos = new List<GameObject>();
            // Same walk as QueryPart but collects every matching model; an empty array, not null,
            // means no match.
            foreach (RolePartObj partInfo in ModelsInBody)
            {
                RolePartDescriptor? desc = StyleConfig.QueryPartDescriptor(partInfo.PartName);
                if (!desc.HasValue)
                    continue;
                if (predict(desc.Value))
                {
                    gos.Add(partInfo.model);
                }
            }
            return gos.ToArray();
        }
        #endregion

        public AvatarRoleInfo RoleInfo
        {
            get;
            set;
        }

        public string CurrentAnimStateName
        {
            get;
            set;
        }

        #region role add
        public string type
        {
            get;
            set;
        }

        public Transform BoneForDrawLine
        {
            get;
            set;
        }

        public delegate void CreateRoleOver(RetargetAvatar avatar);

        //通过boneName 找到BoneInfo
        public BoneInfo? FindBoneInfo(string boneName)
        {
            BoneInfo info = new BoneInfo();
            if (SkeletonInfos == null || SkeletonInfos.Length == 0)
            {
                return null;
            }

            // Linear search on an exact name; the first bone with that name wins, and null is
            // returned for both a missing name and an empty skeleton.
            int index = SkeletonInfos.ToList().FindIndex(b => b.BoneName == boneName);
            if (index == -1)
            {
                return null;
            }
            info = SkeletonInfos[index];
            return info;
        }
        #endregion

        #region FindBone
        /// <summary>
        /// 在给定的骨骼树结构中找到骨骼道
        /// </summary>
        /// <param name="BoneName"></param>
        /// <returns></returns>
        public Transform FindOrginBone(string BoneName)
        {
            // Needs RoleInfo to reach the reference skeleton; without it there is nothing to
            // search.
            if (RoleInfo == null)
            {
                return null;
            }
            Transform rootBone = RoleInfo.Skelton.transform;
            // GetComponentsInChildren includes the root itself and yields transforms depth first,
            // so the first same-named transform in that order is returned.
            Transform[] Allbones = rootBone.GetComponentsInChildren<Transform>();

            foreach (Transform bone in Allbones)
            {
                if (bone == null)
                    continue;
                if (bone.name == BoneName)
                {
                    return bone;
                }
            }
            return null;
        }

        public Transform FindBone(string BoneName, Transform root = null)
        {
            // Without an explicit root the search runs over the role's own bone tree, so RootBone
            // must already be set.
            if (root == null)
                root = RootBone;
            Transform[] Allbones = root.GetComponentsInChildren<Transform>();
            if (Allbones == null)
                return null;

            foreach (Transform bone in Allbones)
            {
                if (bone == null)
                    continue;
                if (bone.name == BoneName)
                {
                    return bone;
                }
            }
            return null;
        }
        /// <summary>
        /// Searches a given flat array instead of a hierarchy, skipping null slots; returns the
        /// first name match or null.
        /// </summary>
        public Transform FindBone(string BoneName, Transform[] root)
        {
            if (root == null)
                return null;

            foreach (Transform bone in root)
            {
                if (bone == null)
                    continue;
                if (bone.name == BoneName)
                {
                    return bone;
                }
            }
            return null;
        }

        #endregion

        #region Avatar
        /// <summary>
        /// Builds the avatar straight from the bones' current local transforms; unlike the BoneInfo
        /// overload it adds no root-object skeleton entry and makes no Bip height correction.
        /// </summary>
        public Avatar CreateNewAvatar(Transform[] RoleBones)
        {
            HumanDescription desc = new HumanDescription();
            CreateHumanDescription(out desc, RoleBones);
            Avatar newAvatar = AvatarBuilder.BuildHumanAvatar(gameObject, desc);
            newAvatar.name = "NewRegartingAvatar";
            return newAvatar;
        }

        public Avatar CreateNewAvatar(BoneInfo[] BoneInfos)
        {
            RoleStylesProxy styleProxy = HDModuleHandle.ResMgr.GetRoleStyleProxy();
            RoleStyleConfig styleConfig = styleProxy.GetRoleStyleConfig(roleStyleName);
            // A missing style only logs a warning; the default bone names are then used.
            if (!styleConfig.Style.HasValue)
            {
                Debug.LogWarning("没有对应风格的配置信息：" + roleStyleName);
            }
            else
            {
                SkeletonMes[] skeletons = styleConfig.Style.Value.Skeletons;
                if (skeletons == null || skeletons.Length == 0)
                {
                    Debug.LogWarning("风格配置表中没有找到对应skeletons信息");
                }
                else
                {
                    // Picks the skeleton entry for the current role type; each configured name
                    // overrides the matching default only when it is non-empty.
                    SkeletonMes skeleton = skeletons.ToList().Find(s => s.RoleType == roleTypeName);
                    if (!string.IsNullOrEmpty(skeleton.LBottomBoneName)) LBottomBoneName = skeleton.LBottomBoneName;
                    if (!string.IsNullOrEmpty(skeleton.RBottomBoneName)) RBottomBoneName = skeleton.RBottomBoneName;
                    if (!string.IsNullOrEmpty(skeleton.BipBoneName)) BipBoneName = skeleton.BipBoneName;
                }
            }

            // The object is detached and reset to identity so its local transform equals world
            // identity; CreateHumanDescription records that transform as the root skeleton bone of
            // the avatar.
            Transform tempParent = transform.parent;
            transform.parent = null;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;

            // With no bone data the parent is restored, the local transform is reset to identity
            // rather than to its earlier values, and null is returned.
            if (BoneInfos == null || BoneInfos.Length == 0)
            {
                transform.parent = tempParent;
                transform.localPosition = Vector3.zero;
                transform.localRotation = Quaternion.identity;
                transform.localScale = Vector3.one;
                return null;
            }

            // BoneInfo is a struct array, so forcing unit scale on human bones writes into the
            // caller's array; from CreateAvatar that is the stored SkeletonInfos itself.
            for (int i = 0; i < BoneInfos.Length; i++)
            {
                if (IsHumanBone(BoneInfos[i].BoneName))
                {
                    BoneInfos[i].LocalScale = Vector3.one;
                }
            }

            // The Bip height change below is written only into this list copy, so the stored
            // skeleton data keeps its original Bip translation.
            List<BoneInfo> infos = new List<BoneInfo>(BoneInfos);
            // These lookups read the stored SkeletonInfos, not the BoneInfos argument; all three
            // bones must exist for the height correction to run.
            BoneInfo? lBottomInfo = QueryBoneInfo(bi => bi.BoneName == LBottomBoneName);
            BoneInfo? rBottomInfo = QueryBoneInfo(bi => bi.BoneName == RBottomBoneName);
            BoneInfo? bipInfo = QueryBoneInfo(bi => bi.BoneName == BipBoneName);
            if (lBottomInfo.HasValue && rBottomInfo.HasValue && bipInfo.HasValue)
            {
                Matrix4x4 lBottomMatrix = lBottomInfo.Value.OrginBoneMatrixToWorld;
                Matrix4x4 rBottomMatrix = rBottomInfo.Value.OrginBoneMatrixToWorld;
                Matrix4x4 bipMatrix = bipInfo.Value.OrginBoneMatrixToWorld;
                // The offset is how much the Bip-to-foot vertical gap of the current skeleton
                // differs from that of the original one (see CaculateBipRootPos); it is added to
                // the Bip's original translation on the Y axis only.
                float bipOffset = CaculateBipRootPos(lBottomMatrix, rBottomMatrix, bipMatrix, new List<BoneInfo>(BoneInfos));
                int bipIndex = infos.FindIndex(bi => bi.BoneName == BipBoneName);
                BoneInfo bip = infos[bipIndex];
                bip.LocalTranslate = bip.OriginTranslation + new Vector3(0f, bipOffset, 0f);
                infos[bipIndex] = bip;
            }
            else
            {
                Debug.LogWarning("LBottomBoneName 或 RBottomBoneName 或 BipBoneName 骨骼信息为空!");
            }

            HumanDescription desc;
            CreateHumanDescription(out desc, infos.ToArray());
            Avatar newAvatar = AvatarBuilder.BuildHumanAvatar(gameObject, desc);
            newAvatar.name = "NewRegartingAvatar";

            // Parent is restored with an identity local transform whatever the object's local
            // transform was before the call.
            transform.parent = tempParent;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
            return newAvatar;
        }

        /// <summary>
        /// Clears the controller and avatar so the animator no longer drives the bones, leaving the
        /// rest pose; Bip_root's local position and rotation are cached and written back around the
        /// change. Expects a direct child named Bip_root, and does nothing when there is no
        /// animator or when no controller is assigned.
        /// </summary>
        public void ChangeRoleToTPos()
        {
            if (CurrentAnimator == null)
            {
                return;
            }
            Transform bipRoot = transform.Find("Bip_root");
            Vector3 position = bipRoot.localPosition;
            Quaternion rotation = bipRoot.localRotation;
            if (CurrentAnimator.runtimeAnimatorController != null)
            {
                CurrentAnimator.runtimeAnimatorController = null;
                CurrentAnimator.avatar = null;
            }
            bipRoot.localPosition = position;
            bipRoot.localRotation = rotation;
        }

        /// <summary>
        /// Human bone mapping comes from the style config and skeleton rest poses from the
        /// transforms; twist 0.5 for every limb, stretch 0.05, zero feet spacing and translation
        /// degrees of freedom enabled are fixed for every avatar built here.
        /// </summary>
        private void CreateHumanDescription(out HumanDescription desc, Transform[] RoleBones)
        {
            desc = new HumanDescription();
            List<HumanBone> humanBones;
            CreateHumanBones(out humanBones);
            List<SkeletonBone> skeletonBones;
            CreateSkeltonBones(RoleBones, out skeletonBones);
            desc.human = humanBones.ToArray();
            desc.skeleton = skeletonBones.ToArray();
            desc.upperArmTwist = 0.5f;
            desc.lowerArmTwist = 0.5f;
            desc.upperLegTwist = 0.5f;
            desc.lowerLegTwist = 0.5f;
            desc.armStretch = 0.05f;
            desc.legStretch = 0.05f;
            desc.feetSpacing = 0f;
            desc.hasTranslationDoF = true;
        }

        private void CreateHumanDescription(out HumanDescription desc, BoneInfo[] RoleBones)
        {
            desc = new HumanDescription();
            List<HumanBone> humanBones;
            CreateHumanBones(out humanBones);
            List<SkeletonBone> skeletonBones;
            CreateSkeltonBones(RoleBones, out skeletonBones);

            //角色根节点
            SkeletonBone rootBone = new SkeletonBone();
            rootBone.position = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
            rootBone.rotation = new Quaternion(transform.localRotation.x, transform.localRotation.y, transform.localRotation.z, transform.localRotation.w);
            rootBone.scale = new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z);
            rootBone.name = transform.name;
            skeletonBones.Add(rootBone);

            desc.human = humanBones.ToArray();
            desc.skeleton = skeletonBones.ToArray();
            desc.upperArmTwist = 0.5f;
            desc.lowerArmTwist = 0.5f;
            desc.upperLegTwist = 0.5f;
            desc.lowerLegTwist = 0.5f;
            desc.armStretch = 0.05f;
            desc.legStretch = 0.05f;
            desc.feetSpacing = 0f;
            desc.hasTranslationDoF = true;
        }

        private void CreateHumanBones(out List<HumanBone> humanbones)
        {
            humanbones = new List<HumanBone>();
            // Each configured entry pairs a Mecanim human bone name with a skeleton bone name and
            // keeps default muscle limits; the skeleton names must match BoneInfo names for the
            // avatar to build.
            foreach (BoneRetargetInfo retargetInfo in StyleConfig.BoneMappingHumanBone.Value.BonesRetargetConfig)
            {
                HumanBone humanBone = new HumanBone();
                humanBone.humanName = retargetInfo.HumanName;
                humanBone.boneName = retargetInfo.boneName;
                humanBone.limit.useDefaultValues = true;
                humanbones.Add(humanBone);
            }
        }

        /// <summary>
        /// Copies each BoneInfo's local translation, rotation and scale into a SkeletonBone of the
        /// same name; null or empty input gives an empty list, not null.
        /// </summary>
        private void CreateSkeltonBones(BoneInfo[] bones, out List<SkeletonBone> skeltonbones)
        {
            skeltonbones = new List<SkeletonBone>();
            if (bones == null || bones.Length == 0)
            {
                return;
            }
            foreach (BoneInfo info in bones)
            {
                SkeletonBone skeletonBone = new SkeletonBone();
                skeletonBone.position = new Vector3(info.LocalTranslate.x, info.LocalTranslate.y, info.LocalTranslate.z);
                skeletonBone.rotation = new Quaternion(info.LocalRotation.x, info.LocalRotation.y, info.LocalRotation.z, info.LocalRotation.w);
                skeletonBone.scale = new Vector3(info.LocalScale.x, info.LocalScale.y, info.LocalScale.z);
                skeletonBone.name = info.BoneName;
                skeltonbones.Add(skeletonBone);
            }
        }

        /// <summary>
        /// Same conversion from live transforms; null slots are skipped, so the result can be
        /// shorter than the input.
        /// </summary>
        private void CreateSkeltonBones(Transform[] bones, out List<SkeletonBone> skeltonbones)
        {
            skeltonbones = new List<SkeletonBone>();
            if (bones == null || bones.Length == 0)
            {
                return;
            }
            foreach (Transform bone in bones)
            {
                if (bone == null)
                    continue;
                SkeletonBone skeletonBone = new SkeletonBone();
                skeletonBone.position = new Vector3(bone.localPosition.x, bone.localPosition.y, bone.localPosition.z);
                skeletonBone.rotation = new Quaternion(bone.localRotation.x, bone.localRotation.y, bone.localRotation.z, bone.localRotation.w);
                skeletonBone.scale = new Vector3(bone.localScale.x, bone.localScale.y, bone.localScale.z);
                skeletonBone.name = bone.name;
                skeltonbones.Add(skeletonBone);
            }
        }

        private void InitHumanBoneRetargetInfo()
        {
        }

        /// <summary>
        /// Shows or hides every registered part model at once.
        /// </summary>
        public void EnableSkinBody(bool isenable)
        {
            foreach (RolePartObj part in ModelsInBody)
            {
                part.model.SetActive(isenable);
            }
        }
        #endregion

        /// <summary>
        /// Only resets the current animation state name to anim_idle.
        /// </summary>
        public void InitRoleInfo(AvatarRoleInfo info , bool isUpdateDmapChannel = true,bool isUpdateChannel = true)
        {
            CurrentAnimStateName = "anim_idle";
        }

        #region role
        private void CreateSkelton(Transform skelton)
        {
            // Unity names an instantiated copy with a clone suffix, so the source's name is
            // written back to keep name-based bone lookups working.
            Transform temp = Instantiate(skelton);
            RootBone = temp;
            RootBone.name = skelton.name;
            RootBone.parent = transform;
        }
        #endregion

        /// <summary>
        /// Matches parts by GetPartName(), then picks the one on the requested layer.
        /// </summary>
        public GameObject GetSkinModelByType(string type, int layer = 0)
        {
            if (string.IsNullOrEmpty(type))
            {
                return null;
            }

            var temp = ModelsInBody.FindAll(
                part => {
                    return part.GetPartName() == type;
                    }
                );
            var model = temp.Find(p => p.layer == layer);
            return model.model; 
        }

        /// <summary>
        /// Matches on the PartName field, unlike GetSkinModelByType, then selects by layer.
        /// </summary>
        public RolePartObj? GetSkinInfoByType(string type, int layer = 0)
        {
            if (string.IsNullOrEmpty(type))
            {
                return null;
            }

            var temp = ModelsInBody.FindAll(
                part => {
                    return part.PartName == type;
                    }
                );
            var partInfo = temp.Find(p => p.layer == layer);
            return partInfo;

        }
        #region CreateRole
        /// <summary>
        /// Adds an Animator with root motion when none is cached, builds the avatar from
        /// SkeletonInfos and assigns it through the avatar property, which destroys the previous
        /// avatar and rebinds. The role is detached during the build and re-parented with an
        /// identity local transform before the callback runs.
        /// </summary>
        public void CreateAvatar(Action callBack)
        {
            Transform tempParent = transform.parent;
            transform.parent = null;
            if (CurrentAnimator == null)
            {
                CurrentAnimator = gameObject.AddComponent<Animator>();
                CurrentAnimator.applyRootMotion = true;
            }
            Transform[] allBones = GetComponentsInChildren<Transform>();

            // A null result from CreateNewAvatar is still assigned, which removes and destroys the
            // animator's previous avatar.
            avatar = CreateNewAvatar(SkeletonInfos);

            transform.parent = tempParent;

            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;


            if (callBack != null)
            {
                callBack();
            }
        }

        public void CreateAnimator()
        {

            // Unlike CreateAvatar, this assigns the avatar directly, so the previous avatar is not
            // destroyed and no Rebind is forced; an existing Animator component is reused.
            Avatar avatar = CreateNewAvatar(SkeletonInfos);
            if (avatar == null)
            {
                Debug.Log("create avatar failed ,check the SkeletonInfos!! ");
                return;
            }
            Animator animator = gameObject.GetComponent<Animator>();
            if (animator == null)
                animator = gameObject.AddComponent<Animator>();
            animator.avatar = avatar;
            animator.applyRootMotion = true;
            animator.enabled = true;
        }


        #endregion


        #region BONE&MESH
        /// <summary>
        /// 对着梳理尽心重定向
        /// </summary>
        /// <param name="bones"></param>
        /// <param name="bindposes"></param>
        /// <param name="BonesMatrixInMesh"></param>
        private void CaculateAllBonesMatrixes(Transform[] bones, Matrix4x4[] bindposes, out List<Matrix4x4> BonesMatrixInMesh)
        {
            //变换矩阵
            Matrix4x4 transfromMatrix = new Matrix4x4();
            // With a half-turn angle of pi/2 the columns form a 90 degree rotation about X: cos is
            // about 0 and sin is 1, so (0,1,0) maps to (0,0,1) and (0,0,1) maps to (0,-1,0).
            float HalfStep = Mathf.PI / 2;
            transfromMatrix.SetColumn(0, new Vector4(1, 0, 0, 0));
            transfromMatrix.SetColumn(1, new Vector4(0, Mathf.Cos(HalfStep), Mathf.Sin(HalfStep), 0));
            transfromMatrix.SetColumn(2, new Vector4(0, -Mathf.Sin(HalfStep), Mathf.Cos(HalfStep), 0));
            transfromMatrix.SetColumn(3, new Vector4(0, 0, 0, 1));

            BonesMatrixInMesh = new List<Matrix4x4>();
            if (bones == null || bones.Length == 0 || bindposes == null)
            {
                return;
            }
            for (int i = 0; i < bones.Length; i++)
            {
                // bindposes is indexed by the bone index, so it needs at least as many entries as
                // bones.
                Matrix4x4 boneMatrixInMesh = transfromMatrix * bones[i].localToWorldMatrix * bindposes[i];//部位根目录转化矩阵 * 当前骨骼绝对转化矩阵 * 当前骨骼相反矩阵

                BonesMatrixInMesh.Add(boneMatrixInMesh);
            }
        }


        /// <summary>
        /// For each new bone, stores the index of the old bone with the same name, or -1; the inner
        /// loop has no break, so with duplicate names the last match wins.
        /// </summary>
        private void MappingBoneIndexInNewBones(Transform[] OldBones, Transform[] NewBones, out int[] BonesIndex)
        {
            BonesIndex = new int[NewBones.Length];
            for (int i = 0; i < NewBones.Length; i++)
            {
                int tempIndex = -1;
                for (int j = 0; j < OldBones.Length; j++)
                {
                    if (NewBones[i].name == OldBones[j].name)
                    {
                        tempIndex = j;
                    }
                }
                BonesIndex[i] = tempIndex;
            }
        }

        #endregion



        #region  role basical
        /// <summary>
        /// Each vertex takes 12 bytes, three 4-byte floats read in machine byte order, and the data
        /// is laid out in blocks of VertexCount vertices, ReadStartIndex choosing the block.
        /// Example: VertexCount 100 and ReadStartIndex 2 start at byte 2 * 100 * 12 = 2400 and read
        /// 1200 bytes.
        /// </summary>
        public static Vector3[] BytesToVector3List(byte[] bytes, int VertexCount,int ReadStartIndex = 0)
        {
            if (bytes == null) return null;

            // Only checks that the buffer holds one block; the chosen block must also fit, since
            // BlockCopy throws when the range runs past the end.
            if (bytes.Length/12 < VertexCount)
            {
                Debug.Log("获取DMAP数据越限,顶点数:"+VertexCount+",bytes长度:"+bytes.Length + ",获取数据索引:");
                return null;
            }

            var resultList = new List<Vector3>();
            //convert bytes to float,becauase assert is float
            int ReadVertexCount = VertexCount * 3;
            var floatArray = new float[ReadVertexCount];
            int length = floatArray.Length/3;

            int startIndex = ReadStartIndex * VertexCount * 4 * 3;

            // A block starting past the end of the buffer gives null with a log instead of an
            // exception.
            if (startIndex >= bytes.Length)
            {
                Debug.Log("获取DMAP数据越限 bytes长度:" + bytes.Length + ",获取数据索引:");
                return null;
            }
            System.Buffer.BlockCopy(bytes, startIndex, floatArray, 0, VertexCount * 4 * 3);
            for (int i = 0, j = 0; i < length; i++, j += 3)
            {
                var v = new Vector3();
                v.x = floatArray[j];
                v.y = floatArray[j + 1];
                v.z = floatArray[j + 2];
                resultList.Add(v);

            }
            return resultList.ToArray();
        }

        /// <summary>
        /// Reinterprets the whole buffer as packed floats; the length must be a multiple of 4 for
        /// the copy to fit. Example: 28 bytes give 7 floats, which make 2 vectors, the seventh
        /// float being dropped.
        /// </summary>
        public static Vector3[] BytesToVector3List(byte[] bytes)
        {
            if (bytes == null) return null;

            //convert bytes to float,becauase assert is float
            var floatArray = new float[bytes.Length / 4];
            int length = floatArray.Length / 3;
            var vector3Array = new Vector3[length];
            System.Buffer.BlockCopy(bytes, 0, floatArray, 0, bytes.Length);
            for (int i = 0, j = 0; i < length; i++, j += 3)
            {
                var v = new Vector3();
                v.x = floatArray[j];
                v.y = floatArray[j + 1];
                v.z = floatArray[j + 2];
                vector3Array[i] = v;
            }
            return vector3Array;
        }

        /// <summary>
        /// 获取byte[]并只复制必要的内存
        /// </summary>
        /// <returns></returns>
        public static byte[] GetBytes(byte[] bytes, int VertexCount, int ReadStartIndex)
        {
            // Same block layout as BytesToVector3List, 12 bytes per vertex, but returns the raw
            // bytes of one block for later conversion.
            int ByteLength = VertexCount * 4 * 3;//每个顶点的bytes区域
            byte[] Result = new byte[ByteLength];
            int startIndex = ReadStartIndex * VertexCount * 4 * 3;
            // A start past the end yields null; a block that starts inside but runs past the end
            // makes BlockCopy throw.
            if(startIndex >= bytes.Length)
            {
                Debug.Log("获取DMAP数据越限 bytes长度:" + bytes.Length +  ",获取数据索引:" + ReadStartIndex);
                Result = null;
            }
            else System.Buffer.BlockCopy(bytes, startIndex ,Result, 0,VertexCount*4*3);
            return Result;
        }
        #endregion


        #region Role Skeleton



        /// <summary>
        /// Keeps the caller's array itself, not a copy; later writes such as CreateNewAvatar's
        /// scale reset change the caller's data too.
        /// </summary>
        public void SaveSkeletonInfos(BoneInfo[] boneinfos)
        {
            SkeletonInfos = boneinfos;
        }



        /// <summary>
        /// Exposes the same stored array, so element changes through it alter the skeleton data
        /// every lookup uses.
        /// </summary>
        public BoneInfo[] BoneInfos
        {
            get
            {
                return SkeletonInfos;
            }
        }


        /// <summary>
        /// Ordinal comparison on the exact name; returns a copy of the first matching struct, or
        /// null when the skeleton is unset or has no such bone.
        /// </summary>
        public BoneInfo? QueryBoneInfo(string currentBoneName)
        {
             if (SkeletonInfos == null)
                return null;

            int count = SkeletonInfos.Length;
            for (int i = 0; i < count; i++)
                if (SkeletonInfos[i].BoneName.Equals(currentBoneName, StringComparison.Ordinal))
                    return SkeletonInfos[i];

            return null;
        }

        /// <summary>
        /// Returns the first BoneInfo satisfying the predicate, in stored order.
        /// </summary>
        public BoneInfo? QueryBoneInfo(Predicate<BoneInfo> predicate)
        {
            if (SkeletonInfos == null)
                return null;

            foreach (var p in SkeletonInfos)
            {
                if (predicate(p))
                    return p;
            }
            return null;
        }
        #endregion

        #region NewSkeleton
        /// <summary>
        /// the bindpose should be reset for linking animation;
        /// </summary>
        /// <param name="NewMesh"></param>
        public void SetMeshBindPose(Mesh NewMesh, Transform[] bones = null)
        {
            // bones is required despite its default; the bindpose array is built parallel to it,
            // so the renderer's bone order must match.
            int count = bones.Length;
            Matrix4x4[] bindposes = new Matrix4x4[count];
            for (int i = 0; i < count; i++)
            {
                string currentBoneName = bones[i].name;

                var BoneInfo = QueryBoneInfo(currentBoneName);

                // A bone with no stored info is logged and its entry keeps the array's default
                // value.
                if (!BoneInfo.HasValue)
                {
                    Debug.Log("bonename:" + currentBoneName);
                    continue;
                }
                else
                    bindposes[i] = BoneInfo.Value.BindPoseForAnimMatrix;

            }
            // The new array replaces every bindpose on the mesh at once.
            NewMesh.bindposes = bindposes;

        }
        #endregion
        #region 装备
        #region
        /// <summary>
        /// The model is re-parented under the role with an identity local transform, replaces any
        /// part with the same PartName, and gets a fresh BlendShapeInfo that reads the mesh's blend
        /// shapes as they are now.
        /// </summary>
        public void AddSkinPartToRole(RolePartObj bodypart)
        {
            GameObject bodyModel = bodypart.model;

            bodyModel.transform.SetParent(transform);
            bodyModel.transform.localPosition = Vector3.zero;
            bodyModel.transform.localRotation = Quaternion.identity;
            bodyModel.transform.localScale = Vector3.one;

            int existPartIndex = ModelsInBody.FindIndex(
                                    part =>
                                    {
                                        return part.PartName == bodypart.PartName;
                                    });
            if (existPartIndex == -1)
            {
                ModelsInBody.Add(bodypart);
            }
            else
            {
                ModelsInBody[existPartIndex] = bodypart;
            }
            BlendShapeInfo info = new BlendShapeInfo(bodypart.PartName, bodypart.model);
            int existIndex = BlendShpeInfosForModify.FindIndex(i =>
            {
                return i.PartName.Equals(bodypart.PartName, StringComparison.Ordinal);
            });
            if (existIndex == -1)
            {
                BlendShpeInfosForModify.Add(info);
            }
            else
            {
                BlendShpeInfosForModify[existIndex] = info;
            }
        }

        /// <summary>
        /// Every part whose PartName equals bodparttype is removed before the new set is added, so
        /// a part type can own several objects.
        /// </summary>
        public void AddSkinPartToRole(string bodparttype, RolePartObj[] bodyparts)
        {
            if (bodyparts == null || bodyparts.Length == 0)
                return;

            foreach (RolePartObj bodypart in bodyparts)
            {
                GameObject bodyModel = bodypart.model;
                bodyModel.transform.SetParent(transform);
                bodyModel.transform.localPosition = Vector3.zero;
                bodyModel.transform.localRotation = Quaternion.identity;
                bodyModel.transform.localScale = Vector3.one;
            }

            // A null list is created first; on an empty list there is nothing to remove.
            if (ModelsInBody == null || ModelsInBody.Count == 0)
            {
                if (ModelsInBody == null)
                    ModelsInBody = new List<RolePartObj>();
                ModelsInBody.AddRange(bodyparts);
            }


            else
            {
                var temp = ModelsInBody.RemoveAll(p => p.PartName == bodparttype);
                ModelsInBody.AddRange(bodyparts);
            }

            foreach (RolePartObj part in bodyparts)
            {
                // Blend shape entries are keyed by SubPartName when present, otherwise by
                // PartName, so sub-parts of one type keep separate entries.
                string partname = string.IsNullOrEmpty(part.SubPartName) ? part.PartName : part.SubPartName;
                BlendShapeInfo info = new BlendShapeInfo(partname, part.model);
                int existIndex = BlendShpeInfosForModify.FindIndex(i =>
                {
                    return i.PartName.Equals(partname, StringComparison.Ordinal);
                });
                if (existIndex == -1)
                {
                    BlendShpeInfosForModify.Add(info);
                }
                else
                {
                    BlendShpeInfosForModify[existIndex] = info;
                }
            }
        }
        #endregion

        #region 表情
        /// <summary>
        /// Delegates to the style's bone mapping; CreateNewAvatar uses it to choose which bones get
        /// unit scale.
        /// </summary>
        public bool IsHumanBone(string BoneName)
        {
            return StyleConfig.BoneMappingHumanBone.Value.IsHumanBone(BoneName);
        }

        /// <summary>
        /// 给BlendShape添加修改项,此功能仅用于编辑模式
        /// </summary>
        /// <param name="PartName"></param>
        /// <param name="BlendShapeName"></param>
        /// <param name="DeltaVertices"></param>
        /// <param name="DeltaNormals"></param>
        /// <param name="DeltaTangents"></param>
        /// <returns>动态blendshape在sharedMesh中索引</returns>
        public int AddBlendShape(string PartName, string BlendShapeName, Vector3[] DeltaVertices, Vector3[] DeltaNormals, Vector3[] DeltaTangents = null)
        {
            // Adds the shape to the part registered under this name and returns its dynamic index;
            // -1 means the part is not registered or BlendShapeInfo rejected the data.
            int index = BlendShpeInfosForModify.FindIndex(shape =>
            {
                return shape.PartName == PartName;
            });
            if (index == -1)
            {
                Debug.LogError("BlendShpeInfosForModify  has not partname!");
                return -1;
            }

            BlendShapeInfo info = BlendShpeInfosForModify[index];
            return info.AddBlendShape(BlendShapeName, DeltaVertices, DeltaNormals, DeltaTangents);

        }

        public void AddBlendShape(string PartName, GameObject model)
        {
            // Registers the model or replaces the existing entry; replacing drops the old entry's
            // dynamic index bookkeeping.
            int index = BlendShpeInfosForModify.FindIndex(shape =>
            {
                return shape.PartName == PartName;
            });
            if (index == -1)
            {
                BlendShapeInfo info = new BlendShapeInfo(PartName, model);
                BlendShpeInfosForModify.Add(info);
            }
            else
            {
                BlendShapeInfo info = new BlendShapeInfo(PartName, model);
                BlendShpeInfosForModify[index] = info;
            }
        }

        public void SetBlendShapeWeight(string PartName, float[] weights)
        {
            // Weights are indexed by dynamic blend shape index, in 0..1; see
            // BlendShapeInfo.SetWeights.
            int index = BlendShpeInfosForModify.FindIndex(shape =>
            {
                return shape.PartName == PartName;
            });
            if (index == -1)
            {
                Debug.LogError("BlendShpeInfosForModify  has not partname!");
                return;
            }

            BlendShapeInfo info = BlendShpeInfosForModify[index];
            info.SetWeights(weights);
        }

        public void SetBlendShapeWeight(string PartName, int BlendShapeIndex, float Weight)
        {
            // BlendShapeIndex is the dynamic index returned by AddBlendShape, not the mesh's own
            // blend shape index.
            int index = BlendShpeInfosForModify.FindIndex(shape =>
            {
                return shape.PartName == PartName;
            });
            if (index == -1)
            {
                Debug.LogError("BlendShpeInfosForModify  has not partname!");
                return;
            }

            BlendShapeInfo info = BlendShpeInfosForModify[index];
            info.SetWeight(BlendShapeIndex, Weight);

        }

        ///<summary>
        ///清除所有的形变 保存骨骼和形变
        ///</summary>
        public void ClearBlendShapesForModify()
        {
            // Strips dynamically added shapes from every registered part and keeps each part's
            // original shapes and their weights.
            foreach (var temp in BlendShpeInfosForModify)
            {
                temp.ClearAllTempBlendShapes();
            }
        }
        #endregion

        #region 显示控制
        /// <summary>
        /// Unknown part names are skipped; with duplicate names only the first matching part is
        /// toggled.
        /// </summary>
        public void SetModelPartsActive(List<string> partName, bool bActive)
        {
            for (int i = 0; i < partName.Count; i++)
            {
                int partIndex = ModelsInBody.FindIndex(m => m.PartName.Equals(partName[i]));
                if (partIndex == -1)
                {
                    continue;
                }
                ModelsInBody[partIndex].model.SetActive(bActive);
            }
        }
        #endregion
        /// <summary>
        /// Tracks shapes appended to one part's shared mesh at edit time. Each gets a dynamic index
        /// counted from 0, kept apart from the mesh's own indices, so callers can address added
        /// shapes without knowing how many original shapes the mesh has.
        /// </summary>
        public class BlendShapeInfo
        {
            public string PartName;
            public GameObject model;
            private int OrginBlendshapeCount;
            private SkinnedMeshRenderer CurSkinMesh = null;
            /// <summary>
            /// Captured once at construction; ClearAllTempBlendShapes rebuilds the mesh from these
            /// names.
            /// </summary>
            public List<string> OrginBlendShapeNames = new List<string>();
            /// <summary>
            /// Maps the mesh blend shape index of each appended shape to its dynamic index.
            /// Example: a mesh with 5 original shapes puts its first added shape at mesh index 5,
            /// dynamic 0, and the second at mesh index 6, dynamic 1.
            /// </summary>
            private Dictionary<int, int> AddBlendShpes = new Dictionary<int, int>();

            private int DynamicBlendShapeCount = 0;

            public static string BlenShapeName = "TempShape_";
            public BlendShapeInfo(string InPartName, GameObject InModel)
            {
                PartName = InPartName;
                model = InModel;

                // Without a SkinnedMeshRenderer the object stays usable but inert: AddBlendShape
                // and ClearAllTempBlendShapes check for the missing renderer and return.
                CurSkinMesh = model.GetComponent<SkinnedMeshRenderer>();
                if (CurSkinMesh == null)
                {
                    Debug.LogWarning("the model has not SkinnedMeshRenderer!!");
                    return;
                }
                // Duplicate shape names are kept once.
                OrginBlendshapeCount = CurSkinMesh.sharedMesh.blendShapeCount;
                for (int i = 0; i < OrginBlendshapeCount; i++)
                {
                    string soruceName = CurSkinMesh.sharedMesh.GetBlendShapeName(i);
                    if (!OrginBlendShapeNames.Contains(soruceName))
                    {
                        OrginBlendShapeNames.Add(soruceName);
                    }
                }

            }


            public int AddBlendShape(string BlendShapeName, Vector3[] DeltaVertices, Vector3[] DeltaNormals, Vector3[] DeltaTangents)
            {
                if (CurSkinMesh == null)
                {
                    Debug.Log("mesh for add is null");
                    return -1;
                }
                // The shared mesh is changed in place, so every renderer using this mesh sees the
                // new shape.
                Mesh mesh = CurSkinMesh.sharedMesh;

                if (DeltaVertices == null )
                {
                    Debug.Log("BlendshapeData is null!!" + BlendShapeName);
                    return -1;
                }

                // Blend shape deltas are per vertex, so the delta array length must equal the
                // mesh's vertex count.
                if(mesh.vertexCount != DeltaVertices.Length)
                {
                    Debug.LogWarningFormat("顶点数和dmap提供的顶点数不一致 ! part ： {0} vertices: {1} Dmap当前顶点数 ： {2} ", mesh.name, mesh.vertexCount, DeltaVertices.Length);
                    return -1;
                }

                int OrginBlendShapeCount = mesh.blendShapeCount;
                string addBlendShpeName = BlendShapeName;
                int BlendShapeIndex = mesh.GetBlendShapeIndex(BlendShapeName);
                int addBlendShpeIndex = -1;
                // A new name is appended as a single frame of weight 100, taking mesh index equal
                // to the previous blend shape count. The renderer's mesh is cleared and set again
                // around the change so the renderer picks up the new blend shape count.
                if (BlendShapeIndex == -1)
                {
                    CurSkinMesh.sharedMesh = null;
                    mesh.AddBlendShapeFrame(addBlendShpeName, 100, DeltaVertices, DeltaNormals, DeltaTangents);
                    CurSkinMesh.sharedMesh = mesh;

                    addBlendShpeIndex = DynamicBlendShapeCount;
                    DynamicBlendShapeCount++;
                    AddBlendShpes.Add(OrginBlendShapeCount, addBlendShpeIndex);
                }
                else
                {
                    // For an existing name the deltas are not updated; the recorded dynamic index
                    // is returned, or -1 when the name belongs to an original shape.
                    foreach (var f in AddBlendShpes)
                    {
                        if (f.Key == BlendShapeIndex)
                        {
                            addBlendShpeIndex = f.Value;
                        }
                    }
                }
                return addBlendShpeIndex;
            }

            /// <summary>
            /// 修改混合形状的权重
            /// </summary>
            /// <param name="weights"></param>
            public void SetWeights(float[] weights)
            {
                // weights[i] goes to dynamic index i; indices with no added shape log a warning
                // and are skipped.
                for (int i = 0; i < weights.Length; i++)
                {
                    SetWeight(i, weights[i]);
                }
            }

            /// <summary>
            /// 修改混合形状的权重
            /// </summary>
            /// <param name="BlendShapeIndex"></param>
            /// <param name="weight"></param>
            public void SetWeight(int BlendShapeIndex, float weight)
            {

                // Reverse lookup from dynamic index to mesh index. A match exists only after an
                // AddBlendShape that succeeded, which needs the renderer to be present.
                int shpeIndex = -1;
                foreach (var item in AddBlendShpes)
                {
                    if (item.Value == BlendShapeIndex)
                    {
                        shpeIndex = item.Key;
                        break;
                    }
                }
                if (shpeIndex == -1)
                {
                    Debug.LogWarning("cannot find blendshape:" + BlendShapeIndex);
                    return;
                }

                // Callers pass 0..1 and the renderer uses 0..100, so 0.35 becomes 35.
                float value = weight * 100;
                CurSkinMesh.SetBlendShapeWeight(shpeIndex, value);
                return;
            }

            public void ClearAllTempBlendShapes()
            {
                if(CurSkinMesh == null)
                {
                    Debug.LogWarningFormat("skinMesh is null partname : {0} ", PartName ?? "");
                    return;
                }
                // Only frame 0 of each original shape is saved, together with its current renderer
                // weight, before all shapes are cleared.
                var blendShapes = new List<BlendShapeData>();
                //先保存原始形变和权重
                var vertexCount = CurSkinMesh.sharedMesh.vertexCount;
                Mesh tempMesh = CurSkinMesh.sharedMesh;
                foreach (var orginName in OrginBlendShapeNames)
                {
                    var blendShape = new BlendShapeData()
                    {
                        Name = orginName,
                        DeltaVertices = new Vector3[vertexCount],
                        DeltaNormals = new Vector3[vertexCount],
                        DeltaTangents = new Vector3[vertexCount],
                    };
                    // Looks each saved name up again in the live mesh, so the snapshot follows the
                    // mesh's present order.
                    int shapeIndex = tempMesh.GetBlendShapeIndex(orginName);
                    tempMesh.GetBlendShapeFrameVertices(shapeIndex, 0, blendShape.DeltaVertices, blendShape.DeltaNormals, blendShape.DeltaTangents);
                    blendShape.Weight = CurSkinMesh.GetBlendShapeWeight(shapeIndex);
                    blendShapes.Add(blendShape);
                }
                //移除所有形变
                //重新添加原始Mesh上的形变,包括权重
                tempMesh.ClearBlendShapes();
                foreach (var shape in blendShapes)
                {
                    var frameIndex = CurSkinMesh.sharedMesh.GetBlendShapeIndex(shape.Name);
                    tempMesh.AddBlendShapeFrame(shape.Name, 100, shape.DeltaVertices, shape.DeltaNormals, shape.DeltaTangents);
                }
                // Reassigning the mesh makes the renderer take the rebuilt blend shape list;
                // weights are then restored by name.
                CurSkinMesh.sharedMesh = null;
                CurSkinMesh.sharedMesh = tempMesh;
                foreach (var shape in blendShapes)
                {
                    var frameIndex = CurSkinMesh.sharedMesh.GetBlendShapeIndex(shape.Name);
                    CurSkinMesh.SetBlendShapeWeight(frameIndex, shape.Weight);
                }

                // All dynamic shapes are gone, so dynamic indexing restarts at 0.
                AddBlendShpes.Clear();
                DynamicBlendShapeCount = 0;
            }
        }
        public struct AdditiveCollider
        {
            public int index;
            public float radius;
            public float height;
        }
        #endregion

        #region 顶点数据
        public void SaveClothConstraint(GameObject mesh)
        {
            Cloth temp = mesh.gameObject.GetComponent<Cloth>();
            ClothSkinningCoefficient[] cc = null;
            List<CapsuleCollider> capus = new List<CapsuleCollider>();
            List<ClothSphereColliderPair> sphere = new List<ClothSphereColliderPair>();
            if (temp != null)
            {
                cc = new ClothSkinningCoefficient[temp.coefficients.Length];
                temp.coefficients.CopyTo(cc, 0);
                for (int i = 0; i < temp.capsuleColliders.Length; i++)
                {
                    capus.Add(temp.capsuleColliders[i]);
                }

                for (int i = 0; i < temp.sphereColliders.Length; i++)
                {
                    sphere.Add(temp.sphereColliders[i]);
                }
            }
        }

        public void ReCoverClothConstraint(GameObject mesh, GameObject go, Transform SkeltonBone)
        {
            Cloth temp = mesh.gameObject.GetComponent<Cloth>();
            ClothSkinningCoefficient[] cc = null;
            List<CapsuleCollider> capus = new List<CapsuleCollider>();
            List<ClothSphereColliderPair> sphere = new List<ClothSphereColliderPair>();
            if (temp != null && cc != null)
            {
                go.GetComponent<Cloth>().coefficients = cc;

                CapsuleCollider[] cus = new CapsuleCollider[capus.Count];
                for (int i = 0; i < capus.Count; i++)
                {
                    Transform bone = null;
                    if (capus[i] != null)
                        bone = FindBone(capus[i].name, SkeltonBone);
                    if (bone != null)
                    {
                        cus[i] = bone.gameObject.AddComponent<CapsuleCollider>();
                        cus[i].center = capus[i].center;
                        cus[i].radius = capus[i].radius;
                        cus[i].height = capus[i].height;
                        cus[i].direction = capus[i].direction;
                    }
                }

                ClothSphereColliderPair[] spheres = new ClothSphereColliderPair[sphere.Count];
                for (int i = 0; i < sphere.Count; i++)
                {
                    if (sphere[i].first != null)
                    {
                        Transform bone = FindBone(sphere[i].first.name);
                        if (bone != null)
                        {
                            spheres[i].first = bone.gameObject.AddComponent<SphereCollider>();
                            spheres[i].first.center = sphere[i].first.center;
                            spheres[i].first.radius = sphere[i].first.radius;
                        }
                    }

                    if (sphere[i].second != null)
                    {
                        Transform bone = FindBone(sphere[i].second.name);
                        if (bone != null)
                        {
                            spheres[i].second = bone.gameObject.AddComponent<SphereCollider>();
                            spheres[i].second.center = sphere[i].second.center;
                            spheres[i].second.radius = sphere[i].second.radius;
                        }
                    }
                }
                go.GetComponent<Cloth>().capsuleColliders = cus;
                go.GetComponent<Cloth>().sphereColliders = spheres;
            }
        }

        #region 挂件
        /// <summary>
        /// Both arrays are filled on first use and then reused.
        /// </summary>
        private DynamicAttachObj[] DynamicObj = null;
        private AttachDoubleMesh[] attachObjs = null;

        public void EnablePendant(bool able)
        {
            if (DynamicObj == null)
            {
                // Without a parent the method returns at once, leaving the AttachDoubleMesh
                // objects untouched as well.
                if (transform.parent == null)
                {
                    return;
                }
                // Searches from the parent, so pendants on sibling objects are included.
                DynamicObj = transform.parent.GetComponentsInChildren<DynamicAttachObj>();
            }
            if (DynamicObj != null && DynamicObj.Length != 0)
            {
                for (int i = 0; i < DynamicObj.Length; i++)
                {
                    DynamicObj[i].gameObject.SetActive(able);
                    // Attachment is flagged as unfinished on every toggle.
                    DynamicObj[i].isAttachFinished = false;
                }
            }

            if (attachObjs == null)
                attachObjs = transform.GetComponentsInChildren<AttachDoubleMesh>();
            if (attachObjs != null && attachObjs.Length != 0)
            {
                // A destroyed component compares equal to null in Unity, so a dead first entry
                // triggers a fresh search.
                if (attachObjs[0] == null)
                    attachObjs = transform.GetComponentsInChildren<AttachDoubleMesh>();
                for (int i = 0; i < attachObjs.Length; i++)
                {
                    attachObjs[i].gameObject.SetActive(able);
                }
            }
        }
        #endregion
        #endregion

        #region 插件处理
        public List<PluginInfo> Plugins = new List<PluginInfo>();

        public Vector3 GetPluginBoneScale(string BoneNameToAttach)
        {
            // Returns unit scale whatever bone name is given.
            return new Vector3(1, 1, 1);

        }


        #endregion

        #region 道具
        public Dictionary<string, GameObject> props = new Dictionary<string, GameObject>();
        #endregion

        #region 动态加载

        public CreateMeshInDecalCamera decalCamera = null;

        #endregion
        //拷贝不会重排骨骼顺序
        private Transform CopyBone(Transform source)
        {
            Transform ret = GameObject.Instantiate(source) as Transform;

            for (int i = 0; i < source.childCount; ++i)
            {
                var temp = source.GetChild(i);
                Transform child = CopyBone(temp);
                child.parent = ret;
            }
            return ret;
        }

        #region 骨骼重算
        public Transform CreateRoleRootBone(Transform RootBoneForCook)
        {
            // Uses a direct child named Bip_root when present, otherwise the given transform
            // itself.
            Transform sourceRoot = RootBoneForCook.Find("Bip_root");
            if (sourceRoot == null)
            {
                sourceRoot = RootBoneForCook;
            }
            Transform newRoot = Instantiate(sourceRoot);
            // The fixed name replaces the clone suffix, since ChangeRoleToTPos looks the bone up
            // by this name.
            newRoot.name = "Bip_root";
            if (newRoot == null)
            {
                print("init rootbone failed");
                return null;
            }
            newRoot.parent = transform;
            newRoot.transform.localPosition = Vector3.zero;
            return newRoot;
        }

        /// <summary>
        /// Walks the tree depth first, placing each child at its parent's position plus the
        /// parent-to-child direction times the length measured between the same-named bones in
        /// Oldbones. Children are recursed after being moved, so each level is placed from already
        /// corrected parents.
        /// </summary>
        public void ReCulateChildBones(ref Transform bone, Transform[] Oldbones)
        {
            if (bone == null)
            {
                return;
            }
            for (int i = 0; i < bone.childCount; i++)
            {
                Transform child = bone.GetChild(i);
                if (child != null)
                {
                    float length = 0f;
                    Vector3 dir = Vector3.zero;
                    // If either name is missing from Oldbones, or Oldbones has fewer than two
                    // entries, length and direction stay zero and the child lands exactly on its
                    // parent.
                    GetBoneLengthAndDirByName(bone.name, child.name, Oldbones, out length, out dir);
                    ReculateBone(ref bone, ref child, length, dir);
                    ReCulateChildBones(ref child, Oldbones);
                }
            }
        }

        public void ReculateBone(ref Transform parentBone, ref Transform Bone, float ExpectBoneLength, Vector3 dir)
        {
            if (parentBone == null || Bone == null)
            {
                Debug.Log("parentBone or Bone is null!");
                return;
            }
            // Only the world position is set; the bone's rotation is kept, and a negative length
            // is treated as its absolute value.
            ExpectBoneLength = Mathf.Abs(ExpectBoneLength);
            Bone.position = parentBone.position + dir * ExpectBoneLength;
        }

        private void GetBoneDeltaVal(string boneName, int editType, out Vector3 deltVal, bool ischangeTwoBones = false)
        {
            deltVal = Vector3.zero;
            List<int> dmapIds;
            // Example: editType 0 and a bone named X read key "0_X"; if it lists ids 3 and 7, the
            // deltas under "3_0_X" and "7_0_X" are summed and missing keys add nothing.
            // dictBoneToDmapID must be set before this is called.
            if (dictBoneToDmapID.TryGetValue(editType + "_" + boneName, out dmapIds))
            {
                foreach (int dmapId in dmapIds)
                {
                    Vector3 delta = Vector3.zero;
                    if (dictDMapTransfer.TryGetValue(dmapId + "_" + editType + "_" + boneName, out delta))
                    {
                        deltVal = deltVal + delta;
                    }
                }
            }
        }

        public void ReculateDRBoneWithDMap(string boneName)
        {
            // Only the absence of the draw-line tree or of dictDMapTransfer stops the call early.
            if (BoneForDrawLine == null || dictDMapTransfer == null)
            {
                return;
            }
            // The bone is looked up twice, once in the draw-line copy and once in the role's own
            // tree; both must exist.
            Transform drawBone = FindBone(boneName, BoneForDrawLine);
            Transform bone = FindBone(boneName);
            if (drawBone == null || bone == null)
            {
                return;
            }
            Vector3 delta;
            //位移
            GetBoneDeltaVal(boneName, 0, out delta);
            // The draw copy is set from the bone's pre-change value plus delta and the bone is
            // then shifted by the same delta, so both end equal; repeated calls keep adding to the
            // bone.
            drawBone.localPosition = bone.localPosition + delta;
            bone.localPosition += delta;
            //旋转
            GetBoneDeltaVal(boneName, 1, out delta);
            drawBone.localEulerAngles = bone.localEulerAngles + delta;
            bone.localEulerAngles += delta;
            //缩放
            GetBoneDeltaVal(boneName, 2, out delta);
            drawBone.localScale = bone.localScale + delta;
            bone.localScale += delta;
        }

        private void RefreshRoleBones(Transform BoneNeedToRefresh)
        {
            if (BoneNeedToRefresh == null)
            {
                Debug.Log("there is no bone to Refresh!");
                return;
            }
            // Every same-named transform under the role gets the source's world position and
            // rotation; scale is left unchanged.
            Transform[] allBones = GetComponentsInChildren<Transform>();
            foreach (Transform bone in allBones)
            {
                if (bone.name == BoneNeedToRefresh.name)
                {
                    bone.transform.position = BoneNeedToRefresh.position;
                    bone.transform.rotation = BoneNeedToRefresh.rotation;
                }
            }
        }

        public void GetBoneLengthAndDirByName(string parentBoneName, string CurBoneName, Transform[] Oldbones, out float Length, out Vector3 dir)
        {
            Length = 0;
            dir = Vector3.zero;
            if (Oldbones.Length < 2)
            {
                return;
            }
            Transform parentBone = null;
            Transform curBone = null;
            // Stops scanning as soon as both names are found.
            foreach (Transform Bone in Oldbones)
            {
                if (CurBoneName == Bone.name)
                {
                    curBone = Bone;
                }
                if (parentBoneName == Bone.name)
                {
                    parentBone = Bone;
                }
                if (parentBone != null && curBone != null)
                {
                    break;
                }
            }
            if (parentBone == null || curBone == null)
            {
                return;
            }
            // World-space distance and unit direction. Example: parent at (0,1,0) and child at
            // (0,1,0.5) give length 0.5 and direction (0,0,1).
            Length = (curBone.position - parentBone.position).magnitude;
            dir = (curBone.position - parentBone.position);
            dir.Normalize();
        }

        public void AttachBones(SkinnedMeshRenderer NewRender)
        {
            List<Transform> oldBones = new List<Transform>(NewRender.bones);
            List<Transform> num = new List<Transform>(RootBone.GetComponentsInChildren<Transform>());
            List<Transform> tempBones = new List<Transform>();
            foreach (Transform bone in oldBones)
            {
                // Order is kept slot for slot, so the mesh's bone weight indices stay valid; a
                // bone with no same-named role bone leaves a null in its slot.
                Transform tempBone = num.Find(rb => rb.name.Equals(bone.name, StringComparison.Ordinal));

                tempBones.Add(tempBone);
            }

            // The renderer's root bone is swapped for the same-named role bone, so it must be
            // non-null on entry.
            NewRender.rootBone = num.Find(b => b.name.Equals(NewRender.rootBone.name, StringComparison.Ordinal));
            NewRender.bones = tempBones.ToArray();

        }

        private Transform FindExistParentBoneInAllBones(List<Transform> bones, Transform SelectBone)
        {
            if (bones == null || bones.Count == 0 || SelectBone == null)
            {
                return null;
            }
            // Walks up SelectBone's ancestors until one shares a name with a list entry; null once
            // the chain runs out.
            Transform temp = bones.Find(bone => bone.name == SelectBone.name);
            if (temp != null)
                return temp;
            return FindExistParentBoneInAllBones(bones, SelectBone.parent);
        }

        private void CopyArrayToList(Transform[] array, out List<Transform> list)
        {
            list = new List<Transform>();
            foreach (Transform bone in array)
            {
                list.Add(bone);
            }
        }

        /// <summary>
        /// For each vertex, each of the four influences is mapped from the source mesh's bone to
        /// the index of the same-named bone on the new renderer. When none exists, the nearest
        /// same-named role bone (or ancestor) is appended to the renderer's bones first. The source
        /// mesh needs at least as many vertices as the new one.
        /// </summary>
        private void RecaculateMeshWeightes(SkinnedMeshRenderer OrginMesh, SkinnedMeshRenderer NewMesh)
        {
            if (OrginMesh == null || NewMesh == null)
            {
                return;
            }
            int vertexCount = NewMesh.sharedMesh.vertexCount;
            int BindPosesCount = NewMesh.sharedMesh.bindposes.Length;
            List<Transform> tempBones = new List<Transform>();
            CopyArrayToList(NewMesh.bones, out tempBones);
            List<BoneWeight> newBoneWeights = new List<BoneWeight>();
            for (int vertexIndex = 0; vertexIndex < vertexCount; vertexIndex++)
            {
                int BoneIndex0 = OrginMesh.sharedMesh.boneWeights[vertexIndex].boneIndex0;
                int BoneIndex1 = OrginMesh.sharedMesh.boneWeights[vertexIndex].boneIndex1;
                int BoneIndex2 = OrginMesh.sharedMesh.boneWeights[vertexIndex].boneIndex2;
                int BoneIndex3 = OrginMesh.sharedMesh.boneWeights[vertexIndex].boneIndex3;
                BoneWeight tempBoneWeight = new BoneWeight();


                // An Adjust-suffixed bone falls back to its parent's index inside
                // GetBIndexInNewBonesByBone before the append path is taken.
                int boneindex = GetBIndexInNewBonesByBone(OrginMesh.bones[BoneIndex0], NewMesh.bones);
                if (boneindex == -1)
                {
                    Transform bone = GetBoneInRoleBones(OrginMesh.bones[BoneIndex0]);
                    AddNewBoneToSkinMeshBones(ref NewMesh, bone);
                    tempBoneWeight.boneIndex0 = GetBIndexInNewBonesByBone(bone, NewMesh.bones);
                    tempBoneWeight.weight0 = OrginMesh.sharedMesh.boneWeights[vertexIndex].weight0;
                }
                else
                {
                    tempBoneWeight.boneIndex0 = boneindex;
                    tempBoneWeight.weight0 = OrginMesh.sharedMesh.boneWeights[vertexIndex].weight0;
                }

                int boneindex1 = GetBIndexInNewBonesByBone(OrginMesh.bones[BoneIndex1], NewMesh.bones);
                if (boneindex1 == -1)
                {
                    Transform bone = GetBoneInRoleBones(OrginMesh.bones[BoneIndex1]);
                    AddNewBoneToSkinMeshBones(ref NewMesh, bone);
                    tempBoneWeight.boneIndex1 = GetBIndexInNewBonesByBone(bone, NewMesh.bones);
                    tempBoneWeight.weight1 = OrginMesh.sharedMesh.boneWeights[vertexIndex].weight1;
                }
                else
                {
                    tempBoneWeight.boneIndex1 = boneindex1;
                    tempBoneWeight.weight1 = OrginMesh.sharedMesh.boneWeights[vertexIndex].weight1;
                }

                int boneindex2 = GetBIndexInNewBonesByBone(OrginMesh.bones[BoneIndex2], NewMesh.bones);
                if (boneindex2 == -1)
                {
                    Transform bone = GetBoneInRoleBones(OrginMesh.bones[BoneIndex2]);
                    AddNewBoneToSkinMeshBones(ref NewMesh, bone);
                    tempBoneWeight.boneIndex2 = GetBIndexInNewBonesByBone(bone, NewMesh.bones);
                    tempBoneWeight.weight2 = OrginMesh.sharedMesh.boneWeights[vertexIndex].weight2;
                }
                else
                {
                    tempBoneWeight.boneIndex2 = boneindex2;
                    tempBoneWeight.weight2 = OrginMesh.sharedMesh.boneWeights[vertexIndex].weight2;
                }

                int boneindex3 = GetBIndexInNewBonesByBone(OrginMesh.bones[BoneIndex3], NewMesh.bones);
                if (boneindex3 == -1)
                {
                    Transform bone = GetBoneInRoleBones(OrginMesh.bones[BoneIndex3]);
                    AddNewBoneToSkinMeshBones(ref NewMesh, bone);
                    tempBoneWeight.boneIndex3 = GetBIndexInNewBonesByBone(bone, NewMesh.bones);
                    tempBoneWeight.weight3 = OrginMesh.sharedMesh.boneWeights[vertexIndex].weight3;

                }
                else
                {
                    tempBoneWeight.boneIndex3 = boneindex3;
                    tempBoneWeight.weight3 = OrginMesh.sharedMesh.boneWeights[vertexIndex].weight3;
                }

                // Influences mapped onto the same bone are merged into the earlier slot, keeping
                // the total weight. Example: bones [2,5,2,7] with weights [.4,.3,.2,.1] become
                // [.6,.3,0,.1].
                int[] boneArray = new int[4] { tempBoneWeight.boneIndex0, tempBoneWeight.boneIndex1, tempBoneWeight.boneIndex2, tempBoneWeight.boneIndex3 };
                float[] weightArray = new float[4] { tempBoneWeight.weight0, tempBoneWeight.weight1, tempBoneWeight.weight2, tempBoneWeight.weight3 };
                for (int m = 0; m < 4; m++)
                {
                    for (int j = m + 1; j < 4; j++)
                    {
                        if (boneArray[m] == boneArray[j])
                        {
                            weightArray[m] += weightArray[j];
                            weightArray[j] = 0;
                            break;
                        }
                    }
                }
                tempBoneWeight.weight0 = weightArray[0];
                tempBoneWeight.weight1 = weightArray[1];
                tempBoneWeight.weight2 = weightArray[2];
                tempBoneWeight.weight3 = weightArray[3];

                var weightPlus = tempBoneWeight.weight0 + tempBoneWeight.weight1 + tempBoneWeight.weight2 + tempBoneWeight.weight3;

                // A total below one is only logged with the vertex's indices and weights; the
                // weight is still stored.
                if (weightPlus < 0.9999999f)
                {
                    Debug.Log("weightPlus is not equal 1.0:is " + weightPlus);
                    Debug.Log("NewMesh:" + NewMesh.name);
                    Debug.Log("bonindex: " + tempBoneWeight.boneIndex0 + " boneindex: " + tempBoneWeight.boneIndex1 + " boneindex: " + tempBoneWeight.boneIndex2 + " boneindex: " + tempBoneWeight.boneIndex3);
                    Debug.Log("weight: " + tempBoneWeight.weight0 + " weight: " + tempBoneWeight.weight1 + " weightx: " + tempBoneWeight.weight2 + " weight: " + tempBoneWeight.weight3);
                }

                newBoneWeights.Add(tempBoneWeight);
            }
            // Written to the shared mesh, so every renderer using that mesh gets the new weights.
            NewMesh.sharedMesh.boneWeights = newBoneWeights.ToArray();
        }

        private void AddNewBoneToSkinMeshBones(ref SkinnedMeshRenderer render, Transform bone)
        {
            if (render == null || bone == null)
            {
                Debug.Log("newbone is null");
                return;
            }
            List<Transform> SkinMeshBones = new List<Transform>();
            // Appends at the end so existing bone indices stay valid; a null renderer or bone
            // leaves the array unchanged.
            CopyArrayToList(render.bones, out SkinMeshBones);
            SkinMeshBones.Add(bone);
            render.bones = SkinMeshBones.ToArray();
        }

        private Transform GetBoneInRoleBones(Transform CurBone)
        {
            Transform[] Allbones = RootBone.GetComponentsInChildren<Transform>();
            if (CurBone == null)
            {
                return null;
            }
            if (Allbones == null || Allbones.Length == 0)
            {
                return null;
            }
            // A same-named bone in the role's tree wins; otherwise the search repeats with
            // CurBone's parent, giving null when the chain ends.
            foreach (Transform bone in Allbones)
            {
                if (bone.name == CurBone.name)
                {
                    return bone;
                }
            }
            return GetBoneInRoleBones(CurBone.parent);
        }

        private int GetBIndexInNewBonesByBone(Transform Bone, Transform[] bones)
        {
            bool ret = false;
            int targetIndex = -1;
            if (Bone == null)
            {
                return targetIndex;
            }
            // First index with the same name; every entry of bones must be non-null.
            for (int j = 0; j < bones.Length; j++)
            {
                if (bones[j].name == Bone.name)
                {
                    targetIndex = j;
                    ret = true;
                    break;
                }
            }

            if (!ret)
            {
                string boneName = Bone.name;
                // A missing bone whose name ends in Adjust resolves to its parent's index,
                // recursively, so adjust bones share their parent's influence; any other missing
                // bone gives -1.
                if(boneName.EndsWith("Adjust"))
                {
                    targetIndex = GetBIndexInNewBonesByBone(Bone.parent, bones);
                }
                else
                {
                    return -1;
                }

            }
            return targetIndex;
        }

        private float CaculateBipRootPos(Matrix4x4 LorginBottomM, Matrix4x4 ROrginBottomM, Matrix4x4 BipBoneM, List<BoneInfo> Binfos)
        {
            Matrix4x4 lBottomMatrix = Matrix4x4.identity;
            Matrix4x4 rBottomMatrix = Matrix4x4.identity;
            Matrix4x4 bipMatrix = Matrix4x4.identity;
            BoneInfo bipInfo = Binfos.Find(b => b.BoneName == BipBoneName);
            BoneInfo lBottomInfo = Binfos.Find(b => b.BoneName == LBottomBoneName);
            BoneInfo rBottomInfo = Binfos.Find(b => b.BoneName == RBottomBoneName);
            // Current world matrices come from BoneMatrixToWorld in the list, while the arguments
            // carry the original ones.
            lBottomMatrix = lBottomInfo.BoneMatrixToWorld;
            rBottomMatrix = rBottomInfo.BoneMatrixToWorld;
            bipMatrix = bipInfo.BoneMatrixToWorld;

            //原始位置
            Vector3 orginLBottomPos = LorginBottomM.MultiplyPoint(Vector3.zero);
            Vector3 orginRBottomPos = ROrginBottomM.MultiplyPoint(Vector3.zero);
            Vector3 orginBipPos = BipBoneM.MultiplyPoint(Vector3.zero);
            //当前位置
            Vector3 lBottomPos = lBottomMatrix.MultiplyPoint(Vector3.zero);
            Vector3 rBottomPos = rBottomMatrix.MultiplyPoint(Vector3.zero);
            Vector3 bipPos = bipMatrix.MultiplyPoint(Vector3.zero);

            float lHeight = Mathf.Abs(bipPos.y - lBottomPos.y);
            float rHeight = Mathf.Abs(bipPos.y - rBottomPos.y);
            float offset = 0f;
            // The foot farther below Bip in the current skeleton is used. The result is the
            // current Bip-to-foot height minus the original one. Example: original Bip at y 1.0
            // over a toe at 0 and current Bip at 1.1 over a toe at 0 give 1.1 - 0 - 1.0 = 0.1.
            if (lHeight > rHeight)
            {
                Vector3 orginOffset = orginBipPos - orginLBottomPos;
                offset = bipPos.y - lBottomPos.y - orginOffset.y;
            }
            else
            {
                Vector3 orginOffset = orginBipPos - orginRBottomPos;
                offset = bipPos.y - rBottomPos.y - orginOffset.y;
            }
            return offset;
        }
        #endregion



    }
}

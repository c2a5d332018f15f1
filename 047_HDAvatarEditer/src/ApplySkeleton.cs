/*
 * Rebuilds a character's skeleton from the standard skeleton for its style and LOD, layers several
 * kinds of bone edits on it, and records per-bone local values plus three sets of bind-pose
 * matrices taken at different stages. Apply first resets or creates the root bone and applies shoe
 * bone resets, then snapshots the starting transforms. It then applies dmap adjust bones, shoe
 * bone deltas and adjust bones in that order, and captures a bind pose after each of those three
 * stages. A BoneInfo list and the transform list stay matched by index throughout, and the final
 * array is passed to the role through SaveSkeletonInfos. Static helpers copy local transforms by
 * bone name, test bones against the style's human-bone mapping, and build the 90-degree rotation
 * matrix that every bind pose uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static HDAvatarEditer.HDAvartarModule;
using System.Xml.Serialization;
using CommonUtility;

namespace HDAvatarEditer
{
    /// <summary>
    /// Skeleton stage of the character apply pipeline, reporting ApplyType.Skeleton and acting on
    /// its owner character.
    /// </summary>
    public class ApplySkeleton:ApplyBase
    {
       
        public ApplySkeleton(CharacterBase C):base(C)
        {

        }
        public override ApplyType Type
        {
            get { return ApplyType.Skeleton;}

        }
        /// <summary>
        /// Runs synchronously, so the callback fires before Apply returns. If the skeleton is
        /// missing, the method throws instead, and no bone is changed and no callback runs.
        /// </summary>
        public override void Apply(System.Action callback)
        {
            var C = Owner;
            // Both the skeleton data and its Skeleton object must exist. Otherwise the exception
            // message carries the character style and LOD level.
            if (C.Data.Skeleton == null || C.Data.Skeleton.Value.Skeleton == null)
            {
                string str = string.Format("骨骼为空！====（风格：{0}，精度：LOD{1}）====", C.CharacterStyle, C.CharacterLodLevel);

                throw new System.Exception(str);
            }
            Transform Rootbone = null;
            // An existing root bone is reused, and its local transforms are overwritten by name
            // from the standard skeleton. ResetSkeleton detaches it from its parent, so it has to
            // be re-parented under the role and its position zeroed afterwards.
            if (C.AvatarRole.RootBone != null)
            {
                ResetSkeleton(C.Data.Skeleton.Value.Skeleton.transform, C.AvatarRole.RootBone);
                Rootbone = C.AvatarRole.RootBone;
                Rootbone.parent = C.AvatarRole.transform;
                Rootbone.localPosition = Vector3.zero;
            }
            else
            {
                Rootbone = C.AvatarRole.CreateRoleRootBone(C.Data.Skeleton.Value.Skeleton.transform);
            }
            // Shoe skeleton bones are overwritten with stored local values before the snapshot
            // below, so those values count as the original pose.
            if (C.Data.ShoeSkeleton != null && C.Data.ShoeSkeleton != null && C.Data.ShoeSkeleton.Value.SkeletonModifyInfos != null && C.Data.ShoeSkeleton.Value.SkeletonModifyInfos.Count > 0)
            {
                foreach (var item in C.Data.ShoeSkeleton.Value.SkeletonModifyInfos)
                {
                    ResetSkeleton(item.BoneModifyInfo, Rootbone);
                }
            }
            List<BoneInfo> BoneList = new List<BoneInfo>();
            // Captured only once, so the hierarchy must not gain or lose bones afterwards. Every
            // later loop pairs BoneList[i] with BoneTransformList[i] by index. The root itself is
            // included, and bones on inactive GameObjects are left out.
            List<Transform> BoneTransformList = new List<Transform>(Rootbone.GetComponentsInChildren<Transform>());
            for (int i = 0; i < BoneTransformList.Count; i++)
            {
                var binfo = new BoneInfo();
                binfo.BoneName = BoneTransformList[i].name;
                binfo.OriginTranslation = BoneTransformList[i].localPosition;
                binfo.OriginRotation = BoneTransformList[i].localRotation;
                binfo.OriginScale = BoneTransformList[i].localScale;
                binfo.OrginParentMatrixToWorld = (BoneTransformList[i].parent == null) ? Matrix4x4.identity : BoneTransformList[i].parent.localToWorldMatrix;
                BoneList.Add(binfo);
            }
            var styleconfig = HDModuleHandle.ResMgr.GetRoleStyleConfig(C.CharacterStyle);
            // First stage: dmap adjust bones. Null dmaps and dmaps with no adjust bones are
            // skipped, and edits from different dmaps add up on the same bone.
            foreach (var dmapInfo in C.Data.CombineDmapDatas.Datas)
            {
                if (dmapInfo == null || dmapInfo.Value.AdjustBonesInDmap == null || dmapInfo.Value.AdjustBonesInDmap.Count == 0)
                {
                    continue;
                }
                foreach (var bone in BoneTransformList)
                {
                    // Only the first entry whose name matches exactly (ordinal, case-sensitive) is
                    // used per dmap. Later entries for the same bone in that dmap are ignored.
                    int modifyid = dmapInfo.Value.AdjustBonesInDmap.FindIndex(b => b.BoneName.Equals(bone.name, StringComparison.Ordinal));

                    if (modifyid == -1)
                    {
                        continue;
                    }
                    var modifyinfo = dmapInfo.Value.AdjustBonesInDmap[modifyid];
                    switch ((MODIFYBONETYPE)modifyinfo.modifyType)
                    {
                        case MODIFYBONETYPE.Position:
                            // Position and rotation edits add to the current local values.
                            // Rotation is added in Euler degrees.
                            bone.localPosition += modifyinfo.modifyParam;
                            break;
                        case MODIFYBONETYPE.Rotation:
                            bone.localEulerAngles += modifyinfo.modifyParam;
                            break;
                        case MODIFYBONETYPE.Scale:
                            // Bones the style maps to human bones are never rescaled. Any other
                            // bone has its scale multiplied per axis, e.g. (1,1,1) with a param of
                            // (1.1,1,0.9) gives (1.1,1,0.9).
                            if (!IsHumanBone(styleconfig, bone.name))
                            {
                                bone.localScale = new Vector3(bone.localScale.x * modifyinfo.modifyParam.x, bone.localScale.y * modifyinfo.modifyParam.y, bone.localScale.z * modifyinfo.modifyParam.z);
                            }
                            else
                            {
                                // For a human bone, each direct child is pushed along its local
                                // offset instead. For example, with bone scale (1,1,1) and a param
                                // of (1.2,1,1), the delta is (0.2,0,0), so a child at (1,0.5,0)
                                // moves to (1.2,0.5,0).
                                int childCount = bone.childCount;

                                for (int childIndex = 0; childIndex < childCount; childIndex++)
                                {
                                    Transform childTrs = bone.GetChild(childIndex);
                                    Vector3 deltaVect = modifyinfo.modifyParam - bone.localScale;
                                    Vector3 deltaChildPos = new Vector3(childTrs.localPosition.x * deltaVect.x, childTrs.localPosition.y * deltaVect.y, childTrs.localPosition.z * deltaVect.z);
                                    childTrs.localPosition += deltaChildPos;
                                }
                            }
                            break;
                    }
                }

            }
            // Every bind pose below uses the role's current local-to-world matrix, so the role's
            // placement is baked into the saved matrices.
            var worldM = C.AvatarRole.transform.localToWorldMatrix;
            var BoneRotationM = new Matrix4x4();
            // Rotation of 90 degrees about X, mapping Y to Z and Z to -Y. It is identical to
            // GetMeshRotationMatrix.
            var rangle = Mathf.PI / 2;

            BoneRotationM.SetColumn(0, new Vector4(1, 0, 0, 0));
            BoneRotationM.SetColumn(1, new Vector4(0, Mathf.Cos(rangle), Mathf.Sin(rangle), 0));
            BoneRotationM.SetColumn(2, new Vector4(0, -Mathf.Sin(rangle), Mathf.Cos(rangle), 0));
            BoneRotationM.SetColumn(3, new Vector4(0, 0, 0, 1));
            // Bind pose after the dmap stage: bone world-to-local times role local-to-world times
            // the inverse mesh rotation. It maps rotated mesh space into each bone's space.
            for (int i = 0; i < BoneTransformList.Count; i++)
            {
                var tmp = BoneList[i];
                tmp.BoneParentMatrixToWorld = (BoneTransformList[i].parent == null) ? Matrix4x4.identity : BoneTransformList[i].parent.localToWorldMatrix;
                var bpose = BoneTransformList[i].worldToLocalMatrix * worldM * BoneRotationM.inverse;
                tmp.BindPoseForShapeMatrix = bpose;
                BoneList[i] = tmp;
            }
            // Second stage: shoe bone deltas. Each delta targets the first transform with its
            // exact name, and names not found are skipped without notice.
            foreach (var shoesBone in C.Data.ShoesBoneDatas.Datas)
            {
                if (shoesBone == null || shoesBone == null)
                {
                    continue;
                }
                foreach (var item in shoesBone.Value.DeltaBoneInfos)
                {
                    if (string.IsNullOrEmpty(item.boneName))
                    {
                        Debug.Log("the bone name is null!");
                        continue;
                    }
                    var deltab = BoneTransformList.FirstOrDefault(b =>
                    {
                        return b.name.Equals(item.boneName, StringComparison.Ordinal);
                    });
                    if (deltab == null || deltab == null)
                    {
                        continue;
                    }


                    // Position and Euler rotation deltas are added before the scale check, so they
                    // apply even when the scale is unchanged.
                    deltab.localPosition += item.Position;
                    deltab.localEulerAngles += item.Rotation.eulerAngles;
                    // Scale is touched only when it differs from the bone's current scale. A
                    // non-human bone then has its scale multiplied, and a human bone shifts its
                    // children as in the dmap stage.
                    if (item.Scale != deltab.localScale)
                    {
                        // This overload looks up the style config by name on each call, unlike the
                        // cached styleconfig used elsewhere.
                        if (!IsHumanBone(C.CharacterStyle, deltab.name))
                        {
                            deltab.localScale = new Vector3(deltab.localScale.x * item.Scale.x, deltab.localScale.y * item.Scale.y, deltab.localScale.z * item.Scale.z);
                        }
                        else
                        {
                            int childCount = deltab.childCount;
                            for (int childIndex = 0; childIndex < childCount; childIndex++)
                            {
                                Transform childTrs = deltab.GetChild(childIndex);
                                Vector3 deltaVect = item.Scale - deltab.localScale;
                                Vector3 deltaChildPos = new Vector3(childTrs.localPosition.x * deltaVect.x, childTrs.localPosition.y * deltaVect.y, childTrs.localPosition.z * deltaVect.z);
                                childTrs.localPosition += deltaChildPos;
                            }
                        }
                    }

                }
            }
            // Captures local values and the shape bind pose after the shoe stage. Human bones use
            // their current world matrix, while other bones use the inverse of the info's
            // OrginBoneMatrixToWorld.
            for (int i = 0; i < BoneTransformList.Count; i++)
            {
                var tmp = BoneList[i];
                Vector3 trans = BoneTransformList[i].localPosition;
                Quaternion rot = BoneTransformList[i].localRotation;
                Vector3 scale = BoneTransformList[i].localScale;
                tmp.LocalTranslate = trans;
                tmp.LocalRotation = rot;
                tmp.LocalScale = scale;
                tmp.BoneParentMatrixToWorld = (BoneTransformList[i].parent == null) ? Matrix4x4.identity : BoneTransformList[i].parent.localToWorldMatrix;
                var bpose = (IsHumanBone(styleconfig, tmp.BoneName)) ? BoneTransformList[i].worldToLocalMatrix * worldM * BoneRotationM.inverse : tmp.OrginBoneMatrixToWorld.inverse * worldM * BoneRotationM.inverse;
                tmp.BPoseForShapeWithoutModelBone = bpose;
                BoneList[i] = tmp;
            }


            // apply adjust bones
            foreach (var adb in C.Data.AdjustBones.Datas)
            {
                if (adb == null)
                {
                    continue;
                }
                // Adjust bones flagged isChangeBindPos are not applied here, so they have no
                // effect on the transforms or on the animation bind pose below.
                if (adb.Value.isChangeBindPos)
                {
                    continue;
                }                
                foreach (Transform tx in BoneTransformList)
                {
                    string tmpstr = tx.name;
                    if (!tmpstr.Equals(adb.Value.BoneName, StringComparison.Ordinal))
                    {
                        continue;
                    }
                    switch ((MODIFYBONETYPE)adb.Value.modifyType)
                    {
                        case MODIFYBONETYPE.Position:
                            tx.localPosition += adb.Value.modifyParam;
                            break;
                        case MODIFYBONETYPE.Rotation:
                            tx.localEulerAngles += adb.Value.modifyParam;
                            break;
                        case MODIFYBONETYPE.Scale:
                            if (!IsHumanBone(styleconfig, tmpstr))
                            {
                                tx.localScale = new Vector3(tx.localScale.x * adb.Value.modifyParam.x, tx.localScale.y * adb.Value.modifyParam.y, tx.localScale.z * adb.Value.modifyParam.z);
                            }
                            else
                            {
                                int childCount = tx.childCount;

                                for (int childIndex = 0; childIndex < childCount; childIndex++)
                                {
                                    var childTrs = tx.GetChild(childIndex);
                                    var deltaVect = adb.Value.modifyParam - tx.localScale;
                                    var deltaChildPos = new Vector3(childTrs.localPosition.x * deltaVect.x, childTrs.localPosition.y * deltaVect.y, childTrs.localPosition.z * deltaVect.z);
                                    childTrs.localPosition += deltaChildPos;
                                }
                            }
                            break;
                    }
                    // Stops at the first transform with a matching name, so only one bone per
                    // adjust entry is changed, even if names repeat in the hierarchy.
                    break;
                }
            }

            // Final pass after all edits. The local values written here replace those from the
            // previous pass, and this bind pose becomes the animation bind pose.
            for (int i = 0; i < BoneTransformList.Count; i++)
            {
                var tmp = BoneList[i];
                Vector3 trans = BoneTransformList[i].localPosition;
                Quaternion rot = BoneTransformList[i].localRotation;
                Vector3 scale = BoneTransformList[i].localScale;
                tmp.LocalTranslate = trans;
                tmp.LocalRotation = rot;
                tmp.LocalScale = scale;
                tmp.BoneParentMatrixToWorld = (BoneTransformList[i].parent == null) ? Matrix4x4.identity : BoneTransformList[i].parent.localToWorldMatrix;
                var bpose = (IsHumanBone(styleconfig,tmp.BoneName)) ? BoneTransformList[i].worldToLocalMatrix * worldM * BoneRotationM.inverse : tmp.OrginBoneMatrixToWorld.inverse * worldM * BoneRotationM.inverse;
                tmp.BindPoseForAnimMatrix = bpose;
                BoneList[i] = tmp;
            }

            // The root bone is stored and the bone infos are saved only after every stage has
            // finished.
            C.AvatarRole.RootBone = Rootbone;
            C.AvatarRole.SaveSkeletonInfos(BoneList.ToArray());

            // Only editable characters register this apply with the owner.
            if (C.IsSupportEdit)
            {
                C.UpdateApplyInst(this);
            }
            if (callback != null)
            {
                callback();
            }
        }
        public override void RemoveApply()
        {

        }

        /// <summary>
        /// Builds bone infos straight from existing transforms, with origin and current local
        /// values equal and only the animation bind pose filled in. The output follows the input
        /// order, and an empty array gives an empty result.
        /// </summary>
        public static BoneInfo[] SaveBoneTranformToInfo(string styleName,Transform[] bones,Matrix4x4 ModelLcalToWorldM)
        {
            List<BoneInfo> BoneList = new List<BoneInfo>();
            for (int i = 0; i < bones.Length; i++)
            {
                var binfo = new BoneInfo();
                binfo.BoneName = bones[i].name;
                binfo.OriginTranslation = bones[i].localPosition;
                binfo.OriginRotation = bones[i].localRotation;
                binfo.OriginScale = bones[i].localScale;
                binfo.OrginParentMatrixToWorld = (bones[i].parent == null) ? Matrix4x4.identity : bones[i].parent.localToWorldMatrix;

                Vector3 trans = bones[i].localPosition;
                Quaternion rot = bones[i].localRotation;
                Vector3 scale = bones[i].localScale;
                binfo.LocalTranslate = trans;
                binfo.LocalRotation = rot;
                binfo.LocalScale = scale;
                binfo.BoneParentMatrixToWorld = (bones[i].parent == null) ? Matrix4x4.identity : bones[i].parent.localToWorldMatrix;
                // The human-bone test looks up the style by name for every bone, and the mesh
                // rotation matrix is rebuilt on each iteration.
                var bpose = (IsHumanBone(styleName, binfo.BoneName)) ? bones[i].worldToLocalMatrix * ModelLcalToWorldM * GetMeshRotationMatrix().inverse : binfo.OrginBoneMatrixToWorld.inverse * ModelLcalToWorldM * GetMeshRotationMatrix().inverse;
                binfo.BindPoseForAnimMatrix = bpose;
                BoneList.Add(binfo);
            }
            return BoneList.ToArray();
        }
        /// <summary>
        /// Works on a fresh copy of the skeleton. It renames repeated bone names in the copy and
        /// destroys the copy's bones whose names contain "Adjust", along with their children.
        /// </summary>
        private void DestoryAdjustBone(CharacterBase C,Transform Skeleton)
        {
            var ids = new List<string>();
            var BoneTransformList = Skeleton.GetComponentsInChildren<Transform>();
            var origin_bones = new List<Transform>(BoneTransformList);

            var clonedSkeleton = GameObject.Instantiate(Skeleton);
            var BoneNewTransformList = clonedSkeleton.GetComponentsInChildren<Transform>();


            List<Transform> destory_bones = new List<Transform>();
            List<string> bone_names = new List<string>();
            foreach (var bone in BoneNewTransformList)
            {
                if (bone == null)
                {
                    continue;
                }
                // Counts earlier bones with this name. For example, the third bone named Spine is
                // renamed Spine_2.
                var list = bone_names.FindAll(name => name == bone.name);
                if (list != null && list.Count > 0)
                {
                    bone_names.Add(bone.name);
                    bone.name = bone.name + "_" + list.Count.ToString();
                }
                else
                {
                    bone_names.Add(bone.name);
                }
                // The test uses the name after any rename. Children destroyed with a parent
                // compare equal to null later and are skipped.
                if (bone.name.Contains("Adjust"))
                {
                    GameObject.DestroyImmediate(bone.gameObject);
                }
            }
        }
        /// <summary>
        /// A missing config is logged and the bone is treated as non-human, so callers take the
        /// scale-multiplying path.
        /// </summary>
        public static bool IsHumanBone(RoleStyleConfig StyleConfig,string BoneName)
        {
            if (StyleConfig == null)
            {
                Debug.Log("StyleConfig is null ! ");
                return false;
            }
            return StyleConfig.BoneMappingHumanBone.Value.IsHumanBone(BoneName);
        }
        public static bool IsHumanBone(string styleName, string BoneName)
        {

            RoleStyleConfig StyleConfig = HDModuleHandle.ResMgr.GetRoleStyleConfig(styleName);
            if (StyleConfig == null)
            {
                Debug.LogFormat("StyleConfig is null ! :{0}", styleName);
                return false;
            }
            return StyleConfig.BoneMappingHumanBone.Value.IsHumanBone(BoneName);
        }
        /// <summary>
        /// Same 90-degree rotation about X as in Apply. Mathf.Cos(PI/2) in float is close to zero
        /// but not exactly zero.
        /// </summary>
        public static Matrix4x4 GetMeshRotationMatrix()
        {
            var BoneRotationM = new Matrix4x4();
            var rangle = Mathf.PI / 2;

            BoneRotationM.SetColumn(0, new Vector4(1, 0, 0, 0));
            BoneRotationM.SetColumn(1, new Vector4(0, Mathf.Cos(rangle), Mathf.Sin(rangle), 0));
            BoneRotationM.SetColumn(2, new Vector4(0, -Mathf.Sin(rangle), Mathf.Cos(rangle), 0));
            BoneRotationM.SetColumn(3, new Vector4(0, 0, 0, 1));
            return BoneRotationM;
        }
        /// <summary>
        /// 标准骨骼上的每个骨骼，在当前骨骼树上找到相同名字的骨骼，并且强制改变其transfrom信息，
        /// </summary>
        public static void ResetSkeleton(Transform StandardSkeleton, Transform SkeletonForReset)
        {
            // Works on a temporary copy, so the standard skeleton's own transforms are never
            // changed.
            var cSkeleton = GameObject.Instantiate(StandardSkeleton.gameObject);
            var clonedSkeleton = cSkeleton.transform;
            if (clonedSkeleton == null || SkeletonForReset == null)
            {
                Debug.Log("StandardSkeleton or SkeletonForReset is null!!");
                return;
            }
            var cSkeletonTransfrom = clonedSkeleton;
            // Both roots are detached from their parents. Callers that need the target kept in
            // place must re-parent it afterwards, as Apply does.
            cSkeletonTransfrom.parent = null;
            SkeletonForReset.parent = null;

            // The copy's root is set to the identity transform, so a target root with the same
            // name also ends up at zero position, identity rotation and unit scale.
            cSkeletonTransfrom.transform.localPosition = Vector3.zero;
            cSkeletonTransfrom.transform.localRotation = Quaternion.identity;
            cSkeletonTransfrom.transform.localScale = Vector3.one;


            var standardbonelist = cSkeletonTransfrom.GetComponentsInChildren<Transform>();
            var boneforreset = SkeletonForReset.GetComponentsInChildren<Transform>();
            var len = boneforreset.Length;
            for (int i = 0; i < len; i++)
            {
                var rbone = boneforreset[i];
                if (rbone == null)
                {
                    continue;
                }
                // The first standard bone with an exact matching name supplies all three local
                // values. Target bones with no counterpart are logged and left unchanged.
                var standardbone = standardbonelist.FirstOrDefault(b => b.name.Equals(rbone.name, StringComparison.Ordinal));
                if (standardbone == null)
                {
                    Debug.LogFormat("cannot find bone in standardbone,bonename: {0}", rbone.name);
                    continue;
                }
                rbone.localPosition = standardbone.localPosition;
                rbone.localRotation = standardbone.localRotation;
                rbone.localScale = standardbone.localScale;
            }
            cSkeletonTransfrom.parent = cSkeleton.transform;
            // The temporary copy is destroyed immediately, so no extra hierarchy stays in the
            // scene.
            if(cSkeleton!=null)GameObject.DestroyImmediate(cSkeleton);

        }
        /// <summary>
        /// Overwrites bones by name from stored BoneInfo local values without detaching anything.
        /// Every standard entry is checked, so when names repeat, the last matching entry wins.
        /// </summary>
        public static void ResetSkeleton(List<BoneInfo> standardboneList, Transform SkeletonForReset)
        {
            Debug.LogFormat(CommonUtility.CommonUtility.ToRed("重置 换鞋 骨架 "));
            var boneforreset = SkeletonForReset.GetComponentsInChildren<Transform>();
            var len = boneforreset.Length;
            for (int i = 0; i < len; i++)
            {
                var rbone = boneforreset[i];
                if (rbone == null)
                {
                    continue;
                }
                var bonenameRbone = rbone.name;
                var len2 = standardboneList.Count;
                for (int j= 0; j < len2; j++)
                {
                    var bonenameS = standardboneList[j].BoneName;
                    if (bonenameS.Equals(bonenameRbone, StringComparison.Ordinal))
                    {
                        rbone.localPosition = standardboneList[j].LocalTranslate;
                        rbone.localRotation = standardboneList[j].LocalRotation;
                        rbone.localScale = standardboneList[j].LocalScale;
                    }
                }

            }      

        }
    }
}

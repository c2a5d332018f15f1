/*
 * Applies a character's beard data as slot plugins. With edit support enabled, any earlier beard
 * apply registered on the owner is removed first, each beard entry is turned into a plugin
 * instance with its materials and recorded in slotInst, and this object is then registered as the
 * owner's current beard apply. A separate helper attaches virtual and mirror skeleton components
 * so a beard plugin follows the parts that accept beards.
 */
using System;
using UnityEngine;

namespace HDAvatarEditer
{
    public class ApplyBeard : ApplySlot
    {
        public ApplyBeard( CharacterBase C):base(C)
        {

        }
        public override ApplyType Type
        {
            get
            {
                return ApplyType.Beard;
            }
        }

        /// <summary>
        /// With no beard data only the callback runs.
        /// </summary>
        public override void Apply(Action callback)
        {
            var C = Owner;
            // All three checks are needed: missing container, missing array or zero entries all
            // skip straight to the callback.
            if (C.Data.BeardDatas != null && C.Data.BeardDatas.Datas!=null && C.Data.BeardDatas.Datas.Length > 0)
            {
                if(C.IsSupportEdit)
                {
                    // Removing the earlier instance before adding new plugins keeps a single beard
                    // set on an editable character.
                    var instOld = Owner.GetApplyInst(Type);
                    if(instOld!=null)
                    {
                        instOld.RemoveApply();
                    }
                }

                foreach (var beard in C.Data.BeardDatas.Datas)
                {
                    // Each beard's plugin instance and config build the slot entry, its textures
                    // go on with an empty extra argument, and the result is kept in slotInst.
                    var href = SetPluginInfo(beard.Value.PlguinInst, beard.Value.plguinconfig);
                    AddPluginMat(href, beard.Value.plguinTexes, "");
                    slotInst.Add(href);
                }

                if (Owner.IsSupportEdit)
                {
                    // Registering lets the next Apply of this type find and remove this instance.
                    Owner.UpdateApplyInst(this);
                }

                // The callback runs synchronously in both branches, after the plugins are added.
                if (callback != null)
                    callback();
            }
            else if (callback != null)
                callback();
        }

        protected void AddSelfAdaptionAnim(RetargetAvatar Avatarrole, GameObject plugin)
        {
            // Add SelfAdaptionAnim
            GameObject[] clothertlobjs = Avatarrole.QueryParts(desc => { return desc.isAcceptBeard; });
            // One VirtualSkeleton is added to each part whose descriptor has isAcceptBeard set.
            foreach (var clothertlobj in clothertlobjs)
            {
                VirtualSkeleton virtualSkeleton = clothertlobj.AddComponent<VirtualSkeleton>();
                virtualSkeleton.VirtualSkeletonRenderer = clothertlobj.GetComponentInChildren<SkinnedMeshRenderer>();
                virtualSkeleton.RootBone = Avatarrole.RootBone.gameObject;

                // A MirrorSkeleton and a VirtualBoneSystem are added to the plugin on each loop
                // pass, so two matching parts give the plugin two of each, each bound to a
                // different part.
                MirrorSkeleton mirrorSkeleton = plugin.AddComponent<MirrorSkeleton>();
                mirrorSkeleton.MirrorSkeletonRenderer = plugin.GetComponentInChildren<SkinnedMeshRenderer>();
                mirrorSkeleton.RootBone = mirrorSkeleton.MirrorSkeletonRenderer.rootBone.gameObject;

                VirtualBoneSystem virtualBoneSystem = plugin.AddComponent<VirtualBoneSystem>();
                virtualBoneSystem.Role = Avatarrole;
                virtualBoneSystem.Virtual = virtualSkeleton;
                virtualBoneSystem.Mirror = mirrorSkeleton;
                virtualBoneSystem.Init(Avatarrole.type);
                // Init uses the avatar type before AdjustVirtualBone, so the order of these two
                // calls matters.
                virtualBoneSystem.AdjustVirtualBone();
            }
        }
    }
}

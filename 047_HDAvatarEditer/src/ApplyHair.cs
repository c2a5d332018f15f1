/*
 * Attaches a hair plugin to the character as a slot and sets its materials. When no hair data is
 * loaded, Apply only invokes the callback. Otherwise it removes the registered Hair instance,
 * attaches the loaded object through SetPluginInfo, records it in CurHairInst and slotInst, and
 * runs AddPluginMat for two shader names. RemoveApply reverses this: it drops the object from
 * slotInst, detaches it, destroys the colliders held by its DynamicBone components, and destroys
 * the object.
 */
using HDAvatarEditer;
using System.Collections.Generic;
using UnityEngine;
namespace HDAvatarEditer
{
    public class ApplyHair : ApplySlot
    {
        public override ApplyType Type
        {
            get
            {
                return ApplyType.Hair;
            }
        }

        /// <summary>
        /// The hair object currently attached; subclasses set it too, so the inherited RemoveApply
        /// tears down whichever object they attached.
        /// </summary>
        protected GameObject CurHairInst = null;

        public ApplyHair(CharacterBase C) : base(C)
        {

        }
        public override void Apply(System.Action callback)
        {
            CharacterBase C = Owner;
            if (!C.Data.HairData.HasValue)
            {
                callback?.Invoke();
                return;
            }
            // The previous instance of this type is removed before the new hair is attached.
            IApply applyinst = Owner.GetApplyInst(Type);
            if(applyinst != null )
            {
                applyinst.RemoveApply();
            }
            LoadHairResult datas = C.Data.HairData.Value;
                GameObject inst = SetPluginInfo(datas.HairInst,
                     datas.hairconfig);
                CurHairInst = inst;
                slotInst.Add(CurHairInst);
                // AddPluginMat runs once per shader name, for the hair plugin shader and for the
                // second shader below.
                AddPluginMat(datas.HairInst, datas.hairTexes, CharacterBase.HairPluginShaderName);
            //这个是用于拿到头发的第二套shader的
            string shadername2 = "ND/NDShaderMobileCharacter (Specular Opaque)";
            AddPluginMat(datas.HairInst, datas.hairTexes, shadername2);

            if (Owner.IsSupportEdit)
            {
                //1.记录贴片的完整数据，目前仅保存最新一个
                    Owner.UpdateApplyInst(this);
            }
            callback?.Invoke();
        }

        /// <summary>
        /// For every body part that accepts hair, adds a VirtualSkeleton to the part plus a
        /// MirrorSkeleton and a SelfAdaptionSystem to the plugin, then runs Adaption, so each such
        /// part adds another pair of components to the same plugin. A null bone only logs a
        /// warning.
        /// </summary>
        protected void AddSelfAdaptionAnim(RetargetAvatar Avatarrole, GameObject plugin, Transform ExtraBoneForModify)
        {
            if (ExtraBoneForModify == null)
            {
                Debug.LogWarning("the bone for modifyhair is null！");
                return;
            }
            var array = Avatarrole.QueryParts(desc => desc.isAcceptHair);
            foreach (var desk in array)
            {
                VirtualSkeleton vns = desk.AddComponent<VirtualSkeleton>();
                vns.VirtualSkeletonRenderer = desk.GetComponentInChildren<SkinnedMeshRenderer>();
                vns.RootBone = (Avatarrole.RootBone).gameObject;
                MirrorSkeleton ms = plugin.AddComponent<MirrorSkeleton>();
                ms.MirrorSkeletonRenderer = plugin.GetComponentInChildren<SkinnedMeshRenderer>();
                ms.RootBone = (ms.MirrorSkeletonRenderer.rootBone).gameObject;
                SelfAdaptionSystem adapin = plugin.gameObject.AddComponent<SelfAdaptionSystem>();
                adapin.Hairobj = ms;
                adapin.VirtualSkin = vns;
                adapin.Role = Avatarrole;
                if (ExtraBoneForModify != null)
                    adapin.ExtraBoneForModify = ExtraBoneForModify.transform;
                adapin.Adaption(false, false, Avatarrole.type);
            }
        }

        public override void RemoveApply()
        {
            if (CurHairInst != null)
            {
                slotInst.Remove(CurHairInst);
                CurHairInst.transform.parent = null;
                if (null != CurHairInst)
                {
                    var dbs = CurHairInst.GetComponentsInChildren<DynamicBone>();
                    for (int i = 0; i < dbs.Length; i++)
                    {
                        // Colliders are removed from the end backwards, so each removal from
                        // m_Colliders leaves the indices still to visit unchanged.
                        for (int j = dbs[i].m_Colliders.Count - 1; j >= 0; j--)
                        {
                            var collider = dbs[i].m_Colliders[j];
                            dbs[i].m_Colliders.Remove(collider);
                            MonoBehaviour.DestroyImmediate(collider);
                        }
                    }
                    Debug.Log("DestroyImmediate====" + CurHairInst.name);
                    MonoBehaviour.DestroyImmediate(CurHairInst.transform.gameObject);
                }
                MonoBehaviour.DestroyImmediate(CurHairInst);
            }
        }
    }
}

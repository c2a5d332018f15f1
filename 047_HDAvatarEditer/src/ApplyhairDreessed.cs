/*
 * Attaches a dressed-hair plugin the same way ApplyHair attaches hair, but it reads
 * HairDressedDatas, registers under the HairDressed type and fills materials for the hair plugin
 * shader only. Removal is inherited, so RemoveApply tears down the object kept in CurHairInst and
 * slotInst.
 */
using HDAvatarEditer;
using UnityEngine;

namespace HDAvatarEditer
{
    public class ApplyhairDreessed : ApplyHair
    {

        public ApplyhairDreessed(CharacterBase C) : base(C) {  }
        public override ApplyType Type
        {
            get
            {
                return ApplyType.HairDressed;
            }
        }
        public override void Apply( System.Action callback)
        {
            CharacterBase C = Owner;
            if (!C.Data.HairDressedDatas.HasValue)
            {
                callback?.Invoke();
                return;
            }
            IApply applyinst = Owner.GetApplyInst(Type);
            if (applyinst != null)
            {
                applyinst.RemoveApply();
            }
            if (!C.Data.HairDressedDatas.HasValue)
            {
                callback?.Invoke();
                return;
            }
                LoadHairDressedResult datas = C.Data.HairDressedDatas.Value;
                GameObject curinst = SetPluginInfo(datas.HairInst, datas.hairconfig);
                CurHairInst = curinst;
                slotInst.Add(CurHairInst);
                AddPluginMat(datas.HairInst, datas.hairTexes, CharacterBase.HairPluginShaderName);

            if (Owner.IsSupportEdit)
            {
                //1.记录贴片的完整数据，目前仅保存最新一个
                    Owner.UpdateApplyInst(this);
            }
            callback?.Invoke();
        }
    }
}

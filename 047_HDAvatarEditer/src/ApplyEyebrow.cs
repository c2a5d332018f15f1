/*
 * Applies a character's eyebrow plugin with the hair slot logic. When no eyebrow data is loaded it
 * only invokes the callback. Otherwise it removes the apply instance registered for the Eyebrow
 * type, attaches the loaded object through SetPluginInfo, and fills its materials from the loaded
 * textures. Texture keys are built from the character's physique and from each shader property
 * that the resource manager lists for the eyebrow shader.
 */
using static HDAvatarEditer.HDAvartarModule;
using HDAvatarEditer;
using System.Collections.Generic;
using UnityEngine;

namespace HDAvatarEditer
{
    public class ApplyEyebrow : ApplyHair
    {
        GameObject CurEyebrowInst = null;
        public ApplyEyebrow(CharacterBase C) : base(C)
        {

        }
        public override ApplyType Type
        {
            get
            {
                return ApplyType.Eyebrow;
            }
        }
        public override void Apply(System.Action callback)
        {
            CharacterBase C = Owner;
            if (!C.Data.EyeBrowData.HasValue)
            {
                callback?.Invoke();
                return;
            }
            // The previous eyebrow apply is removed before the new eyebrows are attached.
            IApply applyinst = Owner.GetApplyInst(Type);
            if (applyinst != null)
            {
                applyinst.RemoveApply();
            }
            LoadEyeBrowResult datas = C.Data.EyeBrowData.Value;
            GameObject inst = SetPluginInfo(datas.HairInst,
                 datas.hairconfig);
            CurEyebrowInst = inst;
          
            // Textures are set for the eyebrow shader only, unlike hair, which handles two shader
            // names.
            AddPluginMat(datas.HairInst, datas.hairTexes,ModifierDataEyebrow.EyeBrowShader);

            if (Owner.IsSupportEdit)
            {
                //1.记录贴片的完整数据，目前仅保存最新一个
                    Owner.UpdateApplyInst(this);
            }
            callback?.Invoke();
        }


        /// <summary>
        /// Overrides the hair version: every material on every skinned renderer under the plugin
        /// goes through SetTexture, whatever its shader.
        /// </summary>
        protected override void AddPluginMat(GameObject plugin, Dictionary<string, Texture2D> plguinTexes, string shadername)
        {
            if (plugin != null)
            {
                var skins = plugin.GetComponentsInChildren<SkinnedMeshRenderer>();
                for (int i = 0; i < skins.Length; i++)
                {
                    Material[] mats = skins[i].sharedMaterials;
                    for (int j = 0; j < mats.Length; j++)
                    {
                        SetTexture(plguinTexes, mats[j], j);
                    }
                    skins[i].materials = mats;
                }
            }
        }

        /// <summary>
        /// Builds one asset bundle key per shader property: a physique string "P" and property
        /// "_MainTex" give "P_Brows_MainTex.assetbundle"; properties without a matching key keep
        /// their current texture.
        /// </summary>
        protected override void SetTexture(Dictionary<string, Texture2D> plguinTexes, Material mat, int matindex)
        {
            var randstrs = HDModuleHandle.ResMgr.GetShaderProptery(Owner.CharacterStyle, ModifierDataEyebrow.EyeBrowShader);
            string PhysiqueAssetBundleName = Owner.GetRolePhysique().ToString();
            foreach (var item in randstrs)
            {
                string texstr = string.Format("{0}_Brows{1}.assetbundle", PhysiqueAssetBundleName, item);
                if (plguinTexes.ContainsKey(texstr))
                {
                    mat.SetTexture(item, plguinTexes[texstr]);
                }
            }
        }
    }
}

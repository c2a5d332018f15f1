/*
 * Applies the character's skin color data to the body part materials. For each skin template entry
 * and each body part, it finds the part's skin material info for the character's physique and the
 * template's category. It then switches matching materials between the light and dark skin-color
 * modes, sets the template texture and applies the tint values. An apply with no skin color data
 * only runs the callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using CommonUtility;
namespace HDAvatarEditer
{ 
    public class ApplySkinColor:ApplyBase
    {

        public ApplySkinColor(CharacterBase C):base(C)
        {

        }
        public override ApplyType Type
        { 
            get { return ApplyType.SkinColor; }
        }

        public override void Apply(System.Action callback)
        {
            var C = Owner;
            // Missing skin color is not an error. The callback still runs, but the apply is not
            // registered with the owner.
            if (C.Data.SkinColor == null)
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }
            var skincol = C.Data.SkinColor.Value;
            List<RolePartObj> rolelist = C.AvatarRole.ModelsInBody;
            // Later template entries that match the same part overwrite textures and values set by
            // earlier ones.
            foreach (var partcolor in skincol.SkinTemplatelist)
            {
                foreach (var rolepart in rolelist)
                {
                    var rpd = C.AvatarRole.StyleConfig.QueryPartDescriptor(rolepart.PartName);

                    // Parts with no material info for the current physique are logged and skipped.
                    // A part also needs an info whose TexCombineName matches the template's
                    // category.
                    var roleMat = rpd.Value.QuerySkinMatInfo(m => { return m.RoleType == C.GetRolePhysique(); });
                    if (roleMat == null)
                    {
                        Debug.LogFormat("matinfo is null  ! : {0} ", rolepart.PartName);
                        continue;
                    }
                    var SkinMatInfo = roleMat.Value.QuerySkinMatInfo(m => { return m.TexCombineName == partcolor.BodypartCate; });
                    if (SkinMatInfo == null)
                    {
                        continue;
                    }
                    var body = rolepart.model;
                    if (body == null)
                    {
                        continue;
                    }
                    var render = body.GetComponent<SkinnedMeshRenderer>();
                    // These are shared materials, so the changes reach every renderer that uses
                    // the same material assets, not just this character.
                    var mats = render.sharedMaterials;

                    for (int j = 0; j < mats.Length; j++)
                    {
                        // Only materials whose name contains the role default material name, or
                        // whose shader name contains the style's shader name, are recolored.
                        if (mats[j].name.Contains(RetargetAvatar.RoleDefaltMatInClothName) || mats[j].shader.name.Contains(C.AvatarRole.StyleConfig.Style.Value.ShaderName))
                        {
                            // The two modes exclude each other: one keyword is enabled, the other
                            // disabled, and the unused texture is cleared.
                            if (skincol.isDarken)
                            {
                                mats[j].EnableKeyword("DARKSKINCOL_TYPE");
                                mats[j].DisableKeyword("LIGHTSKINCOL_TYPE");
                                mats[j].SetTexture("_LightSkinColTex", null);
                                mats[j].SetTexture("_DarkSkinColTex", partcolor.SkinTemplate);
                            }
                            else
                            {
                                mats[j].EnableKeyword("LIGHTSKINCOL_TYPE");
                                mats[j].DisableKeyword("DARKSKINCOL_TYPE");
                                mats[j].SetTexture("_DarkSkinColTex", null);
                                mats[j].SetTexture("_LightSkinColTex", partcolor.SkinTemplate);
                            }
                            mats[j].SetFloat("_ModDegree", skincol.modDegree);
                            mats[j].SetColor("_SkinMultiColor", skincol.modCol);

                        }
                    }
                    // The possibly changed array is assigned back to the renderer.
                    render.sharedMaterials = mats;
                }
            }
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


    }
}

/*
 * An apply type for materials whose Apply only invokes the callback. Its helper GetMatInfo finds a
 * material's relative texture info in the character's serialized skin and cloth lists by comparing
 * file names without extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace HDAvatarEditer
{
    public class ApplyMaterial : ApplyBase
    {
        public ApplyMaterial(CharacterBase C) : base(C)
        {

        }
        public override ApplyType Type 
        {
            get
            {
                return ApplyType.Material;
            }
        }
        public override void Apply(Action callback) 
        {
            callback?.Invoke();
        }
        //替换材质球其他设置
        public override void RemoveApply()
        {
           
        }
        /// <summary>
        /// Matching ignores folder and extension, e.g. "Mats/Body.mat" matches an entry named
        /// "Body.mat". Skin entries come before cloth entries, so a skin match wins. An empty name,
        /// both lists empty, or no match gives null.
        /// </summary>
        protected MatRelativeTex? GetMatInfo(string MatResName)
        {
            if (string.IsNullOrEmpty(MatResName))
                return default(MatRelativeTex?);
            var MatName = Path.GetFileNameWithoutExtension(MatResName);
            if ((Owner.CharacterSerializedata.SkinMatRelatives.Count == 0) && (Owner.CharacterSerializedata.ClothMatRelatives.Count == 0))
            {
                return default(MatRelativeTex?);
            }
            List<MatRelativeTex?> temp = new List<MatRelativeTex?>();
            temp.AddRange(Owner.CharacterSerializedata.SkinMatRelatives);
            temp.AddRange(Owner.CharacterSerializedata.ClothMatRelatives);
            var Index = temp.FindIndex(minfo => Path.GetFileNameWithoutExtension(minfo.Value.Matname) == MatName);
            if (Index == -1)
                return default(MatRelativeTex?);
            return temp[Index];
        }
    }
}

/*
 * Describes a beard attachment as editable modifier data and holds the loaded result.
 * ModifierDataBeard turns its mesh Path and the style's hair-shader texture properties into
 * resource ids. It reuses ids already recorded on the character and otherwise builds assetbundle
 * ids. It writes and reads itself under a ModifierData_Beard XML element. LoadBeardResult carries
 * the loaded instance, config and textures, and is copied to and from the character's beard data
 * by Name.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace HDAvatarEditer
{
    public struct ModifierDataBeard : IModifierData
    {
        public string PluginType;
        /// <summary>
        /// Asset path of the beard mesh; its file name without extension also prefixes every
        /// texture name built in GetBeardTexes.
        /// </summary>
        public string Path;
        public string pluginName;
        public bool Unique;

        public ModifierDataBeard(string InbeardType = "",string InassetPath = "", string InbeardName = "",bool InisUnique = true)
        {
            PluginType = InbeardType;
            Path = InassetPath;
            pluginName = InbeardName;
            Unique = InisUnique;
        }

        public MODIFIER_TYPE Type
        {
            get { return MODIFIER_TYPE.Beard; }
        }

        public string Name
        {
            // Joins PluginType with the text of the bool, so type "Beard" with Unique true gives
            // "BeardTrue".
            get { return PluginType + Unique; }
        }

        public void Serialize(XmlNode parentnode)
        {
            var node = parentnode.OwnerDocument;
            var beardnode = node.CreateElement("ModifierData_Beard");
            parentnode.AppendChild(beardnode);
            // The fields are written onto the new child element, not onto parentnode itself.
            SerializeHelper.SerializeXML(this, beardnode);
        }
        public void Deserialize(XmlNode node)
        {
            // Fields are filled in place through ref, replacing the current values of this struct.
            SerializeHelper.DeserializeXML(ref this, node);
        }

        public List<ResId> CollectResources(string styleName,CharacterInfo info)
        {
            var result = new List<ResId>();
            var beardlocalp = Path;
            // The mesh id always comes first in the list, and the loader later picks it out again
            // by Path. An id already recorded on the character is reused; otherwise one is built
            // from Path with an empty first part.
            var resId = info.QueryRoleId(id => id.LocalResName == beardlocalp);
            if(resId.HasValue)
                result.Add(resId.Value);
            else
                result.Add(new ResId("",beardlocalp,"assetbundle"));

            var beardtexes = GetBeardTexes(styleName, info);
            result.AddRange(beardtexes);
            return result;
        }
        public List<ResId> GetBeardTexes(string style, CharacterInfo info)
        {
            var beardtexNames = new List<string>();
            var result = new List<ResId>();
            // Texture property names of the hair plugin shader for this style; each one yields two
            // texture names below.
            var uvs = HDAvartarModule.HDModuleHandle.ResMgr.GetShaderProptery(style, CharacterBase.HairPluginShaderName);

            // Index is the outer loop, so there are 2 × property count names. Path "b/b01.prefab"
            // with properties A and B gives b01-0-A, b01-0-B, b01-1-A, b01-1-B, each ending in
            // .assetbundle.
            for (var index = 0; index < 2; index++)
                foreach (var uv in uvs)
                {
                    var beardname = System.IO.Path.GetFileNameWithoutExtension(Path);

                    var beardtex = beardname + "-" + index + "-" + uv + ".assetbundle";
                    beardtexNames.Add(beardtex);
                }

            foreach (var item in beardtexNames)
            {
                // Each name resolves like the mesh: a recorded id if one matches, else a new
                // assetbundle id, so the result has one entry per name.
                var resId = info.QueryRoleId(resid => resid.LocalResName == item);

                if(resId.HasValue)
                    result.Add(resId.Value);
                else
                    result.Add(new ResId("",item,"assetbundle"));
            }
            return result;
        }
        public bool CheckExist(CharacterBase C)
        {
            throw new System.NotImplementedException();
        }

        public bool isSingleValue()
        {
            return false;
        }

        public float GetValue()
        {
            return float.Epsilon;
        }
    }
    public struct LoadBeardResult:ILoadedData
    {
        string _name;
        readonly MODIFIER_TYPE _type;
        List<ResId> _resIds;
        public GameObject PlguinInst;
        public PLUGIN_CONFIG plguinconfig;
        public Dictionary<string, Texture2D> plguinTexes;

        public string Name { get => _name; set => _name = value; }
        public MODIFIER_TYPE Type { get => MODIFIER_TYPE.Beard; }
        public List<ResId> RelativeResIdList { get => _resIds; set => _resIds = value; }

        public void SaveToCharacterData(CharacterBase C)
        {
            C.Data.BeardDatas.UpdateData(this);
        }

        public void LoadFromCharacterData(CharacterBase C)
        {
            // The lookup uses Name, so Name must be set first. When nothing is stored the struct
            // keeps its values; otherwise it is replaced wholesale, RelativeResIdList included.
            var data = C.Data.BeardDatas.GetData(Name);
            if(data.HasValue)
                this = data.Value;
        }
    }

}

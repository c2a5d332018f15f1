/*
 * Describes the hair modifier: the plugin type, asset path, plugin name and a uniqueness flag. It
 * writes itself to and reads itself from XML, and it lists the resource ids needed to load the
 * hair asset and its per-shader-property textures. Ids already known to the character info are
 * reused, and any other name is turned into a new assetbundle id.
 */
using System.Collections.Generic;
using System.Xml;

namespace HDAvatarEditer
{
    public struct ModifierDataHair : IModifierData
    {
        public static string ModifierBoneName = "HairBone.assetbundle";
        public static string HairShaderName = "AR/Matcap_Unlit_Mutiply_hair_twopass";
        public string PluginType;
        public string Path;
        public string pluginName;
        public bool Unique;

        /// <summary>
        /// All parameters are optional, so the constructor with no arguments gives empty strings
        /// and Unique true.
        /// </summary>
        public ModifierDataHair(string InhairType = "", string InassetPath = "", string InhairName = "", bool InisUnique = true)
        {
            PluginType = InhairType;
            Path = InassetPath;
            pluginName = InhairName;
            Unique = InisUnique;
        }

        public MODIFIER_TYPE Type
        {
            get
            {
                return MODIFIER_TYPE.Hair;
            }
        }

        public string Name
        {
            // For example, PluginType "long" with Unique true gives "longTrue".
            get { return PluginType + Unique.ToString(); }
        }

        /// <summary>
        /// Adds a "ModifierData_Hair" element under parentnode and lets SerializeHelper write this
        /// struct's fields into it; Deserialize reads them back with the same helper.
        /// </summary>
        public void Serialize(XmlNode parentnode)
        {
            var root = parentnode.OwnerDocument;
            var mdnode = root.CreateElement("ModifierData_Hair");
            parentnode.AppendChild(mdnode);
            SerializeHelper.SerializeXML(this, mdnode);
        }

        public void Deserialize(XmlNode node)
        {
            SerializeHelper.DeserializeXML(ref this, node);
        }

        /// <summary>
        /// Always returns exactly one id for Path: the character's existing id whose local name
        /// equals Path, or else a new assetbundle id with that name.
        /// </summary>
        public List<ResId> CollectResources(string styleName, CharacterInfo info)
        {
            var result = new List<ResId>();
            var hairobjname = Path;
            var hid = info.QueryRoleId(lid => lid.LocalResName == hairobjname);
            if (hid.HasValue)
            {
                result.Add(hid.Value);
            }
            else
            {
                result.Add(new ResId("", hairobjname, "assetbundle"));
            }
            return result;
        }

        public List<ResId> GetHairTexGuids(string styleName, CharacterInfo info)
        {
            List<string> names = new List<string>();
            const int texNum = 2;

            for (int i = 0; i < texNum; i++)
            {
                var shaderpropterys = HDAvartarModule.HDModuleHandle.ResMgr.GetShaderProptery(styleName, CharacterBase.HairPluginShaderName);

                if (shaderpropterys == null)
                {
                }
                else
                {
                    foreach (var t in shaderpropterys)
                    {
                        string fileName = System.IO.Path.GetFileNameWithoutExtension(Path);
                        string spiecaltextname = fileName + "-" + i + "-" + t + ".assetbundle";
                        names.Add(spiecaltextname);
                    }

                }
            }
            List<ResId> infos = new List<ResId>();

            // Each name is resolved like in CollectResources: the character's existing id if one
            // matches, otherwise a new assetbundle id.
            foreach (var item in names)
            {
                var rid = info.QueryRoleId(lid => lid.LocalResName == item);
                if (rid.HasValue)
                {
                    infos.Add(rid.Value);
                }
                else
                {
                    infos.Add(new ResId("", item, "assetbundle"));
                }
            }
            return infos;
        }

        public bool CheckExist(CharacterBase C)
        {
            return false;
        }

        public bool isSingleValue()
        {
            return false;
        }

        public float GetValue()
        {
            // Returns the smallest positive float rather than zero.
            return float.Epsilon;
        }
    }
}

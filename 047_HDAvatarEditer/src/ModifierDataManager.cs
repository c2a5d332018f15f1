/*
 * Describes a plugin modifier by its type, asset path, name and uniqueness flag, and turns it into
 * resource ids to load. CollectResources gives the id of the plugin object itself. GetPluginTexes
 * builds texture ids from the asset's file name and the property suffixes the resource manager
 * lists for the hair plugin shader. XML storage goes through SerializeHelper under a
 * ModifierData_Plugin element. LoadPluginResult holds the loaded object and config, and is stored
 * in and read back from the character's PluginDatas by Name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using System.IO;
using CommonUtility;

namespace HDAvatarEditer
{
    public partial struct ModifierDataPlugin : IModifierData
    {
        public string PluginType;
        public string Path;
        public string pluginName;
        public bool Unique;

        public ModifierDataPlugin(string InpluginType = "", string InassetPath = "", string pInluginName = "", bool InisUnique = true)
        {
            PluginType = InpluginType;
            Path = InassetPath;
            pluginName = pInluginName;
            Unique = InisUnique;
        }


        public MODIFIER_TYPE Type
        {
            get
            {
                return MODIFIER_TYPE.Plugin;
            }
        }

        public string Name
        {
            // For example, PluginType "Hat" with pluginName "cap01" gives "Hat_cap01".
            get { return PluginType + "_" + pluginName; }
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
            return 0;
        }

        public void Serialize(XmlNode parentnode)
        {
            XmlDocument xmldoc = parentnode.OwnerDocument;
            XmlNode modnode = xmldoc.CreateElement("ModifierData_Plugin");
            // The element is attached to the parent before SerializeHelper fills it.
            parentnode.AppendChild(modnode);
            SerializeHelper.SerializeXML<ModifierDataPlugin>(this, modnode);
        }

        public void Deserialize(XmlNode node)
        {
            SerializeHelper.DeserializeXML(ref this,node);
        }
        public List<ResId> CollectResources(string styleName,CharacterInfo info)
        {
            List<ResId> RelativeResIdList = new List<ResId>();

            string plguinobjname = Path;
            // Uses the character's own id whose LocalResName equals Path, or else a new
            // assetbundle id for that name; exactly one id either way.
            ResId? plguinResidTemp = info.QueryRoleId(lid => lid.LocalResName == plguinobjname);
            if (plguinResidTemp.HasValue)
            {
                RelativeResIdList.Add(plguinResidTemp.Value);
            }
            else
            {
                RelativeResIdList.Add(new ResId("", plguinobjname, "assetbundle"));
            }
            //缺少贴图这一步，贴图从数据库获取
            return RelativeResIdList;
        }
        public List<ResId> GetPluginTexes(string styleName, CharacterInfo info)
        {
            List<string> texList = new List<string>();
            List<string> compentExList = HDAvartarModule.HDModuleHandle.ResMgr.GetShaderProptery(styleName, CharacterBase.HairPluginShaderName);
            // Builds two ids per suffix, all suffixes for index 0 and then for index 1: file
            // "cap01" with suffixes "D" and "N" gives cap01-0-D, cap01-0-N, cap01-1-D and
            // cap01-1-N, each ending in ".assetbundle".
            for (int i = 0; i < 2; ++i)
            {
                foreach (var suffix in compentExList)
                {
                    // The Path field hides the System.IO type name inside this struct, so the call
                    // names it in full.
                    var fileName = System.IO.Path.GetFileNameWithoutExtension(Path);
                    string texGUID = string.Format("{0}-{1}-{2}.{3}", fileName, i, suffix, "assetbundle");
                    Debug.LogFormat(CommonUtility.CommonUtility.ToRed("插槽贴图 : {0} "), texGUID);
                    texList.Add(texGUID);
                }
            }
            List<ResId> RelativeResIdList = new List<ResId>();
            foreach (var item in texList)
            {
                // Each name resolves to the character's own id when one matches, or else to a new
                // assetbundle id.
                ResId? plguinResidTemp = info.QueryRoleId(lid => lid.LocalResName == item);
                if (plguinResidTemp.HasValue)
                {
                    RelativeResIdList.Add(plguinResidTemp.Value);
                }
                else
                {
                    RelativeResIdList.Add(new ResId("", item, "assetbundle"));
                }
            }

            return RelativeResIdList;
        }

        public void SaveToCharacterData(CharacterBase C)
        {
        }
    }
    public struct LoadPluginResult : ILoadedData
    {
        readonly MODIFIER_TYPE type;
        string name;
        List<ResId> relativeResIdList;
        public GameObject PlguinInst;
        public PLUGIN_CONFIG plguinconfig;

        //plguin上的贴图
        public Dictionary<string, Texture2D> plguinTexes;

        public MODIFIER_TYPE Type
        {
            get
            {
                return MODIFIER_TYPE.Plugin;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public List<ResId> RelativeResIdList
        {
            get
            {
                return relativeResIdList;
            }

            set
            {
                relativeResIdList = value;
            }
        }

        public void SaveToCharacterData(CharacterBase C)
        {
            // Stored under this result's Name, which LoadFromCharacterData uses as the lookup key.
            C.Data.PluginDatas.UpdateData(this);
        }

        public void LoadFromCharacterData(CharacterBase C)
        {
            // Name must already be set, since it is the key; a miss leaves this struct unchanged.
            LoadPluginResult? loaded = C.Data.PluginDatas.GetData(Name);
            if (loaded.HasValue) this = loaded.Value;
        }
    }
}

/*
 * Holds a role configuration, made of a description, a path and a physique type, that serves both
 * as modifier input and as its own loaded result. Its Name, built from the physique type, is the
 * key under which it is stored in and read from the character's RoleConfigs. XML storage goes
 * through SerializeHelper under a ModifierData_RoleConfig element. LoaderRoleConfigProxy loads
 * nothing and finishes at once with the input.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using CommonUtility;




namespace HDAvatarEditer
{
    public partial struct ModifierDataRoleConfig : IModifierData, ILoadedData
    {
        List<ResId> relativeResIdList;
        public string       description;        
        public string 		directionPath;
        public string       physiqueType;      

        public MODIFIER_TYPE Type
        {
            get
            {
                return MODIFIER_TYPE.RoleConfig;
            }
        }

        public byte[] ByteCode
        {
            get
            {
                // Serializes the whole struct anew on each read.
                return SerializeHelper.Serialize<ModifierDataRoleConfig>(this);
            }
        }

        public string Name
        {
            get
            {
                // physiqueType must not be null, since ToString is called on it; "Slim" gives
                // "RoleConfigSlim".
                return "RoleConfig" + physiqueType.ToString();
            }

            set
            {
                value = "RoleConfig" + physiqueType.ToString();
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

        public ModifierDataRoleConfig(string Indescription, string IndirectionPath, string InpType)
        {
            description = Indescription;
            directionPath = IndirectionPath;
            physiqueType = InpType;
            relativeResIdList = null;
        }


        public void SaveToCharacterData(CharacterBase C)
        {
            C.Data.RoleConfigs.UpdateData(this);
        }

        public void Serialize(XmlNode parentnode)
        {
            XmlDocument xmldoc = parentnode.OwnerDocument;
            XmlNode modnode = xmldoc.CreateElement("ModifierData_RoleConfig");
            parentnode.AppendChild(modnode);
            SerializeHelper.SerializeXML<ModifierDataRoleConfig>(this, modnode);
        }

        public void Deserialize(XmlNode node)
        {
            SerializeHelper.DeserializeXML(ref this, node);
        }

        public List<ResId> CollectResources(string styleName, CharacterInfo info)
        {
            // Returns null rather than an empty list, since there is nothing to load.
            return null;
        }

        public void LoadFromCharacterData(CharacterBase C)
        {
            ModifierDataRoleConfig? loaded = C.Data.RoleConfigs.GetData(Name);
            // A miss on Name leaves this struct unchanged.
            if (loaded.HasValue) this = loaded.Value;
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
    }

    public class LoaderRoleConfigProxy : LoaderProxyBase<ModifierDataRoleConfig, ModifierDataRoleConfig>, ILoaderProxy
    {
        public LoaderRoleConfigProxy(CharacterBase InOwner, ModifierDataRoleConfig inputData, Action OnLoadFinish) : base(InOwner, inputData, OnLoadFinish)
        {
        }
        public LoaderRoleConfigProxy()
        {
        }

        public void LoadInfo()
        {
            // OutputData is reset to default, then the proxy finishes synchronously with the input
            // itself as the result.
            OutputData = default(ModifierDataRoleConfig);
            Finish(InputData);
        }
    }
}

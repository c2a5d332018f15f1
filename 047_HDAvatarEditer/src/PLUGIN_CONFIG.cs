/*
 * Reads a plugin's configuration from an XML document: its PluginInfo plus any number of dynamic
 * bone and collider settings. LoadXml walks the children of one wrapper node and hands each known
 * element to the deserializer of the matching type.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using CommonUtility;
namespace HDAvatarEditer
{
    public class PLUGIN_CONFIG
    {
        public PluginInfo pluginInfo = new PluginInfo();

        public List<DynamicBoneConfig> dynamicBoneConfigs = new List<DynamicBoneConfig>();

        public List<DynamicBoneColliderConfig> dynamicBoneColliderConfigs = new List<DynamicBoneColliderConfig>();


        public void LoadXml(XmlDocument xmlDoc)
        {
            // The document's first node must be the PluginConfig root; a leading XML declaration
            // is itself the first child and causes an early return.
            if (xmlDoc == null || !xmlDoc.HasChildNodes || xmlDoc.FirstChild.Name != "PluginConfig")
            {
                Debug.Log("[ModifierInfoPlugin  Xml is null!!!===]");
                return;
            }

            // Entries are read from the root's first child, one level below PluginConfig, and that
            // node's name is not checked.
            XmlNode xmlNode = xmlDoc.FirstChild.FirstChild;

            // Unknown element names are ignored, and the lists are only appended to, so calling
            // LoadXml twice keeps the earlier entries.
            foreach (XmlNode element in xmlNode.ChildNodes)
            {
                switch (element.Name)
                {
                    case "PluginInfo":
                        pluginInfo.DeserializeFromXmlNode(element);
                        break;
                    case "DynamicBoneConfig":
                        DynamicBoneConfig dynamicBoneConfig = new DynamicBoneConfig();
                        dynamicBoneConfig.DeserializeFromXmlNode(element);
                        dynamicBoneConfigs.Add(dynamicBoneConfig);
                        break;
                    case "DynamicBoneColliderConfig":
                        DynamicBoneColliderConfig dynamicBoneColliderConfig = new DynamicBoneColliderConfig();
                        dynamicBoneColliderConfig.DeserializeFromXmlNode(element);
                        dynamicBoneColliderConfigs.Add(dynamicBoneColliderConfig);
                        break;
                }
            }
        }
    }
}

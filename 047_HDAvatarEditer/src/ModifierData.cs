/*
 * Holds the skin colour modifier: whether it darkens, the texture name it uses, its strength and
 * its colour. It stores these in XML under a ModifierData_SkinColor element. Serialize writes each
 * value as an attribute of its own child element, and Deserialize reads the same elements back, so
 * both must agree on element and attribute names. CollectResources turns the texture name into the
 * one resource id to load. SkinColorLoadResult carries the loaded values and copies itself into or
 * out of the character's SkinColor slot.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;
using CommonUtility;



namespace HDAvatarEditer
{
    public partial struct ModifierDataSkinColor : IModifierData
    {
        public bool isDarken;                                                      // 是否代表加深
        public string modTexGuid;                                                   //片子资源路径
        public float modDegree;                                                     // 改变程度(0-1)		
        public Color modCol;                                                        // 修饰颜色

        /// <summary>
        /// Parameters after the colour are optional: by default the modifier darkens, uses an empty
        /// texture name and has full degree 1.0.
        /// </summary>
        public ModifierDataSkinColor(Color InmodCol, bool InisDarken = true, string InmodTexGuid = "", float InmodDegree = 1.0f)
        {
            isDarken = InisDarken;
            modTexGuid = InmodTexGuid;
            modDegree = InmodDegree;
            modCol = InmodCol;

        }
        public MODIFIER_TYPE Type
        {
            get
            {
                return MODIFIER_TYPE.SkinColor;
            }
        }

        public string Name
        {
            get
            {
                return MODIFIER_TYPE.SkinColor.ToString();
            }
        }

        public void Serialize(XmlNode parentnode)
        {
            XmlDocument xmldoc = parentnode.OwnerDocument;
            XmlNode modnode = xmldoc.CreateElement("ModifierData_SkinColor");

            XmlElement typeElement = xmldoc.CreateElement("type");
            // Records the runtime type name; Deserialize does not read this element.
            typeElement.SetAttribute("type", GetType().ToString());
            modnode.AppendChild(typeElement);

            XmlElement isdarkenelement = xmldoc.CreateElement("isDarken");
            // bool.ToString writes "True" or "False", which bool.Parse in Deserialize reads back.
            isdarkenelement.SetAttribute("isDarken", isDarken.ToString());
            modnode.AppendChild(isdarkenelement);

            XmlElement guidelement = xmldoc.CreateElement("modTexGuid");
            guidelement.SetAttribute("guid", modTexGuid);
            modnode.AppendChild(guidelement);

            XmlElement degreeElement = xmldoc.CreateElement("modDegree");
            // modDegree is written with invariant formatting and read back the same way, falling
            // back to the current culture for values written in its formatting.
            degreeElement.SetAttribute("value", modDegree.ToString(CultureInfo.InvariantCulture));
            modnode.AppendChild(degreeElement);

            XmlElement colorelement = xmldoc.CreateElement("modColor");
            // Writes a copy of the colour scaled by 255; for example 0.5 becomes 127.5.
            Color scaledCol = modCol * 255.0f;
            colorelement.SetAttribute("color", VariableConvert.ChangeColorToStr(scaledCol));
            modnode.AppendChild(colorelement);

            parentnode.AppendChild(modnode);
        }



        /// <summary>
        /// All four child elements must be present: a missing one makes the as-cast null, and the
        /// GetAttribute call on it throws.
        /// </summary>
        public void Deserialize(XmlNode node)
        {
            XmlElement isdarkenelement = node.SelectSingleNode("isDarken") as XmlElement;           
            isDarken = bool.Parse(isdarkenelement.GetAttribute("isDarken"));

            XmlElement guidelement = node.SelectSingleNode("modTexGuid") as XmlElement;          
            modTexGuid = guidelement.GetAttribute("guid");

            XmlElement degreeElement = node.SelectSingleNode("modDegree") as XmlElement;            
            string degreeStr = degreeElement.GetAttribute("value");
            float degree;
            // If neither the invariant nor the current-culture parse succeeds, float.Parse throws
            // FormatException.
            if (!float.TryParse(degreeStr, NumberStyles.Float, CultureInfo.InvariantCulture, out degree))
                degree = float.Parse(degreeStr);
            modDegree = degree;

            XmlElement colorelement = node.SelectSingleNode("modColor") as XmlElement;           
            // GetColorValue divides by 255, so the colour comes back on the 0-1 scale that
            // Serialize scaled from.
            modCol = VariableConvert.GetColorValue(colorelement.GetAttribute("color"));

        }

        /// <summary>
        /// Always returns exactly one id: the character's own id whose LocalResName equals
        /// modTexGuid, or else a new assetbundle id built from that name.
        /// </summary>
        public List<ResId> CollectResources(string styleName, CharacterInfo info)
        {
            List<ResId> RelativeResIdList = new List<ResId>();
            string colorname = modTexGuid;
            ResId? colorResidTemp = info.QueryRoleId(lid => lid.LocalResName == colorname);
            if (colorResidTemp.HasValue)
            {
                RelativeResIdList.Add(colorResidTemp.Value);
            }
            else
            {
                RelativeResIdList.Add(new ResId("", colorname, "assetbundle"));
            }
            return RelativeResIdList;
        }
        /// <summary>
        /// These three members return fixed values: not existing, not single-valued, and a value of
        /// 0.
        /// </summary>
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


    /// <summary>
    /// Loaded skin colour values; RelativeResIdList and GetRelativeIds hand out the same list
    /// reference.
    /// </summary>
    public struct SkinColorLoadResult : ILoadedData, IResIdInfo
    {
        string name;

        public bool isDarken;                                                      // 是否代表加深
        public float modDegree;                                                     // 改变程度(0-1)		
        public Color modCol;                                                        // 修饰颜色
        public List<SkinTemplateInfo> SkinTemplatelist;
        List<ResId> relativeResIdList;

        public MODIFIER_TYPE Type
        {
            get
            {
                return MODIFIER_TYPE.SkinColor;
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
            // Stores a copy of this struct in the character's nullable SkinColor slot, so later
            // changes to this value do not reach it.
            C.Data.SkinColor = this;
        }
        public void LoadFromCharacterData(CharacterBase C)
        {
            // Overwrites every field of this struct with the saved copy; when the slot is empty
            // nothing changes.
            if (C.Data.SkinColor.HasValue) this = C.Data.SkinColor.Value;
        }

        public List<ResId> GetRelativeIds()
        {
            return RelativeResIdList;
        }
    }
}

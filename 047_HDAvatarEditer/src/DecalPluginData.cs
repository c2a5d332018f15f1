/*
 * Describes a decal as modifier data and holds its loaded textures and placement.
 * ModifierDataDecal stores body part, orientation mode, offset, scale, rotation, color and alpha.
 * It resolves its single resource as an XML file id named by DecalTexGuid, and writes and reads
 * itself under a ModifierData_Decal XML element. On read it forces that name to end in .xml.
 * LoadedDecalData carries the five decal textures with placement values and is copied to and from
 * the character's decal data by Name.
 */
using System;
using System.Xml;

namespace HDAvatarEditer
{
    using UnityEngine;

    using System.Collections.Generic;
    using System.IO;

    using Object = UnityEngine.Object;

    public struct ModifierDataDecal : IModifierData
    {
        public string bodypart;                            //贴花附着的部位   
        public int ModifyDecalType;                        //朝向类型 0 :朝向镜头， 1 ：自定义角度，2：参考骨骼
        public int MainTexMatIndex;
        public string DecalTexGuid;//仍保持参数，用以记录文件guid
        public string DecalName;

        public Vector3 MoveDeltaPos;//位置偏移
        public Vector3 DecalScale;//缩放比例
        public Vector3 RotateElurAngle;//当type面片不朝向镜头时，旋转角度

        public Color DecalColor;//贴片颜色
        public float AlphaValue;//贴片伸缩值
        public float HightLightColorAtten;//高光亮度
        public int Layer;
        public Vector2 RotationPivot;

        public const int SCALE_RATE = 10;//缩放倍率

        public MODIFIER_TYPE Type
        {
            get { return MODIFIER_TYPE.Decal; }
        }

        /// <summary>
        /// DecalScale is stored at one tenth of the edited value. Setting DecalScaleP to (1,1,1)
        /// stores (0.1,0.1,0.1), which is the constructor default, and reading multiplies by
        /// SCALE_RATE again.
        /// </summary>
        public Vector3 DecalScaleP
        {
            get
            {
                return DecalScale * SCALE_RATE;
            }
            set
            {
                DecalScale = value / SCALE_RATE;
            }
        }

        public string Name
        {
            // A decal named "Scar" is keyed as "Decal_Scar".
            get { return "Decal_" + DecalName; }
        }

        public ModifierDataDecal(string InDecalName = "",
                                 string InDecalTexGuid = "",
                                 string InBodypart = "")
        {
            bodypart = InBodypart;
            ModifyDecalType = 0;
            MainTexMatIndex = 0;
            DecalTexGuid = InDecalTexGuid;
            DecalName = InDecalName;
            MoveDeltaPos = Vector3.zero;
            // Stored scale 0.1 per axis, which DecalScaleP reports as 1.
            DecalScale = Vector3.one * 0.1f;
            RotateElurAngle = Vector3.zero;
            DecalColor = Color.white;
            AlphaValue = 1f;
            HightLightColorAtten = 1f;
            Layer = -1;
            RotationPivot = Vector2.zero;
        }
        public bool CheckExist(CharacterBase C)
        {
            throw new System.NotImplementedException();
        }

        public List<ResId> CollectResources(string styleName, CharacterInfo info)
        {
            var result = new List<ResId>();

            // DecalTexGuid holds the decal's XML file name, and that name is the LocalResName
            // matched here.
            var decalname = DecalTexGuid;
            //Custom CAN'T edit these data!
            var decalxmlres = info.QueryRoleId(lid => lid.LocalResName == decalname);

            if (decalxmlres.HasValue)
            {
                // Only the name is matched. The found id's type is overwritten with XmlFile on a
                // local copy, which is stored back before being added, so the resource loads as
                // XML.
                var restype = decalxmlres.Value;
                restype.ResType = RESTYPE.XmlFile.ToString();
                decalxmlres = restype;
                result.Add(decalxmlres.Value);
            }
            else
                result.Add(new ResId("", DecalTexGuid, RESTYPE.XmlFile.ToString()));

            // Exactly one id is returned in either branch.
            return result;
        }

        public void Serialize(XmlNode parentnode)
        {
            var node = parentnode.OwnerDocument;
            var decalnode = node.CreateElement("ModifierData_Decal");
            parentnode.AppendChild(decalnode);
            SerializeHelper.SerializeXML(this, decalnode);
        }

        public void Deserialize(XmlNode node)
        {
            // Fields are overwritten in place through ref, and only then is the file name
            // normalised.
            SerializeHelper.DeserializeXML(ref this, node);

            //decal body 
            var fileex = Path.GetExtension(DecalTexGuid);
            // Any other extension is replaced and the folder dropped, so "decals/scar.png" becomes
            // "scar.xml". The check is case-sensitive, so "scar.XML" is rewritten to "scar.xml".
            if (fileex != ".xml")
            {
                var xmlname = Path.GetFileNameWithoutExtension(DecalTexGuid);
                DecalTexGuid = xmlname + ".xml";
            }
        }

        public bool isSingleValue()
        {
            // The decal exposes one editable number, its alpha, through GetValue.
            return true;
        }

        public float GetValue()
        {
            return AlphaValue;
        }
    }

    public struct LoadedDecalData : ILoadedData
    {
        private string _name;

        private List<ResId> _resIds;

        /// <summary>
        /// Textures filled by the decal loader; TakeOffDecalData clears all five together.
        /// </summary>
        public Texture2D DecalMeshTex; //贴花Albedo贴图
        public Texture2D DecalSpecTex; //贴花金属贴图
        public Texture2D DecalNormalTex; //贴花法线贴图
        public Texture2D DecalGlossTex; //贴花光滑度贴图
        public Texture2D DecalDepthTex; //贴花深度贴图

        public Vector3 MoveDeltaPos;//位置偏移
        public Vector3 DecalScale;//缩放比例
        public Vector3 RotateElurAngle;//当type面片不朝向镜头时，旋转角度

        public Color DecalColor;//贴片颜色
        public float AlphaValue;//贴片伸缩值
        public float HightLightColorAtten;//高光亮度

        public string AttachBodypart;//贴花附着的部位        
        public DecalInfo xmlInfo;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
            }
        }

        public List<ResId> RelativeResIdList
        {
            get { return _resIds; }
            set
            {
                _resIds = value;
            }
        }

        public MODIFIER_TYPE Type
        {
            get { return MODIFIER_TYPE.Decal; }
        }

        public void LoadFromCharacterData(CharacterBase C)
        {
            // The lookup uses Name; when no stored entry exists, the struct is left unchanged.
            var data = C.Data.DecalDatas.GetData(Name);
            if (data.HasValue)
                this = data.Value;
        }

        public void SaveToCharacterData(CharacterBase C)
        {
            C.Data.DecalDatas.UpdateData(this);
        }

        /// <summary>
        /// Clears only the texture references. Placement, color, body part and xmlInfo stay, so
        /// IsAllDecalTexNull becomes true while the rest can be reused.
        /// </summary>
        public void TakeOffDecalData()
        {
            DecalMeshTex = null;
            DecalSpecTex = null;
            DecalNormalTex = null;
            DecalDepthTex = null;
            DecalGlossTex = null;
        }


        public bool IsAllDecalTexNull()
        {
            // Unity's == null on a Texture2D is also true for a destroyed texture, so destroyed
            // textures count as missing here.
            if (DecalMeshTex == null && 
                DecalSpecTex == null && 
                DecalNormalTex == null && 
                DecalDepthTex == null && 
                DecalGlossTex == null)
                return true;
            else
                return false;
        }

    }
}

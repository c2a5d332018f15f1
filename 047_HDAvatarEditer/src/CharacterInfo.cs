/*
 * Holds one avatar role's editable state (name, style, skeleton id, parts, modifiers,
 * material-to-texture links and the resources to load) and writes it to or reads it from an XML
 * file rooted at CreateRoleConfig. SerializeCharacterData stores each plain value as an attribute
 * named like its element, and lets modifiers and loader entries serialize themselves.
 * DeserializeCharacterInfo walks the root's children by element name and fills an instance the
 * caller passes in. Query methods search RoleParts and ResInfoList in list order, finding a part's
 * descriptor through the style config held by HDModuleHandle.ResMgr. Static helpers build the
 * asset-bundle names that textures are stored under.
 */
using CommonUtility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using static HDAvatarEditer.HDAvartarModule;
namespace HDAvatarEditer
{
    public class CharacterInfo
    {
        /// <summary>
        /// Saved as the SkeletonGuid attribute under Skeleton; an empty value means no skeleton id.
        /// </summary>
        public string SkeltonGuid = "";
        public string RoleName = "";
        public List<RolePartInfo> RoleParts = new List<RolePartInfo>();
        /// <summary>
        /// Saved as the ModifiersInfo element. ModifierConnect and the roleShape step of loading
        /// search it by Type.
        /// </summary>
        public List<IModifierData> Modifierdatalist = new List<IModifierData>();
        public string roleStyle = "";
        /// <summary>
        /// After a load this is overwritten with the physique type of a RoleConfig modifier, or
        /// Origin if there is none.
        /// </summary>
        public string roleShape = "Woman";
        /// <summary>
        /// QueryRoleId and QueryAllColorMaskResID look resource ids up in this list.
        /// </summary>
        public List<ResToLoaderInfo> ResInfoList = new List<ResToLoaderInfo>();
        /// <summary>
        /// Saving reads the Value of every entry in these three lists, so an entry left null makes
        /// SerializeCharacterData throw.
        /// </summary>
        public List<MatRelativeTex?> SkinMatRelatives = new List<MatRelativeTex?>();
        public List<MatRelativeTex?> ClothMatRelatives = new List<MatRelativeTex?>();
        public List<MatRelativeTex?> SlotsMatRelatives = new List<MatRelativeTex?>();
        /// <summary>
        /// Returns the first part, in RoleParts order, whose descriptor in the named style's config
        /// satisfies the predicate. Parts the config has no descriptor for are skipped. Returns
        /// null when the style config can't be found (this is logged) or when no part matches.
        /// </summary>
        public RolePartInfo? QueryRolePart(string styleName, Predicate<RolePartDescriptor> predicate)
        {
            var styleConfig = HDModuleHandle.ResMgr.GetRoleStyleConfig(styleName);
            if (styleConfig == null)
            {
                UnityEngine.Debug.LogFormat("StyleConfig is null ! :{0}", styleName);
                return null;
            }
            foreach (var part in this.RoleParts)
            {
                var info = styleConfig.QueryPartDescriptor(part.type);
                if (!info.HasValue || info == null) continue;
                var partInfo = info.Value;
                if (!predicate(partInfo)) continue;
                return part;
            }
            return null;
        }
        /// <summary>
        /// Finds the first part whose type matches exactly (ordinal, case-sensitive) and returns
        /// its path's file name without extension; e.g. "Parts/Hair_03.prefab" gives "Hair_03".
        /// Returns null when no part has that type.
        /// </summary>
        public string GetRolePartName(string bodytpye)
        {
            foreach (var part in RoleParts)
            {
                if (part.type.Equals(bodytpye, StringComparison.Ordinal))
                {
                    return Path.GetFileNameWithoutExtension(part.RolepartPath);
                }
            }
            return null;
        }
        /// <summary>
        /// Walks the loader list in order and returns the first resource id the predicate accepts,
        /// or null when none does or the list is null.
        /// </summary>
        public ResId? QueryRoleId(Predicate<ResId> predicate)
        {
            var resInfoList = GetResInfoList();
            if (resInfoList == null)
            {
                UnityEngine.Debug.LogWarningFormat("ResInfoList is null ! ");
                return null;
            }
            foreach (var res in resInfoList)
            {
                if (predicate(res.resid)) return res.resid;
            }
            return null;
        }
        /// <summary>
        /// Returns the list itself, not a copy, so changes made through it affect the role.
        /// </summary>
        public List<ResToLoaderInfo> GetResInfoList()
        {
            return ResInfoList;
        }

        /// <summary>
        /// The modifiers that hang on the role's meshes (morphs and eyebrows): a change of the
        /// parts under them has to take them along.
        /// </summary>
        public List<IModifierData> ModifierConnect
        {
            get { return Modifierdatalist.FindAll(m => m.Type == MODIFIER_TYPE.Morph || m.Type == MODIFIER_TYPE.Eyebrow); }
        }

        /// <summary>
        /// The role type a role has when nothing else says: the standard physique, Origin.
        /// </summary>
        public static string GetRoleType()
        {
            return PHYSIQUE_TYPE.Origin.ToString();
        }

        /// <summary>
        /// The colour-mask textures of every cloth material of the role's parts, one per material
        /// slot, named as GetColorMaskTextureName names them from the part's model name; a name
        /// the role's resource list holds keeps that entry's id.
        /// </summary>
        public void QueryAllColorMaskResID(string style, ResourceProviderMgr mgr, out ResId[] resids)
        {
            // The Exists check below keeps one id per resource even when two parts or two indexes
            // yield the same name.
            var ids = new List<ResId>();
            foreach (var part in RoleParts)
            {
                if (string.IsNullOrEmpty(part.RolepartPath))
                    continue;
                var model = System.IO.Path.GetFileNameWithoutExtension(part.RolepartPath);
                List<RoleMatColorInfo> matinfos = null;
                // Material indexes come from two places, the JSON colour info stored on the part
                // and the keys of its ModifyColorDatas; either may be missing.
                if (!string.IsNullOrEmpty(part.ExtraRoleMatColorInfos))
                    matinfos = LitJson.JsonMapper.ToObject<List<RoleMatColorInfo>>(part.ExtraRoleMatColorInfos);
                var indexes = new List<int>();
                if (matinfos != null)
                    indexes.AddRange(matinfos.Select(m => m.MatIndex));
                if (part.ModifyColorDatas != null)
                    indexes.AddRange(part.ModifyColorDatas.Keys);
                // Example: JSON indexes 0 and 1 plus ModifyColorDatas keys 1 and 2 give 0, 1, 2.
                // For model "Coat01" that yields the names "Coat01-0-_ColorMask.assetbundle"
                // through "Coat01-2-_ColorMask.assetbundle".
                foreach (var i in indexes.Distinct())
                {
                    var name = GetColorMaskTextureName(model, i);
                    // ResId.Equal(string) compares only LocalResName, so a listed entry is reused
                    // only when its local name equals the built name. Otherwise a fresh id is made
                    // with an empty Netguid, that local name and type assetbundle.
                    var known = ResInfoList.FindIndex(r => r.resid.Equal(name));
                    var id = known == -1 ? new ResId("", name, RESTYPE.assetbundle.ToString()) : ResInfoList[known].resid;
                    if (!ids.Exists(r => r.Equal(id)))
                        ids.Add(id);
                }
            }
            resids = ids.ToArray();
        }
        /// <summary>
        /// Writes the role to savepath as XML. The CreateRoleConfig root's children hold the name,
        /// style, skeleton id, parts, modifiers, the three material lists and the loader entries.
        /// DeserializeCharacterInfo reads the same layout back, and an existing file at the path is
        /// overwritten.
        /// </summary>
        public void SerializeCharacterData(string savepath)
        {
            //save xml
            XmlDocument xmlDoc = new XmlDocument();
            XmlNode xmlSave = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "yes");
            xmlDoc.AppendChild(xmlSave);

            //save CreateRoleConfig
            XmlElement character = xmlDoc.CreateElement("CreateRoleConfig");
            xmlDoc.AppendChild(character);

            //save RoleName
            XmlElement xmlRoleName = xmlDoc.CreateElement("RoleName");
            xmlRoleName.SetAttribute("RoleName", this.RoleName);
            character.AppendChild(xmlRoleName);

            //save RoleStyle
            XmlElement RoleStyle = xmlDoc.CreateElement("RoleStyle");
            RoleStyle.SetAttribute("RoleStyle", this.roleStyle);
            character.AppendChild(RoleStyle);

            //save skeleton info
            XmlNode skeletonInfo = xmlDoc.CreateElement("Skeleton");
            character.AppendChild(skeletonInfo);
            XmlElement _xmlVersion = xmlDoc.CreateElement("SkeletonGuid");
            _xmlVersion.SetAttribute("SkeletonGuid", SkeltonGuid);
            skeletonInfo.AppendChild(_xmlVersion);
            //save RoleParts
            XmlNode RolepartInfos = xmlDoc.CreateElement("RoleParts");
            // Each part's six child elements are written in this fixed order. The loader reads
            // type and RolepartPath by position (first and second child), so those two must stay
            // first.
            for (int part = 0; part < RoleParts.Count; part++)
            {
                RolePartInfo partinfo = RoleParts[part];
                XmlNode rolepartinfo = xmlDoc.CreateElement("RolePartInfo");
                XmlElement type = xmlDoc.CreateElement("type"); type.SetAttribute("type", partinfo.type);
                XmlElement RolepartPath = xmlDoc.CreateElement("RolepartPath"); RolepartPath.SetAttribute("RolepartPath", partinfo.RolepartPath);
                XmlElement RoleLayer = xmlDoc.CreateElement("RoleLayer"); RoleLayer.SetAttribute("RoleLayer", partinfo.RoleLayer.ToString());
                XmlElement SubPartType = xmlDoc.CreateElement("SubPartType"); SubPartType.SetAttribute("SubPartType", partinfo.SubPartType);
                XmlElement ExtraDetailInfo = xmlDoc.CreateElement("ExtraDetailInfo"); ExtraDetailInfo.SetAttribute("ExtraDetailInfo", partinfo.ExtraDetailInfo);
                XmlElement ExtraRoleMatColorInfos = xmlDoc.CreateElement("ExtraRoleMatColorInfos"); ExtraRoleMatColorInfos.SetAttribute("ExtraRoleMatColorInfos", partinfo.ExtraRoleMatColorInfos);
                rolepartinfo.AppendChild(type);
                rolepartinfo.AppendChild(RolepartPath);
                rolepartinfo.AppendChild(RoleLayer);
                rolepartinfo.AppendChild(SubPartType);
                rolepartinfo.AppendChild(ExtraDetailInfo);
                rolepartinfo.AppendChild(ExtraRoleMatColorInfos);
                RolepartInfos.AppendChild(rolepartinfo);
            }
            character.AppendChild(RolepartInfos);
            //save modify info
            XmlNode ModifierdataInfo = xmlDoc.CreateElement("ModifiersInfo");
            // Each modifier appends its own element to ModifiersInfo. One that throws is logged
            // and left out, and the file is still written without it.
            foreach (var md in Modifierdatalist)
            {
                try
                {
                    md.Serialize(ModifierdataInfo);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.Log("Serialize modifierdata fail : " + md.Type + "error: " + e.Message);
                }

            }
            character.AppendChild(ModifierdataInfo);
            //save clothMatRelative
            XmlNode _xmlClothMatRelativeInfo = xmlDoc.CreateElement("ClothMatRelatives");
            SerializeMatRealtiveInfo(xmlDoc, this.ClothMatRelatives, _xmlClothMatRelativeInfo);
            character.AppendChild(_xmlClothMatRelativeInfo);
            //save skinRelative
            XmlNode _xmlSkinRelativeInfo = xmlDoc.CreateElement("SkinMatRelatives");
            SerializeMatRealtiveInfo(xmlDoc, this.SkinMatRelatives, _xmlSkinRelativeInfo);
            character.AppendChild(_xmlSkinRelativeInfo);
            //save m_SlotsMatRelatives
            XmlNode _xmlSlotsRelativeInfo = xmlDoc.CreateElement("SlotsMatRelatives");
            SerializeMatRealtiveInfo(xmlDoc, this.SlotsMatRelatives, _xmlSlotsRelativeInfo);
            character.AppendChild(_xmlSlotsRelativeInfo);
            //save ResToLoaderInfo
            XmlNode _xmlResInfos = xmlDoc.CreateElement("ResToLoaderInfos");
            // Loader entries are written in list order, one ResToLoaderInfo element each, with
            // SerializeHelper filling the element.
            foreach (ResToLoaderInfo resinfo in ResInfoList)
            {
                XmlNode infoNode = xmlDoc.CreateElement("ResToLoaderInfo");
                SerializeHelper.SerializeXML(resinfo, infoNode);
                _xmlResInfos.AppendChild(infoNode);
            }
            character.AppendChild(_xmlResInfos);
            xmlDoc.Save(savepath);
            xmlDoc = null;
        }

        /// <summary>
        /// Fills the given info from the XML at Xmlpath and returns null on success. It returns an
        /// error message for an empty path, or the message of any exception thrown while loading or
        /// parsing; on failure info may be partly filled. RoleParts and Modifierdatalist are
        /// appended to, while the material lists and ResInfoList are replaced when their elements
        /// appear, so loading into a used instance keeps its old parts and modifiers.
        /// </summary>
        public static String DeserializeCharacterInfo(String Xmlpath, ref CharacterInfo info)
        {
            if (string.IsNullOrEmpty(Xmlpath)) return "xmlpath is null or empty!";
            try
            {
                #region xmlload
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(Xmlpath);

                List<string> skeleitemList = new List<string>();//加载骨骼

                // A file without a CreateRoleConfig root leaves this null. The loop below then
                // throws, and that exception's message is what gets returned.
                XmlNode characterNode = xmlDoc.SelectSingleNode("CreateRoleConfig");
                List<string> rolePartItemList = new List<string>();//加载对应部件
                foreach (var CharacterInfo in characterNode.ChildNodes)
                {
                    XmlNode XmlNode = (XmlNode)CharacterInfo;

                    // Children are dispatched by element name, and unknown names are ignored, so
                    // their order in the file does not matter. A repeated element is processed
                    // again: parts and modifiers add up, and lists are replaced.
                    switch (XmlNode.Name)
                    {
                        case "RoleName":
                            info.RoleName = ((XmlElement)XmlNode).GetAttribute("RoleName");
                            break;
                        case "Skeleton":
                            // Only the first child of Skeleton is read, matching what
                            // SerializeCharacterData writes.
                            XmlElement _svsnodes = (XmlElement)XmlNode.FirstChild;
                            info.SkeltonGuid = ((XmlElement)_svsnodes).GetAttribute("SkeletonGuid");
                            if (info.SkeltonGuid != "")
                            {
                                skeleitemList.Add(info.SkeltonGuid);
                            }
                            break;
                        case "RoleStyle":
                            info.roleStyle = ((XmlElement)XmlNode).GetAttribute("RoleStyle");
                            break;
                        case "RoleParts":
                            foreach (XmlNode partsnode in XmlNode.ChildNodes)
                            {
                                RolePartInfo partinfo = new RolePartInfo();
                                XmlNodeList clothinfos = partsnode.ChildNodes;
                                // type and RolepartPath come from the first two children by
                                // position. The optional fields below are looked up by name and
                                // keep their defaults when absent, so files without them still
                                // load.
                                partinfo.type = ((XmlElement)clothinfos[0]).GetAttribute("type");
                                partinfo.RolepartPath = ((XmlElement)clothinfos[1]).GetAttribute("RolepartPath");
                                // pType is not stored in the file; it is derived from the part's
                                // path.
                                partinfo.pType = RolePartInfo.GetRolePartSex(partinfo.RolepartPath);
                                XmlNode curNode = partsnode.SelectSingleNode("SubPartType");
                                if (curNode != null)
                                {
                                    String SubPartType = ((XmlElement)curNode).GetAttribute("SubPartType");
                                    partinfo.SubPartType = SubPartType;
                                }
                                XmlNode _xmlExtraDetailInfo = partsnode.SelectSingleNode("ExtraDetailInfo");
                                if (_xmlExtraDetailInfo != null)
                                {
                                    String ExtraDetailInfo = ((XmlElement)_xmlExtraDetailInfo).GetAttribute("ExtraDetailInfo");
                                    partinfo.ExtraDetailInfo = ExtraDetailInfo;
                                }
                                XmlNode _xmlExtraRoleMatColorInfos = partsnode.SelectSingleNode("ExtraRoleMatColorInfos");
                                if (_xmlExtraRoleMatColorInfos != null)
                                {
                                    String _ExtraRoleMatColorInfos = ((XmlElement)_xmlExtraRoleMatColorInfos).GetAttribute("ExtraRoleMatColorInfos");
                                    partinfo.ExtraRoleMatColorInfos = _ExtraRoleMatColorInfos;

                                }
                                info.RoleParts.Add(partinfo);
                            }
                            break;
                        case "ModifiersInfo":
                            foreach (XmlNode node in XmlNode.ChildNodes)
                            {
                                var name = node.Name;
                                // Each child's element name is compared with "ModifierData_" plus
                                // the name of each MODIFIER_TYPE value cast from 0 to 22. A name
                                // that matches none of them is skipped.
                                for (int md = 0; md < 23; md++)
                                {
                                    MODIFIER_TYPE type = (MODIFIER_TYPE)md;
                                    var typeName = "ModifierData_" + type.ToString();
                                    if (typeName.Equals(name))
                                    {
                                        var modifierData = ModifierFactory.CreateImodifierData((MODIFIER_TYPE)md);
                                        // When the factory gives no object for this type, the node
                                        // is not loaded for it.
                                        if (modifierData == null) continue;
                                        modifierData.Deserialize(node);
                                        // If deserializing reports a different Type than the one
                                        // asked for, a new object of the reported type is built
                                        // and the node is read again. That way the list holds an
                                        // object whose class matches the stored data.
                                        if (modifierData.Type != type)
                                        {
                                            modifierData = ModifierFactory.CreateImodifierData(modifierData.Type);
                                            modifierData.Deserialize(node);
                                        }
                                        info.Modifierdatalist.Add(modifierData);
                                    }
                                }
                            }
                            break;
                        case "SkinMatRelatives":
                            // Entries are deduplicated by Matname: a later entry with the same
                            // non-empty name is dropped and the first is kept. Entries with no
                            // name are all kept.
                            info.SkinMatRelatives = new List<MatRelativeTex?>();
                            var skinMatinfoNodes = XmlNode.ChildNodes;
                            if(skinMatinfoNodes != null && skinMatinfoNodes.Count >0)
                            {
                                foreach (var node in XmlNode.ChildNodes)
                                {
                                    var mat = new MatRelativeTex();
                                    // A missing Matname element leaves the name at its default.
                                    // This mirrors SerializeMatRealtiveInfo, which leaves the
                                    // element out for an empty name.
                                    var matnode = (node as XmlNode).SelectSingleNode("Matname");
                                    if (matnode != null)
                                        mat.Matname = (matnode as XmlElement).GetAttribute("Matname");
                                    var textures = (node as XmlNode).SelectSingleNode("PropertyTexes");
                                    // PropertiesToTex is only created when a PropertyTexes element
                                    // exists; without one it keeps the struct's default.
                                    if (textures != null && textures.ChildNodes != null)
                                    {
                                        mat.PropertiesToTex = new List<KeyValuePair<string, string>>();
                                        foreach (var keypair in textures.ChildNodes)
                                        {
                                            var pro = (keypair as XmlElement).GetAttribute("Property");
                                            var tex = (keypair as XmlElement).GetAttribute("Tex");
                                            mat.PropertiesToTex.Add(new KeyValuePair<string, string>(pro, tex));
                                        }
                                    }
                                    if(!info.SkinMatRelatives.Exists((matinfo)=> { return !string.IsNullOrEmpty(mat.Matname)  &&  matinfo.Value.Matname == mat.Matname ; }))
                                    info.SkinMatRelatives.Add(mat);
                                }

                           
                            }
                            break;
                        case "ClothMatRelatives":
                            // Cloth entries are read and deduplicated by Matname in the same way
                            // as skin entries.
                            info.ClothMatRelatives = new List<MatRelativeTex?>();
                            var clothmatinfoNodes = XmlNode.ChildNodes;
                            if(clothmatinfoNodes != null && clothmatinfoNodes.Count >0)
                            {
                                
                                foreach (var node in clothmatinfoNodes)
                                {
                                    if (node == null)
                                        continue;
                                    var matinfo = new MatRelativeTex();
                                    var matnode = (node as XmlNode).SelectSingleNode("Matname");
                                    if (matnode != null)
                                        matinfo.Matname = (matnode as XmlElement).GetAttribute("Matname");
                                    var textures = (node as XmlNode).SelectSingleNode("PropertyTexes");
                                    if (textures != null && textures.ChildNodes != null)
                                    {
                                        matinfo.PropertiesToTex = new List<KeyValuePair<string, string>>();
                                        foreach (var keypair in textures.ChildNodes)
                                        {
                                            var pro = (keypair as XmlElement).GetAttribute("Property");
                                            var tex = (keypair as XmlElement).GetAttribute("Tex");
                                            matinfo.PropertiesToTex.Add(new KeyValuePair<string, string>(pro, tex));
                                        }
                                    }
                                    if(!info.ClothMatRelatives.Exists((cmatinfo)=> { return !string.IsNullOrEmpty(matinfo.Matname) && (cmatinfo.Value.Matname == matinfo.Matname);}))
                                    info.ClothMatRelatives.Add(matinfo);//add
                                }

                            }
                            break;
                        case "SlotsMatRelatives":
                            // Slot entries follow the same reading and Matname dedupe as the skin
                            // and cloth lists.
                            info.SlotsMatRelatives = new List<MatRelativeTex?>();
                            var slotsMatinfoNodes = XmlNode.ChildNodes;
                            if(slotsMatinfoNodes != null && slotsMatinfoNodes.Count>0)
                            {
          
                                foreach (var node in slotsMatinfoNodes)
                                {
                                    if (node == null)
                                        continue;
                                    var matinfo = new MatRelativeTex();
                                    var matnode = (node as XmlNode).SelectSingleNode("Matname");
                                    if (matnode != null)
                                        matinfo.Matname = (matnode as XmlElement).GetAttribute("Matname");
                                    var textures = (node as XmlNode).SelectSingleNode("PropertyTexes");
                                    if (textures != null && textures.ChildNodes != null)
                                    {
                                        matinfo.PropertiesToTex = new List<KeyValuePair<string, string>>();
                                        foreach (var keypair in textures.ChildNodes)
                                        {
                                            var pro = (keypair as XmlElement).GetAttribute("Property");
                                            var tex = (keypair as XmlElement).GetAttribute("Tex");
                                            matinfo.PropertiesToTex.Add(new KeyValuePair<string, string>(pro, tex));
                                        }
                                    }
                                    if(!info.SlotsMatRelatives.Exists((cmatinfo)=> { return !string.IsNullOrEmpty(matinfo.Matname) && (cmatinfo.Value.Matname == matinfo.Matname); }))
                                    info.SlotsMatRelatives.Add(matinfo);
                                }
     
                            }
                            break;
                        case "ResToLoaderInfos":
                            // The list is replaced even when the element has no children, so an
                            // empty ResToLoaderInfos clears the loader entries.
                            info.ResInfoList = new List<ResToLoaderInfo>();
                            var resinfos = XmlNode.ChildNodes;
                            if(resinfos !=null && resinfos.Count >0)
                            {
                                
                                foreach (var res in resinfos)
                                {
                                    if (res == null)
                                        continue;
                                    ResToLoaderInfo resinfo = new ResToLoaderInfo();
                                    // The value returned by DeserializeLoaderInfo, not the entry
                                    // passed in, is what gets stored.
                                    resinfo = SerializeHelper.DeserializeLoaderInfo((XmlNode)res, resinfo);
                                    info.ResInfoList.Add(resinfo);
                                }
     
                            }
                            break;
                    }

                }
                // roleShape takes the physiqueType of the last RoleConfig modifier loaded. With
                // none it becomes Origin, not the field's "Woman" default.
                var _phy = PHYSIQUE_TYPE.Origin.ToString();
                foreach (var data in info.Modifierdatalist)
                {
                    if(data.Type == MODIFIER_TYPE.RoleConfig)
                    {
                        _phy = ((ModifierDataRoleConfig)data).physiqueType;
                    }
                }
                info.roleShape = _phy.ToString();

                #endregion
                return null;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }
        /// <summary>
        /// Appends one MatRelativeTex element per entry to node. Matname and PropertyTexes are
        /// written only when non-empty, and the reader treats an absent element as unset, so an
        /// empty name comes back as the default value.
        /// </summary>
        private void SerializeMatRealtiveInfo(XmlDocument document, List<MatRelativeTex?> MatRelatives, XmlNode node)
        {
            foreach (var matrealative in MatRelatives)
            {
                var mat = matrealative.Value;
                var MatelmentInfo = document.CreateElement("MatRelativeTex");
                if (!string.IsNullOrEmpty(mat.Matname))
                {
                    var name = document.CreateElement("Matname");
                    name.SetAttribute("Matname", mat.Matname);
                    MatelmentInfo.AppendChild(name);
                }
                if (mat.PropertiesToTex != null && mat.PropertiesToTex.Count > 0)
                {
                    var Texelment = document.CreateElement("PropertyTexes");
                    foreach (var tex in mat.PropertiesToTex)
                    {
                        var keyValuePair = document.CreateElement("PropertyTex");
                        keyValuePair.SetAttribute("Property", tex.Key);
                        keyValuePair.SetAttribute("Tex", tex.Value);
                        Texelment.AppendChild(keyValuePair);
                    }
                    MatelmentInfo.AppendChild(Texelment);
                }
                node.AppendChild(MatelmentInfo);
            }
        }
        /// <summary>
        /// Skin texture bundle name joining shape, "_Skin_", combine name and property; e.g.
        /// ("Woman", "Body", "_MainTex") gives "Woman_Skin_Body_MainTex.assetbundle".
        /// </summary>
        public static string GetSkinTexResNameByShaderProperty(string RoleShape, string TexCombineName, string PropertyName)
        {
            StringBuilder sbName = new StringBuilder();
            return sbName.AppendFormat("{0}_Skin_{1}{2}.assetbundle", RoleShape.ToString(), TexCombineName, PropertyName).ToString();
        }

        /// <summary>
        /// Cloth texture bundle name from model, material index and property, separated by hyphens;
        /// e.g. ("Coat01", 2, "_MainTex") gives "Coat01-2-_MainTex.assetbundle".
        /// </summary>
        public static string GetClothTexResNameByShaderProperty(string ClothModelName, int MatIndex, string PropertyName)
        {
            StringBuilder sbName = new StringBuilder();
            return sbName.AppendFormat("{0}-{1}-{2}.assetbundle", ClothModelName, MatIndex, PropertyName).ToString();
        }

        /// <summary>
        /// Same pattern with the property fixed to "_ColorMask": ("Coat01", 2) gives
        /// "Coat01-2-_ColorMask.assetbundle". QueryAllColorMaskResID builds its names this way.
        /// </summary>
        public static string GetColorMaskTextureName(string ClothModelName, int MatIndex)
        {
            StringBuilder sbName = new StringBuilder();
            return sbName.AppendFormat("{0}-{1}-{2}.assetbundle", ClothModelName, MatIndex, "_ColorMask").ToString();
        }
    

        /// <summary>
        /// Uses QueryRolePart to find the part whose style descriptor has exactly this PartName
        /// (ordinal), then parses that part's ExtraRoleMatColorInfos JSON into the list. Returns
        /// null when no part is found or when CommonUtility.IsNullOrEmpty judges its JSON text
        /// empty.
        /// </summary>
        public List<RoleMatColorInfo> GetRoleMatColorInfos(string styleName,string PartName)
        {

            var info = this.QueryRolePart(styleName, (part) => { return part.PartName.Equals(PartName,StringComparison.Ordinal); });
            if (!info.HasValue || info == null) return null;

            if (info != null && info.HasValue && !CommonUtility.CommonUtility.IsNullOrEmpty(info.Value.ExtraRoleMatColorInfos))
            {
                List<RoleMatColorInfo> roleMatColorInfo = LitJson.JsonMapper.ToObject<List<RoleMatColorInfo>>(info.Value.ExtraRoleMatColorInfos);
                return roleMatColorInfo;
            }

            return null;
        }
    }
}

/*
 * Holds an avatar style configuration that is read from XML by reflection, and answers queries
 * about its parts, skin materials, skeletons, sub-parts and bone mapping. LoadDescriptorFromXML
 * fills a RoleStyleDescriptor through LoadStructFromXMLNode, which matches public field names to
 * child elements and recurses into arrays and nested structs. It then runs PostLoad,
 * LoadPartToAttach and LoadOverridePartToSubPart in that order. Those passes derive LeafParts,
 * isLeaf, OverrideParts and PartToAttach from the SubParts, SubPartsForCombine and SPartInfos
 * names. Because the descriptors are structs, each pass copies the descriptor, edits copies of its
 * parts, writes them back and reassigns Style.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using UnityEngine;
using CommonUtility;
using UnityEngine.Scripting;

namespace HDAvatarEditer
{
    /// <summary>
    /// Describes one avatar part. Names in SubParts, SubPartsForCombine, SPartInfos and RPartInfos
    /// refer to other parts by PartName, matched ignoring case in RoleStyleConfig, except for the
    /// self check in LoadOverridePartToSubPart.
    /// </summary>
    public struct RolePartDescriptor
    {
        public string PartName;
        public string CategoryName;

        /// <summary>
        /// 以下为真的字段
        /// </summary>
        public bool isRequired;            //必选
        public bool isAcceptSkinDecal;     //是否是皮肤贴花
        public bool isAcceptBeard;         //是否是络腮胡
        public bool isAcceptHair      ;    //是否是头发
        public bool isAcceptMorph     ;    //是否是变形
        public bool isAcceptDMap     ;     //是否是伪透明
        public bool isAcceptCloth    ;     //是否是衣服
        public bool isHasBlendShape  ;     //是否支持blendshape
        public bool isAcceptLipSync;       //是否支持口型同步
        public bool isNeedReplaceAlphaMaterial;
        public bool isAcceptAreaChangeColor; //是否支持区域换色

        /// <summary>
        /// Null or empty marks the part as a leaf in PostLoad; otherwise ExpandPartToLeaf and the
        /// OverrideParts sweep follow these names.
        /// </summary>
        public string[] SubParts;           //第一个子部件 一个部件仅可以拥有一个子部件就是 它自己的base

        public RoleMatsInfo[] SkinMaterialNames;
        public string SkinShaderName;
        public bool isAcceptSkinMat;

        /// <summary>
        /// These properties are derived after loading. LoadStructFromXMLNode writes only public
        /// fields, so XML never sets OverrideParts, isLeaf or PartToAttach.
        /// </summary>
        public string[] OverrideParts { get; set; }     //计算得出
        public bool isLeaf { get; set; }                //计算得出

        public DefaultPartInfo[] DefaultPartNames;

        public bool isSkinCompensation;      //肤色补偿

        public bool IsAccpetKurosawaMod;
        /// <summary>
        /// LoadPartToAttach sets this to the name of the first part whose SubPartsForCombine lists
        /// this part, or to null when none does.
        /// </summary>
        public string PartToAttach { get; set; }
        public string SampleSkeletonAnimName;
        public string[] SubPartsForCombine;

        public bool IsSpecialShoesPart;
        public string InfoToModifierSkeleton;
        public string InfoToLiftShoeBone;
        public RelativePartInfo[] RPartInfos;

        public SubPartInfos[] SPartInfos;

        /// <summary>
        /// isAcceptSkinMat is the only flag set true here. Reflection loading creates parts
        /// zero-initialized without running this constructor, so parsed parts start with it false
        /// unless the XML sets it.
        /// </summary>
        public RolePartDescriptor(string InPartName = "")
        {
            PartName = InPartName;
            CategoryName = "";
            isRequired = false;
            isAcceptSkinDecal = false;
            isAcceptBeard = false;
            isAcceptHair = false;
            isAcceptMorph = false;
            isAcceptDMap = false;
            isAcceptCloth = false;
            isHasBlendShape = false;
            isAcceptLipSync = false;
            isNeedReplaceAlphaMaterial = false;
            SubParts = null;
            SkinMaterialNames = null;
            SkinShaderName = "";
            OverrideParts = null;
            isLeaf = false;
            isAcceptSkinMat = true;
            DefaultPartNames = null;
            isSkinCompensation = false;
            IsAccpetKurosawaMod = false;
            SampleSkeletonAnimName = "";
            SubPartsForCombine = null;
            PartToAttach = "";
            IsSpecialShoesPart = false;
            InfoToModifierSkeleton = "";
            RPartInfos = null;
            isAcceptAreaChangeColor = false;
            SPartInfos = null;
            InfoToLiftShoeBone = "";
        }



        /// <summary>
        /// Returns a copy of the first entry the predicate accepts, in array order. It returns null
        /// when the array is null or nothing matches, and edits to the result do not reach
        /// SkinMaterialNames.
        /// </summary>
        public RoleMatsInfo? QuerySkinMatInfo(Predicate<RoleMatsInfo> predicate)
        {
            if (SkinMaterialNames == null)
            {
                return null;
            }
            foreach (RoleMatsInfo info in SkinMaterialNames)
            {
                if (predicate(info))
                {
                    return info;
                }
            }
            return null;
        }

        public DefaultPartInfo? QueryDefaultPart(Predicate<DefaultPartInfo> predicate)
        {
            if (DefaultPartNames == null)
            {
                return null;
            }
            foreach (DefaultPartInfo info in DefaultPartNames)
            {
                if (predicate(info))
                {
                    return info;
                }
            }
            return null;
        }
        #region ===============================所有支持的子部件===============================
        /// <summary>
        /// Keeps order and duplicates but drops null or empty SubPartName values. It returns null
        /// rather than an empty list when SPartInfos is null.
        /// </summary>
        public List<string> QuerySubPartInfos()
        {
            if (SPartInfos == null)
                return null;
            List<string> SubPartNames = SPartInfos.Where(s => !string.IsNullOrEmpty(s.SubPartName)).Select(n => n.SubPartName).ToList();
            return SubPartNames;
        }
        #endregion ==================================================================
    }

    public struct RoleMatsInfo             //每一套动态换肤所需的贴图资源数组
    {
        public string RoleType;                       //动态换肤角色的类型标识
        public SkinMatInfo[] Skinmats;                //动态换肤所需的贴图资源数组

        public RoleMatsInfo(string InRoleType = "")
        {
            RoleType = InRoleType;
            Skinmats = null;
        }

        public SkinMatInfo? QuerySkinMatInfo(Predicate<SkinMatInfo> predicate)
        {
            if (this.Skinmats == null)
            {
                return null;
            }
            foreach (SkinMatInfo info in this.Skinmats)
            {
                if (predicate(info))
                {
                    return info;
                }
            }
            return null;
        }
    }

    public struct SkinMatInfo        //动态换肤所需的某个贴图
    {
        public string SkinMat;              //贴图材质名（或材质球）
        public string TexCombineName;       //贴图整图名
        public bool IsForUiModifier;        //打开衣柜时需预加载的换肤部件
        public string ShaderName;            //使用的Shader名字

        public SkinMatInfo(string InSkinMat = "", string InTexCombineName = "", bool InIsForUiModifier = false, string InShaderName = "")
        {
            SkinMat = InSkinMat;
            TexCombineName = InTexCombineName;
            IsForUiModifier = InIsForUiModifier;
            ShaderName = InShaderName;
        }
    }

    public struct DefaultPartInfo
    {
        public string RoleType;               //角色类别（如男主、女一、女二等）
        public string DefaultpartName;

        public DefaultPartInfo(string InRoleType = "", string InDefaultpartName = "")
        {
            RoleType = InRoleType;
            DefaultpartName = InDefaultpartName;
        }
    }

    public struct BoneRetargetConfig
    {
        public BoneRetargetInfo[] BonesRetargetConfig;

        public BoneRetargetConfig(string style = "")
        {
            BonesRetargetConfig = null;
        }

        /// <summary>
        /// The root Bip001 and three fixed controller names count as human bones without consulting
        /// the table. Otherwise the result is true when any BonesRetargetConfig entry's boneName
        /// equals BoneName ignoring case, so the array must be non-null once the fixed names fail.
        /// </summary>
        public bool IsHumanBone(string BoneName)
        {
            if (BoneName.Equals("Bip001 L ForearmTwisController", StringComparison.OrdinalIgnoreCase) ||
                BoneName.Equals("Bip001 R ForearmTwisController", StringComparison.OrdinalIgnoreCase) ||
                BoneName.Equals("Bip001 L UpperArmController", StringComparison.OrdinalIgnoreCase) ||
                BoneName.Equals("Bip001", StringComparison.OrdinalIgnoreCase))
                return true;

            var r = BonesRetargetConfig.Any(bone => bone.boneName.Equals(BoneName, StringComparison.OrdinalIgnoreCase));
            if (r)
                return true;
            return false;
        }
    }

    public struct BoneRetargetInfo
    {
        public string HumanName;                     //BoneName对应的HumanName
        public string boneName;              //骨骼名字

        public BoneRetargetInfo(string InHumanName = "", string InBonename = "")
        {
            HumanName = InHumanName;
            boneName = InBonename;
        }
    }
    /// <summary>
    /// Root of the style XML. The Parts array is rewritten by RoleStyleConfig's post-load passes.
    /// </summary>
    public struct RoleStyleDescriptor
    {
        public string StyleName;
        public string ShaderName;

        public string AnimFromStyle;
        public bool isNeedMultipleTex;

        public BonAjustConfig[] Boneconfigs;

        /* ---------------------部件-------------------*/
        public RolePartDescriptor[] Parts;
        #region === 计算所得 ===
        /// <summary>
        /// Set by PostLoad to parts that are isRequired and have no SubParts; it stays null when
        /// none qualify, because QueryParts returns null on no match.
        /// </summary>
        public RolePartDescriptor[] LeafParts { get; set; }
        #endregion === ==== ===

        /* --------------------骨架--------------------*/
        public SkeletonMes[] Skeletons;
        public SlotShaderInfo[] SlotShaderInfos;

        #region ============ === BEGIN === 查询部分 ===============================================
        /// <summary>
        /// Linear search by RoleType ignoring case; Skeletons must be non-null for the foreach.
        /// </summary>
        public SkeletonMes? QuerySkeleton(string RoleTyle)
        {
            foreach (var info in Skeletons)
            {
                if (info.RoleType.Equals(RoleTyle, StringComparison.OrdinalIgnoreCase))
                    return info;
            }
            return null;
        }



        /// <summary>
        /// Returns null, not an empty array, when nothing matches, unlike QueryPartIndexes.
        /// </summary>
        public RolePartDescriptor[] QueryParts(Predicate<RolePartDescriptor> predicate)
        {
            List<RolePartDescriptor> descriptors = new List<RolePartDescriptor>();
            foreach (var info in Parts)
            {
                if (predicate(info))
                    descriptors.Add(info);
            }

            if (descriptors.Count == 0)
                return null;
            return descriptors.ToArray();
        }

        /// <summary>
        /// Indexes come in ascending order; PostLoad takes the first one to locate a sub-part by
        /// name.
        /// </summary>
        public int[] QueryPartIndexes(Predicate<RolePartDescriptor> predicate)
        {
            List<int> descriptors = new List<int>();
            for (int i = 0; i < Parts.Length; ++i)
            {
                RolePartDescriptor desc = Parts[i];
                if (predicate(desc))
                    descriptors.Add(i);
            }
            return descriptors.ToArray();
        }

        /// <summary>
        /// Copies the array into a List only to use Find, which yields default(SlotShaderInfo) when
        /// nothing matches; a null SlotShaderInfos makes the List constructor throw.
        /// </summary>
        public SlotShaderInfo QuerySlotShaderInfo(Predicate<SlotShaderInfo> predicate)
        {
            List<SlotShaderInfo> list = new List<SlotShaderInfo>(SlotShaderInfos);
            return list.Find(predicate);
        }
        #endregion ==== === FINISH === ==== === ==============================================


        public RoleStyleDescriptor(string InStyleName = "", string InSkeleton = "", string InShaderName = "", RolePartDescriptor[] InParts = null)
        {
            StyleName = InStyleName;
            ShaderName = InShaderName;
            Parts = InParts;
            LeafParts = null;

            Boneconfigs = null;
            AnimFromStyle = "";
            isNeedMultipleTex = false;

            Skeletons = null;

            SlotShaderInfos = null;
        }
    }

    public struct BonAjustConfig
    {
        public string RoleType;                       //角色类别（如男主、女一、女二等）
        public string ConfigFileName;

        public BonAjustConfig(string InRoleType = "", string InConfigFileName = "")
        {
            RoleType = InRoleType;
            ConfigFileName = InConfigFileName;
        }
    }

    public struct SkeletonMes
    {
        public string RoleType;       //角色类别（如男主、女一、女二等）
        public string SkeletonName;          //该名字来自默认的皮肤 

        public string SampleAnimClipName;    //该名字来自默认的帧动画
        public string RBottomBoneName;                    //右脚底骨骼名
        public string LBottomBoneName;       //左脚底骨骼名
        public string BipBoneName;


        public SkeletonMes(string InRoleType = "", string InSkeletonName = "", string InSampleAnimClipName = "", string InRBottomBoneName = "", string InLBottomBoneName = "", string InBipBoneName = "")
        {
            RoleType = InRoleType;
            SkeletonName = InSkeletonName;
            SampleAnimClipName = InSampleAnimClipName;
            RBottomBoneName = InRBottomBoneName;
            LBottomBoneName = InLBottomBoneName;
            BipBoneName = InBipBoneName;
        }
    }

    public class RoleStyleConfig
    {
        /// <summary>
        /// Nullable so that an unloaded config can be detected. Readers get a copy of the struct,
        /// but its arrays are the stored ones.
        /// </summary>
        protected RoleStyleDescriptor? _Style;

        public RoleStyleDescriptor? Style
        {
            get { return _Style; }
            private set { _Style = value; }
        }

        protected BoneRetargetConfig? _BoneMappingHumanBone;
        public BoneRetargetConfig? BoneMappingHumanBone
        {
            get { return _BoneMappingHumanBone; }
            private set { _BoneMappingHumanBone = value; }
        }

        protected ShaderInfo[] _ShaderConfigs;
        public ShaderInfo[] ShaderConfigs
        {
            get { return _ShaderConfigs; }
            private set { _ShaderConfigs = value; }
        }

        /// <summary>
        /// Empty when no style is loaded. Otherwise it returns the stored Parts array itself, so
        /// element writes by a caller change the loaded style.
        /// </summary>
        public RolePartDescriptor[] AllPartDescriptor
        {
            get
            {
                if (!_Style.HasValue)
                    return new RolePartDescriptor[0];
                if (!Style.HasValue) return new RolePartDescriptor[0];
                return _Style.Value.Parts;
            }
        }

        /// <summary>
        /// Can be null after loading when no part is a required leaf, since PostLoad stores
        /// QueryParts' null.
        /// </summary>
        public RolePartDescriptor[] AllLeafPartDescriptor
        {
            get
            {
                if (!_Style.HasValue)
                    return new RolePartDescriptor[0];
                if (!Style.HasValue) return new RolePartDescriptor[0];
                return _Style.Value.LeafParts;
            }
        }

        /// <summary>
        /// Returns a copy of the first part whose name matches ignoring case, or null if no style
        /// is loaded or nothing matches; PartName must be non-null.
        /// </summary>
        public RolePartDescriptor? QueryPartDescriptor(string PartName)
        {
            if (!Style.HasValue)
                return null;

            foreach (var desc in Style.Value.Parts)
            {
                if (PartName.Equals(desc.PartName, StringComparison.OrdinalIgnoreCase))
                    return desc;
            }
            return null;
        }

        /// <summary>
        /// Gives an empty array when no style is loaded, but null when a loaded style has no match.
        /// </summary>
        public RolePartDescriptor[] QueryPartDescriptor(Predicate<RolePartDescriptor> predicate)
        {
            if (!_Style.HasValue)
                return new RolePartDescriptor[0];
            if (!Style.HasValue) return new RolePartDescriptor[0];
            return Style.Value.QueryParts(predicate);
        }

        public List<string> QuerySubParNames(string PartName)
        {
            var part = QueryPartDescriptor(PartName);

            if (!part.HasValue)
            {
                return null;
            }

            return part.Value.QuerySubPartInfos();
        }

        /// <summary>
        /// Unlike QuerySubParNames, this keeps every SPartInfos entry, including ones with an empty
        /// SubPartName.
        /// </summary>
        public List<SubPartInfos> QuerySubPartInfos(string PartName)
        {
            var part = QueryPartDescriptor(PartName);
            if (!part.HasValue || part.Value.SPartInfos == null)
            {
                return null;
                
            }
            return part.Value.SPartInfos.ToList();

        }
        #region =============================== 加载 ===============================
        /// <summary>
        /// Reads the document's first child node as the parent of the entries, so the file must not
        /// start with an XML declaration or comment; each child element becomes one ShaderInfo.
        /// </summary>
        public void LoadShaderInfoFromXML(XmlDocument xml)
        {
            Type t = typeof(ShaderInfo[]);
            var node = xml.FirstChild;
            object result = LoadArrayFromXMLNode(t, node);
            ShaderConfigs = (ShaderInfo[])result;
        }

        /// <summary>
        /// Order matters. PostLoad sets isLeaf, LeafParts and OverrideParts; LoadPartToAttach needs
        /// only parsed names; and LoadOverridePartToSubPart extends the OverrideParts PostLoad
        /// produced, so it must come last.
        /// </summary>
        public void LoadDescriptorFromXML(XmlDocument xml)
        {
            Type t = typeof(RoleStyleDescriptor);
            var node = xml.FirstChild;
            object result = LoadStructFromXMLNode(t, node);
            Style = (RoleStyleDescriptor)result;
            PostLoad();
            LoadPartToAttach();
            LoadOverridePartToSubPart();
        }

        /// <summary>
        /// Example: if Body lists Arm in SubPartsForCombine, Arm.PartToAttach becomes Body. When no
        /// part lists it, Find returns a default descriptor whose PartName is null.
        /// </summary>
        private void LoadPartToAttach()
        {
            RoleStyleDescriptor descriptor = Style.Value;
            List<RolePartDescriptor> DescriptorList = new List<RolePartDescriptor>(descriptor.Parts);
            for (int i = 0; i < DescriptorList.Count; ++i)
            {
                // Reads descriptor.Parts while DescriptorList is being rewritten. The search uses
                // only PartName and SubPartsForCombine, which this loop never changes, so both
                // sources agree.
                var part = descriptor.Parts[i];
                part.PartToAttach = DescriptorList.Find((RolePartDescriptor p) =>
                               {
                                   if (p.SubPartsForCombine == null || p.SubPartsForCombine.Length == 0)
                                   {
                                       return false;
                                   }
                                   List<string> list = new List<string>();
                                   list.AddRange(p.SubPartsForCombine);

                                   return list.Exists((string s) =>
                                   {
                                       return s.Equals(part.PartName, StringComparison.OrdinalIgnoreCase);
                                   });
                               }).PartName;

                DescriptorList[i] = part;
            }

            descriptor.Parts = DescriptorList.ToArray();
            Style = descriptor;
        }

        /// <summary>
        /// Adds to each part's OverrideParts the OverrideParts of every other part whose SPartInfos
        /// names it. Example: if Top's SPartInfos names Sleeve and Top.OverrideParts is [Outfit,
        /// Top], Sleeve's list gains Outfit and Top. Distinct then removes only exact-case
        /// duplicates.
        /// </summary>
        private void LoadOverridePartToSubPart()
        {
            if (!Style.HasValue)
                return;
            RoleStyleDescriptor descriptor = Style.Value;
            List<RolePartDescriptor> DescriptorList = new List<RolePartDescriptor>(descriptor.Parts);
            for (int i = 0; i < DescriptorList.Count; ++i)
            {
                var part = DescriptorList[i];
                List<string> newoverrideparts = part.OverrideParts == null ? new List<string>() : part.OverrideParts.ToList();

                for (int j = 0; j < DescriptorList.Count; j++)
                {
                    // This self check is case-sensitive, while the sub-part match below ignores
                    // case.
                    if (DescriptorList[j].PartName.Equals(part.PartName))
                        continue;

                    List<string> subparts = DescriptorList[j].QuerySubPartInfos();
                    bool b = subparts != null &&
                             subparts.Exists(s => s.Equals(part.PartName, StringComparison.OrdinalIgnoreCase))
                             ;
                    if (b)
                    {
                        // DescriptorList[j] for j < i already holds its extended list, so results
                        // can depend on array order. AddRange throws if that part's OverrideParts
                        // is still null, meaning PostLoad must have resolved every part that lists
                        // sub-parts.
                        newoverrideparts.AddRange(DescriptorList[j].OverrideParts);
                    }
                }

                part.OverrideParts = newoverrideparts.Distinct().ToArray();
                DescriptorList[i] = part;
            }

            descriptor.Parts = DescriptorList.ToArray();
            Style = descriptor;
        }


        /// <summary>
        /// The first node's child element named BonesRetargetConfig supplies the array, one entry
        /// per child element.
        /// </summary>
        public void LoadHumanBoneMappingConfig(XmlDocument xml)
        {
            Type t = typeof(BoneRetargetConfig);
            var node = xml.FirstChild;
            object result = LoadStructFromXMLNode(t, node);
            _BoneMappingHumanBone = (BoneRetargetConfig)result;



        }


        /// <summary>
        /// Unknown names expand to an empty array, which lets the recursive overload pass over
        /// undefined sub-part names.
        /// </summary>
        public string[] ExpandPartToLeaf(string PartName)
        {
            var part = QueryPartDescriptor(PartName);
            if (!part.HasValue)
            {
                return new string[0];
            }

            return ExpandPartToLeaf(part.Value);
        }

        /// <summary>
        /// Returns leaf names depth first, in first-seen order, with exact-case duplicates removed.
        /// Example: Body has [Upper, Lower], Upper has [Shirt], Lower has [Pants, Shirt], which
        /// gives [Shirt, Pants]. It relies on isLeaf from PostLoad, and SubParts must not form a
        /// cycle because nothing tracks visited parts.
        /// </summary>
        public string[] ExpandPartToLeaf(RolePartDescriptor part)
        {
            if (part.isLeaf)
            {
                return new string[] { part.PartName };
            }

            List<string> parts = new List<string>();

            foreach (string s in part.SubParts)
            {
                string[] subs = this.ExpandPartToLeaf(s);
                foreach (string sss in subs)
                {
                    if (parts.Contains(sss))
                    {
                        continue;
                    }
                    parts.Add(sss);
                }
            }

            return parts.ToArray();
        }

        /// <summary>
        /// Resolves the part's non-empty RealtivePartName entries to descriptors, skipping unknown
        /// names and structs equal by value to ones already added. It returns null for an unknown
        /// part, absent RPartInfos or no names, and an empty array when every name is unknown.
        /// </summary>
        public RolePartDescriptor[] GetRelativeParts(string PartName)
        {
            var part = QueryPartDescriptor(PartName);
            if (!part.HasValue)
            {
                return null;
            }

            if (part.Value.RPartInfos == null || part.Value.RPartInfos.Length < 0)
                return null;
            List<string> rPartNames = part.Value.RPartInfos.ToList().Where(r => !string.IsNullOrEmpty(r.RealtivePartName)).Select(x => x.RealtivePartName).ToList();


            if (!CommonUtility.CommonUtility.IsNullOrEmpty(rPartNames))
            {
                List<RolePartDescriptor> rParts = new List<RolePartDescriptor>();
                rPartNames?.ForEach(name =>
                {
                    var tempPart = QueryPartDescriptor(name);
                    if (tempPart.HasValue)
                    {
                        if (!rParts.Contains(tempPart.Value))
                            rParts.Add(tempPart.Value);
                    }
                });
                return rParts.ToArray();
            }
            return null;
        }
        #endregion =============================================================================

        /// <summary>
        /// Sets isLeaf and LeafParts, then OverrideParts for each part. A leaf gets the names of
        /// the parts listing it in SubParts, then its own name. A non-leaf gets the
        /// case-insensitive union, in order, of each sub-part's name and that sub-part's
        /// OverrideParts. Non-leaves are resolved over repeated sweeps, because a parent can only
        /// finish after all its sub-parts.
        /// </summary>
        void PostLoad()
        {
            RoleStyleDescriptor descriptor = Style.Value;
            // Computed from SubParts directly, since isLeaf is not yet set at this point.
            descriptor.LeafParts = descriptor.QueryParts(delegate (RolePartDescriptor part)
            {
                return (part.SubParts == null || part.SubParts.Length == 0) && part.isRequired;
            });

            // TreeList[i] collects the indexes of parts that list part i in SubParts, that is, its
            // parents. IsComputed marks parts whose OverrideParts is final.
            List<int>[] TreeList = new List<int>[descriptor.Parts.Length];
            bool[] IsComputed = new bool[descriptor.Parts.Length];

            for (int i = 0; i < descriptor.Parts.Length; ++i)
            {
                var part = descriptor.Parts[i];
                part.isLeaf = (part.SubParts == null || part.SubParts.Length == 0);
                TreeList[i] = new List<int>();
                for (int j = 0; j < descriptor.Parts.Length; ++j)
                {
                    var tempPart = descriptor.Parts[j];
                    // A part naming itself is ignored, and parts without SubParts cannot be
                    // parents.
                    if (j == i || tempPart.SubParts == null)
                    {
                        continue;
                    }

                    foreach (string s in tempPart.SubParts)
                    {
                        if (s.Equals(part.PartName, StringComparison.OrdinalIgnoreCase))
                        {
                            TreeList[i].Add(j);
                            break;
                        }
                    }
                }

                // Example: if Top and Outfit both list Shirt, in that array order, Shirt's
                // OverrideParts becomes [Top, Outfit, Shirt].
                if (part.isLeaf)
                {
                    List<string> list = new List<string>();

                    foreach (int j in TreeList[i])
                    {
                        var p = descriptor.Parts[j];
                        list.Add(p.PartName);
                    }
                    list.Add(part.PartName);
                    part.OverrideParts = list.ToArray();
                    IsComputed[i] = true;
                }

                descriptor.Parts[i] = part;
            }

            // At most Parts.Length - 1 sweeps run. A sweep in which no part is held back by an
            // uncomputed sub-part ends the loop, and any part still uncomputed keeps OverrideParts
            // null.
            for (int loopcount = 0; loopcount < descriptor.Parts.Length - 1; ++loopcount)
            {
                bool findNewCompleteItem = false;

                for (int i = 0; i < descriptor.Parts.Length; ++i)
                {
                    if (IsComputed[i])
                    {
                        continue;
                    }
                    var part = descriptor.Parts[i];
                    // Example: Outfit has [Top, Pants], with Top = [Outfit, Top] and Pants =
                    // [Outfit, Pants]. The sub-lists become [Top, Outfit] and [Pants, Outfit], so
                    // Outfit gets [Top, Outfit, Pants].
                    List<string> OverrideList = new List<string>();
                    bool isSchmittProperty = true;

                    // Every part still uncomputed has non-empty SubParts, since all parts without
                    // SubParts were marked computed above.
                    foreach (string subpartname in part.SubParts)
                    {
                        int[] subindex = descriptor.QueryPartIndexes(desc =>
                        {
                            return desc.PartName.Equals(subpartname, StringComparison.OrdinalIgnoreCase);
                        });
                        // A sub-part name matching no part is skipped and does not hold the parent
                        // back.
                        if (subindex.Length == 0)
                            continue;

                        // With duplicate part names, only the first matching index is used.
                        int subpartindex = subindex[0];

                        // One uncomputed sub-part defers the whole part to a later sweep, and the
                        // partial list is discarded.
                        if (IsComputed[subpartindex] == false)
                        {
                            isSchmittProperty = false;
                            findNewCompleteItem = true;
                            break;
                        }

                        var subpart = descriptor.Parts[subpartindex];
                        // Puts the sub-part's own name first. For a leaf sub-part its name also
                        // ends its OverrideParts, so the exact-match check keeps it once.
                        List<string> subOverrides = new List<string>();
                        subOverrides.Add(subpart.PartName);
                        foreach (string suboverride in subpart.OverrideParts)
                        {
                            if (subOverrides.Contains(suboverride))
                            {
                                continue;
                            }

                            subOverrides.Add(suboverride);
                        }

                        foreach (string suboverride in subOverrides)
                        {
                            if (OverrideList.Exists(s =>
                            {
                                return s.Equals(suboverride, StringComparison.OrdinalIgnoreCase);
                            }))
                            {
                                continue;
                            }

                            OverrideList.Add(suboverride);
                        }
                    }

                    if (isSchmittProperty)
                    {
                        part.OverrideParts = OverrideList.ToArray();
                        descriptor.Parts[i] = part;
                        IsComputed[i] = true;
                    }
                }

                if (!findNewCompleteItem)
                {
                    break;
                }
            }

            // Writes the copied descriptor, with its rewritten Parts entries, back into the
            // nullable Style.
            Style = descriptor;
        }

        #region ================================================== 解析XML所用方法 ==================================================
        /// <summary>
        /// Builds an array of t's element type from node's child elements, ignoring non-element
        /// nodes. Items that parse to null are dropped, so the array can be shorter than the child
        /// count. A non-array t yields object[0], not an array of the requested type.
        /// </summary>
        public static object LoadArrayFromXMLNode(Type t, XmlNode node)
        {
            if (!t.IsArray)
            {
                return new object[0];
            }
            Type elementType = t.GetElementType();
            Type listType = typeof(List<>);


            // The element type is known only at run time, so List<T> is built by reflection and
            // Add and ToArray are invoked by name.
            Type concreteType = listType.MakeGenericType(new Type[] { elementType });
            object list = Activator.CreateInstance(concreteType);
            var subNodes = node.ChildNodes;
            foreach (object obj in subNodes)
            {
                XmlElement elem = obj as XmlElement;
                if (elem == null)
                {
                    continue;
                }

                string val = elem.GetAttribute("value");
                object item = null;
                var baseObj = ParseValue(elementType, val);
                // Simple types come from the value attribute; other structs, and Vector or Color
                // elements with no value, are read from the element's children as fields. A
                // missing value gives "" for string and zero for int, and those items are kept.
                if (baseObj == null && elementType.IsValueType && !elementType.IsEnum && !elementType.IsPrimitive)
                {
                    baseObj = LoadStructFromXMLNode(elementType, elem);
                }
                item = baseObj;

                if (item != null)
                    concreteType.InvokeMember("Add", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, list, new object[] { item });
            }
            return concreteType.InvokeMember("ToArray", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, list, new object[0]);
        }


        /// <summary>
        /// Creates a zero-initialized instance of t; no struct constructor with parameters runs.
        /// Each public field is filled from the child element named exactly like it, e.g.
        /// &lt;PartName PartName="Top"/&gt;, and fields without one keep their defaults. Since
        /// result is a boxed struct, SetValue changes the same box that is returned.
        /// </summary>
        public static object LoadStructFromXMLNode(Type t, XmlNode node)
        {
            string tName = t.FullName;



            object result = t.Assembly.CreateInstance(t.FullName);
            object resultobj = result;
            FieldInfo[] field = t.GetFields(BindingFlags.Public | BindingFlags.Instance);
            foreach (FieldInfo info in field)
            {
                // The field name is used as a relative XPath, so only direct child elements with
                // that exact name match.
                System.Xml.XmlElement elem = (node.SelectSingleNode(info.Name) as System.Xml.XmlElement);
                if (elem == null)
                {
                    continue;
                }

                if (info.FieldType.IsArray)
                {
                    var a1 = LoadArrayFromXMLNode(info.FieldType, elem);
                    info.SetValue(resultobj, a1);
                }
                else
                {
                    // A scalar field reads the attribute of the same name as the field, placed on
                    // its own element.
                    string val = elem.GetAttribute(info.Name);

                    var fieldVar = ParseValue(info.FieldType, val);

                    if (fieldVar == null && info.FieldType.IsValueType && !info.FieldType.IsEnum && !info.FieldType.IsPrimitive)
                    {
                        fieldVar = LoadStructFromXMLNode(info.FieldType, elem);
                    }



                    // Null, as from a missing attribute on an enum field or on a non-string
                    // reference field, leaves the field unset.
                    if (fieldVar != null)
                        info.SetValue(resultobj, fieldVar);
                }

            }


            return result;
        }

        /// <summary>
        /// Empty text returns itself for string, zero or false for primitive types, and null for
        /// anything else, which callers may retry as a nested struct. Convert uses the current
        /// culture, so a float such as 1.5 parses differently under a comma-decimal culture.
        /// Malformed text makes Convert, Enum.Parse or Boolean.Parse throw, and any unlisted type
        /// gives null.
        /// </summary>
        public static object ParseValue(Type t, string InputValue)
        {
            if (string.IsNullOrEmpty(InputValue))
            {
                if (t == typeof(string))
                    return InputValue;
                if (t.IsValueType && t.IsPrimitive)
                    return Activator.CreateInstance(t);
                else
                    return null;
            }

            if (t == typeof(string))
            {
                return InputValue;
            }
            else if (t == typeof(int))
            {
                return Convert.ToInt32(InputValue);
            }
            else if (t == typeof(float))
            {
                return Convert.ToSingle(InputValue);
            }
            else if (t == typeof(Vector2))
            {
                return VariableConvert.stringToVec2(InputValue);
            }
            else if (t == typeof(Vector3))
            {
                return VariableConvert.stringToVec3(InputValue);
            }
            else if (t == typeof(Color))
            {
                return VariableConvert.stringToColor(InputValue);
            }
            else if (t.IsEnum)
            {
                return Enum.Parse(t, InputValue);
            }
            else if (t == typeof(bool))
            {
                return Boolean.Parse(InputValue);
            }
            else
                return null;

        }
        #endregion
    }

}
